/*
 * Checks the player's behaviour in a freshly started scene by setting input axes or sending
 * messages, advancing the engine clock, and asserting on camera, light, sound and gamepad state.
 * xUnit creates a new PlayerTests instance for each fact, so every test gets its own scene from
 * the field initializer.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests {
	readonly Scene s = DirectorTests.playing();

	/// <summary>
	/// Sends a message by name to the player object, the same way the scene's other scripts trigger
	/// its cue methods.
	/// </summary>
	void send(string method) => s.player.SendMessage(method);

	[Fact]
	public void zoomNarrowsAndWidensAndEndsWhileWalking() {
		s.input.axes["Zoom"] = 1f;
		Engine.run(0.2f);
		Assert.Equal(40f, s.cam.fieldOfView, 2);
		Engine.run(0.2f);
		Assert.Equal(30f, s.cam.fieldOfView);
		s.input.axes["Zoom"] = 0f;
		Engine.run(0.2f);
		Assert.Equal(46f, s.cam.fieldOfView, 2);
		Engine.run(0.2f);
		Assert.Equal(60f, s.cam.fieldOfView);
		s.input.axes["Zoom"] = 1f;
		s.controller.velocity = new Vector3(0f, 0f, 1f);
		Engine.run(0.2f);
		Assert.Equal(60f, s.cam.fieldOfView);
	}

	[Fact]
	public void flashlightTogglesOncePerPress() {
		Assert.True(s.spotlight.enabled);
		s.input.axes["Flashlight"] = 1f;
		Engine.run(0.4f);
		Assert.False(s.spotlight.enabled);
		s.input.axes["Flashlight"] = 0f;
		Engine.runFrame();
		s.input.axes["Flashlight"] = 1f;
		Engine.runFrame();
		Assert.True(s.spotlight.enabled);
	}

	[Fact]
	public void leanMovesAndRollsAndEasesBack() {
		s.input.axes["Move Horizontal"] = 1f;
		Engine.run(0.2f);
		Assert.Equal(0.2f, s.camParent.localPosition.x, 3);
		Engine.run(0.4f);
		Assert.Equal(new Vector3(0.4f, 0.55f, 0f), s.camParent.localPosition);
		Assert.Equal(15f, s.camParent.localEulerAngles.z, 2);
		// Half input leans halfway: 0.2 instead of 0.4 sideways and 7.5 instead of 15 degrees of
		// roll.
		s.input.axes["Move Horizontal"] = 0.5f;
		Engine.run(0.6f);
		Assert.Equal(0.2f, s.camParent.localPosition.x, 3);
		Assert.Equal(7.5f, s.camParent.localEulerAngles.z, 2);
		s.input.axes["Move Horizontal"] = -1f;
		Engine.run(0.3f);
		Assert.Equal(0f, s.camParent.localPosition.x, 3);
	}

	[Fact]
	public void focusFollowsTheWallAndHoldsWhileTheViewTurnsFast() {
		Engine.run(1f);
		Assert.Equal(5.9f, s.dof.focalLength, 3);
		// With the numbers here the expected aperture is 0.2 + 0.6 × 0.51 = 0.506.
		Assert.Equal(0.2f + 0.6f * (1f - 4.9f / 10f), s.dof.aperture, 3);
		s.wall.enabled = false;
		// Turning 4 degrees a frame for 20 frames makes the view turn fast enough that focus must
		// stay at the wall distance even though the wall is gone.
		for (int i = 1; i <= 20; i++) {
			s.player.transform.localEulerAngles = new Vector3(0f, i * 4f, 0f);
			Engine.runFrame();
		}
		Assert.Equal(5.9f, s.dof.focalLength, 3);
		Engine.run(0.5f);
		Assert.InRange(s.dof.focalLength, 7.5f, 8f);
	}

	[Fact]
	public void grabTakesControlAndPlaysTheCutscene() {
		s.input.axes["Move Horizontal"] = 1f;
		Engine.run(0.4f);
		// The lean, unlit spotlight, disabled wall and zoom input are set up around the grab so
		// the asserts can show the cutscene overrides or ignores each of them.
		s.spotlight.enabled = false;
		float focus = s.dof.focalLength;
		send("grabbedPlayer");
		s.wall.enabled = false;
		s.input.axes["Zoom"] = 1f;
		Engine.run(1f);
		Assert.False(s.extraBehavior.canControl);
		Assert.Equal(60f, s.cam.fieldOfView);
		Assert.True(s.spotlight.enabled);
		Assert.Equal(4f, s.spotlight.intensity);
		Assert.Same(s.cam.transform, s.flashlight.transform.parent);
		Assert.Equal(s.cam.transform.position, s.flashlight.transform.position);
		Assert.Equal("grabbed", s.cam.GetComponent<Animator>().state);
		Assert.Equal(focus, s.dof.focalLength);
		Assert.Equal("kill", s.cueSound.played[^1].name);
		Assert.Equal(0.8f, s.cueSound.volume);
		Assert.Equal(1f, s.grabbedSnapshot.weight);
		Assert.Equal(0f, s.playSnapshot.weight);
		// Sideways lean is reset to zero while the height stays at 0.6.
		Assert.Equal(new Vector3(0f, 0.6f, 0f), s.camParent.localPosition);
	}

	[Fact]
	public void cuesPlayAndDroningFades() {
		send("fucked");
		Assert.Equal("fall", s.cueSound.played[^1].name);
		Assert.Equal(2.087711f, s.camParent.position.y, 4);
		send("playReverbBass");
		Assert.Equal("reverbBass", s.cueSound.played[^1].name);
		send("droningStage1");
		// Stage 1 ramps volume up and stops at 0.35; the value after 1.24 s is partway through
		// that ramp.
		Engine.run(1.24f);
		Assert.Equal(0.275f, s.droning.volume, 2);
		Engine.run(1.3f);
		Assert.Equal(0.35f, s.droning.volume);
		send("droningStage2");
		Engine.run(2.6f);
		Assert.Equal(0.5f, s.droning.volume);
		send("fadeDroning");
		Engine.run(2.6f);
		Assert.Equal(0f, s.droning.volume);
	}

	[Fact]
	public void floorCreaksAboutHalfTheTime() {
		// About half of 200 calls should play, and each played clip must come from the creak list,
		// with more than one distinct clip used.
		for (int i = 0; i < 200; i++) send("playFloorCreak");
		Assert.InRange(s.creakSound.played.Count, 60, 140);
		Assert.All(s.creakSound.played, c => Assert.Contains(c, s.extraBehavior.creaks.clips));
		Assert.True(s.creakSound.played.Distinct().Count() > 1);
	}

	[Fact]
	public void doorHitRumblesTheOnlyPad() {
		send("hitDoor");
		Engine.run(0.08f);
		// The rumble starts late: motors are still off at 0.08 s, both at full by 0.12 s, and off
		// again by 0.22 s.
		Assert.Equal(0f, s.pad.leftMotor);
		Engine.run(0.04f);
		Assert.Equal((1f, 1f), (s.pad.leftMotor, s.pad.rightMotor));
		Engine.run(0.1f);
		Assert.Equal((0f, 0f), (s.pad.leftMotor, s.pad.rightMotor));

		// Zero pads, two pads, and one pad without vibration support must each leave the motors at
		// zero.
		foreach (int pads in new[] { 0, 2, 1 }) {
			Scene other = new Scene(false);
			other.input.controllers.Joysticks.Clear();
			for (int i = 0; i < pads; i++) other.input.controllers.Joysticks.Add(other.pad);
			other.pad.supportsVibration = pads != 1;
			// A frame runs before the message so the new scene has started before the door hit
			// arrives.
			Engine.runFrame();
			other.player.SendMessage("hitDoor");
			Engine.run(0.12f);
			Assert.Equal(0f, other.pad.leftMotor);
		}
	}
}
