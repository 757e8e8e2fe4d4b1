/*
 * Checks the door, flashlight and lamp props in a freshly started scene by sending messages and
 * advancing the engine, then asserting on animation counts, sounds, collider state, light
 * direction and intensity.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PropTests {
	readonly Scene s = DirectorTests.playing();

	[Fact]
	public void doorBangsThenItsColliderComesBack() {
		// Starting the bangs must turn the collider off at once and play the animation once before
		// any time passes.
		s.door.SendMessage("startBangs");
		Assert.False(s.doorCollider.enabled);
		Assert.Equal(1, s.door.GetComponent<Animation>().timesPlayed);
		Engine.run(1.1f);
		Assert.Equal(3, s.door.GetComponent<Animation>().timesPlayed);
		Assert.Equal(3, s.doorSound.played.Count);
		Assert.All(s.doorSound.played, c => Assert.StartsWith("bang", c.name));
		// The collider stays off until somewhere between 3.9 s and 4.1 s, and by then the door
		// sound clip has been switched to the collide sound.
		Engine.run(2.8f);
		Assert.False(s.doorCollider.enabled);
		Engine.run(0.2f);
		Assert.True(s.doorCollider.enabled);
		Assert.Equal("collide", s.doorSound.clip.name);
	}

	[Fact]
	public void flashlightFollowsThePointAndTurnsTowardWhatTheCameraSees() {
		// The target point is where the camera ray meets the wall; before any frame runs the light
		// must not already face it.
		Vector3 target = Vector3.Normalize(new Vector3(0f, 1.6f, 5.9f) - s.flashlight.followPoint.position);
		Assert.NotEqual(1f, dot(target, s.flashlight.transform.forward), 4);
		Engine.run(2f);
		Assert.Equal(s.flashlight.followPoint.position, s.flashlight.transform.position);
		Assert.Equal(1f, dot(target, s.flashlight.transform.forward), 4);
		s.wall.enabled = false;
		Engine.run(2f);
		Assert.Equal(1f, dot(s.cam.transform.forward, s.flashlight.transform.forward), 4);
	}

	/// <summary>
	/// Dot product of two vectors; for unit vectors it equals 1 exactly when they point the same
	/// way.
	/// </summary>
	static float dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

	[Fact]
	public void lampAlternatesBetweenHighAndLowAndHoldsWhileOff() {
		List<float> seen = new List<float>();
		for (int i = 0; i < 500; i++) {
			Engine.runFrame();
			seen.Add(s.lamp.intensity);
			// The emission colour's red channel must match the lamp intensity on every frame.
			Assert.Equal(s.lamp.intensity, s.emission.GetColor("_EmissionColor").r);
		}
		// A peak is any sample where the differences on either side change sign, so it catches
		// both maxima and minima; only positive values are kept.
		List<float> peaks = Enumerable.Range(1, seen.Count - 2).Where(i => (seen[i] - seen[i - 1]) * (seen[i + 1] - seen[i]) < 0f).Select(i => seen[i]).Where(v => v > 0f).ToList();
		Assert.True(peaks.Count > 20);
		// Peaks must alternate between the high band 1.6–2 and the low band 0.2–0.6, starting with
		// whichever band the first peak falls in.
		bool high = peaks[0] > 1f;
		foreach (float peak in peaks) {
			Assert.InRange(peak, high ? 1.6f : 0.2f, high ? 2f : 0.6f);
			high = !high;
		}

		// Intensity must stay put both while the component is disabled and after the stop message,
		// and change again only after go.
		float held = s.lamp.intensity;
		s.lamp.enabled = false;
		Engine.run(0.5f);
		s.lamp.enabled = true;
		s.lamp.gameObject.SendMessage("stop");
		Engine.run(0.5f);
		Assert.Equal(held, s.lamp.intensity);
		s.lamp.gameObject.SendMessage("go");
		Engine.run(0.5f);
		Assert.NotEqual(held, s.lamp.intensity);
	}
}
