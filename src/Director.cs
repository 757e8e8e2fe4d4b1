/*
 * Runs the opening black-screen fade, the credits fade, the pause menu and the audio mixer blend
 * from one component. Awake hides the cursor and sets starting alphas on the materials. When
 * startFromBeginning is set, the scene opens on an opaque black screen with the player scripts
 * disabled, and Start fades it out and hands back control and pausing after 5 s. Update polls the
 * Rewired Pause, Quit and UI axes to start pauseGame or unPauseGame, and copies the slider values
 * into mouse sensitivity and listener volume. The disablePausing flag is shared by these
 * coroutines so a held Pause axis cannot restart a transition every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityStandardAssets.Characters.FirstPerson;
using Rewired;
using UnityEngine.UI;

public class Director : MonoBehaviour {
	public ScreenSpaceAmbientOcclusion ssao;
	public bool startFromBeginning;
	public float blackScreenFadeOutTime;
	public float blackScreenFadeInTime;
	public float creditsFadeInTime;
	public Material blackScreen;
	public Material creditsScreen;
	public Renderer creditsRenderer;
	public FirstPersonController fpsControl;
	public ExtraPlayerBehavior extraBehavior;
	public AudioSource bgDroning;
	public AudioMixer mixer;
	public AudioMixerSnapshot[] snapshots;
	public float menuFadeTime;
	public Material menuBG;
	public Material menuFont;
	public Canvas canvas_menu;
	public Canvas canvas_credits;
	public GameObject eventSystem;
	public Slider mouseSlider;
	public Slider volumeSlider;
	public AudioSource bgPause;
	public AudioClip clipPause;
	public AudioClip clipUnPause;


	string _tintColor = "_TintColor";
	string _color = "_Color";
	string _alpha = "_Alpha";
	string _tint = "_Tint";
	Color color;
	bool paused;
	public bool disablePausing;
	bool playerGrabbed;
	/// <summary>
	/// Weights run parallel to snapshots: index 0 is used once the player is grabbed, index 1 in
	/// normal play and index 2 while paused.
	/// </summary>
	float[] snapshotWeights;
	/// <summary>
	/// Holds the latest pause or unpause coroutine so resumeGame can stop it before starting its
	/// own.
	/// </summary>
	Coroutine c_pause;
	Player rewired;

	string PAUSE = "Pause";
	string QUIT = "Quit";
	string UI_RT = "UI_RT";
	string UI_RB = "UI_RB";
	string UI_LT = "UI_LT";
	string UI_LB = "UI_LB";
	
	void Awake() {
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;
		// pauseGame sets timeScale to 0, so it is reset here to make play start unfrozen.
		Time.timeScale = 1f;

		if (startFromBeginning) {
			fpsControl.enabled = false;
			extraBehavior.enabled = false;

			color = Color.white;
			color.a = 1f;
			blackScreen.color = color;

			canvas_credits.enabled = true;
		} else {
			color = Color.white;
			color.a = 0f;
			blackScreen.color = color;
		}

		// Runs after either branch, so the menu and credits materials always start white and fully
		// transparent.
		color.a = 0;
		menuBG.color = color;
		menuFont.color = color;

		eventSystem.SetActive(false);

		canvas_menu.enabled = false;

		creditsScreen.SetFloat(_alpha, 0f);
		creditsScreen.color = color;

		snapshotWeights = new float[3];
		rewired = ReInput.players.GetPlayer(0);
	}

	void Start() {
		if (startFromBeginning) {
			fadeBlackOut();
			// Control and pausing both come back 5 s in, while the black fade only starts after
			// its own 1.5 s delay.
			StartCoroutine(giveControlToPlayer(5f));
			StartCoroutine(tempDisablePausing(5f));
		}

		snapshotWeights[0] = 0f;
		snapshotWeights[1] = 1f;
		snapshotWeights[2] = 0f;
		mixer.TransitionToSnapshots(snapshots, snapshotWeights, 2.0f);
	}

	void Update() {
		// Starting either coroutine sets disablePausing before its first yield, so holding the
		// axis starts only one transition until delayEnablingPause clears the flag.
		if (rewired.GetAxis(PAUSE) > 0f && !disablePausing) {
			if (paused) {
				c_pause = StartCoroutine(unPauseGame());
			} else {
				c_pause = StartCoroutine(pauseGame());
			}
		}

		if (paused) {
			if (rewired.GetAxis(QUIT) > 0f) {
				quitGame();
			}

			if (rewired.GetAxis(UI_RT) > 0f) {
				// timeScale is 0 while paused, which makes deltaTime 0, so fixedDeltaTime is used
				// as a per-frame step; at 0.02 a slider moves 1.2 per second at 60 fps.
				mouseSlider.value += Time.fixedDeltaTime;
			}
			if (rewired.GetAxis(UI_LT) > 0f) {
				mouseSlider.value -= Time.fixedDeltaTime;
			}
			if (rewired.GetAxis(UI_RB) > 0f) {
				volumeSlider.value += Time.fixedDeltaTime;
			}
			if (rewired.GetAxis(UI_LB) > 0f) {
				volumeSlider.value -= Time.fixedDeltaTime;
			}
		}

		// These are applied every frame, paused or not, so the sliders alone decide sensitivity
		// and volume.
		fpsControl.m_MouseLook.XSensitivity = mouseSlider.value;
		fpsControl.m_MouseLook.YSensitivity = mouseSlider.value;
		AudioListener.volume = volumeSlider.value;
	}

	/// <summary>
	/// fadeIn raises the black screen from clear to opaque, and the credits sequence starts
	/// alongside it.
	/// </summary>
	public void fadeBlackIn() {
		StartCoroutine(fadeIn(blackScreen, blackScreenFadeInTime, 0f, _tintColor));

		fadeCreditsIn();
	}

	public void fadeBlackOut() {
		StartCoroutine(fadeOut(blackScreen, blackScreenFadeOutTime, 1.5f, _tintColor));
	}

	public void fadeCreditsIn() {
		StartCoroutine(fadeOutDroning(1.5f));
		StartCoroutine(creditsFadeIn(4f));
	}

	/// <summary>
	/// Counts timer down from fadeTime, so alpha falls from 1 to 0; with fadeTime 2, alpha is 0.75
	/// after 0.5 s. A zero fadeTime reaches the end branch on the first frame, before any division.
	/// </summary>
	private IEnumerator fadeOut(Material mat, float fadeTime, float delay, string colorVar) {
		if (delay != 0f) {
			yield return new WaitForSeconds(delay);
		}

		float timer = fadeTime;

		// This local shadows the color field, so the fade leaves the menu colour untouched.
		Color color = mat.color;

		while (true) {
			timer -= Time.deltaTime;

			if (timer <= 0f) {
				color.a = 0f;
				mat.color = color;
				canvas_credits.enabled = false;
				break;
			}

			color.a = Mathf.Lerp(0f, 1f, timer / fadeTime);
			mat.color = color;

			yield return null;
		}
	}

	/// <summary>
	/// Mirror of fadeOut: Lerp(1, 0, timer/fadeTime) raises alpha from 0 to 1, and the credits
	/// canvas is enabled before the delay.
	/// </summary>
	private IEnumerator fadeIn(Material mat, float fadeTime, float delay, string colorVar) {
		canvas_credits.enabled = true;
		if (delay != 0f) {
			yield return new WaitForSeconds(delay);
		}

		float timer = fadeTime;

		Color color = mat.color;

		while (true) {
			timer -= Time.deltaTime;

			if (timer <= 0f) {
				color.a = 1f;
				mat.color = color;
				break;
			}

			color.a = Mathf.Lerp(1f, 0f, timer / fadeTime);
			mat.color = color;

			yield return null;
		}
	}

	/// <summary>
	/// Same rising alpha as fadeIn, applied to the credits material over creditsFadeInTime once the
	/// delay has passed.
	/// </summary>
	private IEnumerator creditsFadeIn(float delay){
		yield return new WaitForSeconds(delay);

		float timer = creditsFadeInTime;

		Color color = creditsScreen.color;

		while (true) {
			timer -= Time.deltaTime;

			if (timer <= 0f) {
				color.a = 1f;
				creditsScreen.color = color;
				break;
			}

			color.a = Mathf.Lerp(1f, 0f, timer / creditsFadeInTime);
			creditsScreen.color = color;

			yield return null;
		}
	}

	/// <summary>
	/// The timer uses scaled deltaTime, so time spent paused does not count toward the wait.
	/// </summary>
	private IEnumerator giveControlToPlayer(float waitTime) {
		float timer = waitTime;

		while (true) {
			timer -= Time.deltaTime;

			if (timer <= 0f) {
				fpsControl.enabled = true;
				extraBehavior.enabled = true;
				break;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Pitch falls from 1 to 0 over 2 s; one second in it is 0.5. It ends at 0.
	/// </summary>
	private IEnumerator fadeOutDroning(float delay) {
		yield return new WaitForSeconds(delay);

		float timer = 2f;

		while (true) {
			timer -= Time.deltaTime;

			if (timer <= 0f) {
				bgDroning.pitch = 0f;
				break;
			}

			bgDroning.pitch = Mathf.Lerp(0f, 1f, timer / 2f);

			yield return null;
		}
	}

	/// <summary>
	/// Time.timeScale is set to 0 here, so the menu fade counts fixedDeltaTime per frame. Its
	/// length therefore depends on frame count, not on real seconds. The snapshot switch to the
	/// pause mix is instant.
	/// </summary>
	private IEnumerator pauseGame() {
		disablePausing = true;
		canvas_menu.enabled = true;
		eventSystem.SetActive(true);
		paused = true;
		Time.timeScale = 0f;
		fpsControl.canMouseLook = false;
		Cursor.lockState = CursorLockMode.None;
		Cursor.visible = true;

		bgPause.clip = clipPause;
		bgPause.Play();
		snapshotWeights[0] = 0f;
		snapshotWeights[1] = 0f;
		snapshotWeights[2] = 1f;
		mixer.TransitionToSnapshots(snapshots, snapshotWeights, 0f);

		float timer = menuFadeTime;

		while (true) {
			timer -= Time.fixedDeltaTime;

			if (timer <= 0f) {
				color.a = 1f;
				menuBG.color = color;
				menuFont.color = color;
				StartCoroutine(delayEnablingPause());

				break;
			}

			color.a = Mathf.Lerp(1f, 0f, timer / menuFadeTime);
			menuBG.color = color;
			menuFont.color = color;

			yield return null;
		}
	}

	/// <summary>
	/// paused stays true and timeScale stays 0 until the fade finishes, so Update keeps reading
	/// Quit and the sliders during the fade. The cursor is locked at once.
	/// </summary>
	private IEnumerator unPauseGame() {
		disablePausing = true;
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;

		
		bgPause.clip = clipUnPause;
		bgPause.Play();
		// Returns to the grabbed mix or the normal mix, depending on playerIsGrabbed.
		if (playerGrabbed) {
			snapshotWeights[0] = 1f;
			snapshotWeights[1] = 0f;
			snapshotWeights[2] = 0f;
		} else {
			snapshotWeights[0] = 0f;
			snapshotWeights[1] = 1f;
			snapshotWeights[2] = 0f;
		}
		mixer.TransitionToSnapshots(snapshots, snapshotWeights, 0f);

		float timer = menuFadeTime;

		while (true) {
			timer -= Time.fixedDeltaTime;

			if (timer <= 0f) {
				color.a = 0f;
				menuBG.color = color;
				menuFont.color = color;
				paused = false;
				canvas_menu.enabled = false;
				eventSystem.SetActive(false);
				Time.timeScale = 1f;
				fpsControl.canMouseLook = true;
				StartCoroutine(delayEnablingPause());
				break;
			}

			color.a = Mathf.Lerp(0f, 1f, timer / menuFadeTime);
			menuBG.color = color;
			menuFont.color = color;

			yield return null;
		}
	}

	/// <summary>
	/// Clears disablePausing one second after a transition, measured as frames times fixedDeltaTime
	/// so it still runs while timeScale is 0.
	/// </summary>
	private IEnumerator delayEnablingPause() {

		float timer = 1f;

		while (true) {
			timer -= Time.fixedDeltaTime;

			if (timer <= 0f) {
				break;
			}

			yield return null;
		}

		disablePausing = false;
	}

	/// <summary>
	/// Stops a pause fade that may still be running, so the two coroutines do not both write the
	/// menu alpha.
	/// </summary>
	public void resumeGame() {
		StopCoroutine(c_pause);
		c_pause = StartCoroutine(unPauseGame());
	}

	public void quitGame() {
		Application.Quit();
	}

	/// <summary>
	/// The flag decides which snapshot unPauseGame restores, and the parameterless overload blocks
	/// pausing for 18 s.
	/// </summary>
	public void playerIsGrabbed() {
		playerGrabbed = true;
		
		StartCoroutine(tempDisablePausing());
	}

	private IEnumerator tempDisablePausing(float timeToWait) {
		disablePausing = true;

		yield return new WaitForSeconds(timeToWait);

		disablePausing = false;
	}

	private IEnumerator tempDisablePausing() {
		disablePausing = true;

		yield return new WaitForSeconds(18f);

		disablePausing = false;
	}
}
