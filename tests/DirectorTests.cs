/*
 * Exercises the Director through whole scenes. Each test builds a fresh Scene, which resets the
 * shared static engine state, then sets input axes or sends messages to the director's object and
 * runs 0.02 s frames. It checks screens, canvases, snapshots, cursor, time scale and sounds at
 * chosen times. playing and paused give common starting points, and the asserted timings encode
 * the fade and lock durations set in Scene.
 */
using UnityEngine;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DirectorTests {
	/// <summary>A scene without the opening, a few frames in.</summary>
	public static Scene playing() {
		// 0.1 s is five frames, so Awake and Start have run by the time the scene is returned.
		Scene s = new Scene(false);
		Engine.run(0.1f);
		return s;
	}

	static Scene paused() {
		Scene s = playing();
		// The axis is held for exactly one 0.02 s frame and then released, after which callers
		// expect the menu open.
		s.input.axes["Pause"] = 1f;
		Engine.run(0.02f);
		s.input.axes["Pause"] = 0f;
		return s;
	}

	[Fact]
	public void openingFadesOutAndHandsOverControl() {
		// With the opening, the test expects the screen fully black at 1 s, about half faded at
		// 2.5 s and clear at 4 s, with control handed over between 4.9 s and 5.1 s. Pause is held
		// throughout and must not open the menu before then.
		Scene s = new Scene();
		s.input.axes["Pause"] = 1f;
		Engine.run(1f);
		Assert.Equal(1f, s.blackScreen.color.a);
		Assert.False(s.fpsControl.enabled || s.extraBehavior.enabled);
		Assert.Equal(1f, s.playSnapshot.weight);
		Engine.run(1.5f);
		Assert.InRange(s.blackScreen.color.a, 0.4f, 0.6f);
		Engine.run(1.5f);
		Assert.Equal(0f, s.blackScreen.color.a);
		Assert.False(s.creditsCanvas.enabled);
		Engine.run(0.9f);
		Assert.False(s.fpsControl.enabled || s.menuCanvas.enabled);
		Engine.run(0.2f);
		Assert.True(s.fpsControl.enabled && s.extraBehavior.enabled && s.menuCanvas.enabled);

		s = new Scene(false);
		Engine.runFrame();
		Assert.Equal(0f, s.blackScreen.color.a);
		Assert.True(s.fpsControl.enabled && s.extraBehavior.enabled);
	}

	[Fact]
	public void pauseOpensTheMenuAndResumeClosesIt() {
		Scene s = paused();
		Assert.True(s.menuCanvas.enabled && s.eventSystem.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Cursor.lockState == CursorLockMode.None && Cursor.visible && !s.fpsControl.canMouseLook);
		Assert.Equal("pause", s.pauseSound.played[^1].name);
		Assert.Equal(1f, s.pauseSnapshot.weight);
		// menuBG must be near half after 0.24 s even though Time.timeScale is 0, so the menu fade
		// must not wait on scaled time.
		Engine.run(0.24f);
		Assert.InRange(s.menuBG.color.a, 0.4f, 0.6f);
		Engine.run(0.3f);
		Assert.Equal(1f, s.menuFont.color.a);
		Assert.False(Application.quitRequested);

		s.director.gameObject.SendMessage("resumeGame");
		Assert.Equal("unpause", s.pauseSound.played[^1].name);
		Assert.Equal(1f, s.playSnapshot.weight);
		Engine.run(0.3f);
		Assert.True(s.menuCanvas.enabled && s.menuBG.color.a < 0.6f);
		Engine.run(0.3f);
		Assert.False(s.menuCanvas.enabled || s.eventSystem.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Cursor.lockState == CursorLockMode.Locked && !Cursor.visible && s.fpsControl.canMouseLook);
	}

	[Fact]
	public void pauseIsLockedForASecondAfterEachToggle() {
		Scene s = paused();
		s.input.axes["Pause"] = 1f;
		// Pause is held again right after opening: the game must still be paused 1.4 s later and
		// unpaused within the next 0.2 s.
		Engine.run(1.4f);
		Assert.Equal(0f, Time.timeScale);
		Engine.run(0.2f);
		Assert.Equal("unpause", s.pauseSound.played[^1].name);
	}

	[Fact]
	public void slidersSetSensitivityAndVolume() {
		Scene s = paused();
		// Holding UI_RT and UI_LB for 0.4 s, then UI_LT and UI_RB for 0.2 s, must leave
		// sensitivity at 2.2 from its starting 2 and volume at 0.8 from 1.
		s.input.axes["UI_RT"] = s.input.axes["UI_LB"] = 1f;
		Engine.run(0.4f);
		s.input.axes["UI_RT"] = s.input.axes["UI_LB"] = 0f;
		s.input.axes["UI_LT"] = s.input.axes["UI_RB"] = 1f;
		Engine.run(0.2f);
		Assert.Equal(2.2f, s.fpsControl.m_MouseLook.XSensitivity, 3);
		Assert.Equal(2.2f, s.fpsControl.m_MouseLook.YSensitivity, 3);
		Assert.Equal(0.8f, AudioListener.volume, 3);
	}

	[Fact]
	public void quitIsAskedOnlyWhilePaused() {
		Scene s = playing();
		// Quit is held while playing without effect; once the menu opens, quitting must be
		// requested within two frames.
		s.input.axes["Quit"] = 1f;
		Engine.run(0.1f);
		Assert.False(Application.quitRequested);
		s.input.axes["Pause"] = 1f;
		Engine.run(0.04f);
		Assert.True(Application.quitRequested);

		s = playing();
		s.director.gameObject.SendMessage("quitGame");
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void endingFadesToBlackThenCredits() {
		Scene s = playing();
		s.director.gameObject.SendMessage("fadeBlackIn");
		Assert.True(s.creditsCanvas.enabled);
		Engine.run(1f);
		Assert.InRange(s.blackScreen.color.a, 0.4f, 0.6f);
		Engine.run(1.5f);
		Assert.Equal(1f, s.blackScreen.color.a);
		Assert.InRange(s.droning.pitch, 0.4f, 0.6f);
		Engine.run(1.4f);
		Assert.Equal(0f, s.droning.pitch);
		Assert.Equal(0f, s.creditsScreen.color.a);
		Engine.run(1.6f);
		Assert.InRange(s.creditsScreen.color.a, 0.4f, 0.6f);
		Engine.run(1.6f);
		Assert.Equal(1f, s.creditsScreen.color.a);
	}

	[Fact]
	public void afterTheGrabPausingWaitsAndUnpauseGoesToTheGrabbedSnapshot() {
		Scene s = playing();
		s.director.gameObject.SendMessage("playerIsGrabbed");
		s.input.axes["Pause"] = 1f;
		// After the grab, Pause held from the start must not open the menu within 17.8 s, but must
		// by 18.2 s.
		Engine.run(17.8f);
		Assert.False(s.menuCanvas.enabled);
		Engine.run(0.4f);
		Assert.True(s.menuCanvas.enabled);
		s.director.gameObject.SendMessage("resumeGame");
		Assert.Equal(1f, s.grabbedSnapshot.weight);
		Assert.Equal(0f, s.playSnapshot.weight);
	}
}
