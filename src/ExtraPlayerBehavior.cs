/*
 * Adds camera effects and scripted reactions on top of the first-person controller. Update reads
 * Rewired axes for zoom, the flashlight toggle and sideways movement, then eases the field of view
 * and a camera lean each frame. The dofChanger coroutine, started in Awake, works out focal
 * distance and aperture from a forward raycast, and LateUpdate copies them onto the DepthOfField
 * effect while changeDof is set. grabbedPlayer freezes input, stops every coroutine including
 * dofChanger, and switches the mixer snapshot. The other public methods start sounds, droning
 * fades and controller vibration for other code to call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Rewired;

public class ExtraPlayerBehavior : MonoBehaviour {
	public bool canControl = true;
	public bool startFlashlightOn = true;
	public Transform camParent;
	public Camera cam;
	public Light spotlight;
	public AudioSource bgDroning;
	public AudioSource bgSound;
	public AudioClip bgReverbBass;
	public AudioClip lisaKill;
	public AudioClip playerFall;
	public SoundArray creaks;
	public float zoomFOV;
	public float zoomInSpeed;
	public float zoomOutSpeed;
	public float tiltRotate;
	public Vector3 tiltPos;
	public float tiltTime;
	public float dofYRotCeiling;
	public float dofXRotCeiling;
	public float dofChangeCloseSpeed;
	public float dofChangeFarSpeed;
	public float dofMaxDistance;
	public float dofMinDistance;
	public float maxAperture;
	public float minAperture;
	public Transform lisaHeadBone;
	public Flashlight flashlight;
	public MotionBlur motionBlur;
	public AudioMixer mixer;
	public AudioMixerSnapshot[] snapshots;

	string fire1 = "Fire1";
	string fire2 = "Fire2";
	string horizontal = "Horizontal";

	string MOVE_HORIZONTAL = "Move Horizontal";
	string FLASHLIGHT = "Flashlight";
	string ZOOM = "Zoom";


	DepthOfField dof;
	CharacterController charController;
	float defaultFOV;
	float flashlightInput;
	float lastFlashlightInput;
	Vector3 defCamParentPos;
	float tiltTimer;
	bool tilt, zoom, toggleFlashlight;
	float dofFocalLength;
	float dofAperture;
	bool changeDof;
	Player rewired;
	Joystick joystick;
	bool isGrabbed;

	void Awake() {
		defaultFOV = cam.fieldOfView;
		charController = GetComponent<CharacterController>();
		dof = cam.GetComponent<DepthOfField>();
		canControl = true;
		StartCoroutine(dofChanger());
		changeDof = true;
		defCamParentPos = camParent.localPosition;
		rewired = ReInput.players.GetPlayer(0);

		if (startFlashlightOn) {
			spotlight.enabled = true;
		}

		// Vibration is only set up when exactly one joystick is present at Awake; otherwise
		// joystick stays null and controlVibrateDoor exits early.
		if (rewired.controllers.joystickCount == 1) {
			joystick = rewired.controllers.Joysticks[0];
		}
	}

	void Start() {
		
	}

	void Update() {
		float horVal = 0f;
		if (canControl) {

			if (rewired.GetAxis(ZOOM) > 0.2f) {
				zoom = true;
			} else {
				zoom = false;
			}

			// Any nonzero character velocity cancels zoom, so zooming only works while standing
			// still.
			if (charController.velocity != Vector3.zero) {
				zoom = false;
			}

			flashlightInput = rewired.GetAxis(FLASHLIGHT);

			// Edge detection means the toggle fires only on the frame the axis crosses 0.2 from
			// below, so holding the button does not flicker the light.
			if (flashlightInput > 0.2f && lastFlashlightInput < 0.2f) {
				toggleFlashlight = true;
			} else {
				toggleFlashlight = false;
			}

			lastFlashlightInput = flashlightInput;

			horVal = rewired.GetAxis(MOVE_HORIZONTAL);
			// Only positive axis values above 0.1 start a lean; pushing the other way leaves tilt
			// false.
			if (horVal > 0.1f) {
				tilt = true;
			} else {
				tilt = false;
			}
		}

		float oldFOV = 0f;
		float currentFOV = 0f;
		// FOV moves zoomInSpeed degrees per second toward zoomFOV and is clamped there. For
		// example, from 60 to 40 at speed 40 takes 0.5 s. The else branch returns to defaultFOV in
		// the same way.
		if (zoom) {
			oldFOV = cam.fieldOfView;
			currentFOV = oldFOV - (zoomInSpeed * Time.deltaTime);

			if (currentFOV < zoomFOV) {
				currentFOV = zoomFOV;
			}

			cam.fieldOfView = currentFOV;
		}
		else {
			oldFOV = cam.fieldOfView;
			currentFOV = oldFOV + (zoomOutSpeed * Time.deltaTime);

			if (currentFOV > defaultFOV) {
				currentFOV = defaultFOV;
			}

			cam.fieldOfView = currentFOV;
		}

		if (toggleFlashlight) {
			if (spotlight.enabled) {
				spotlight.enabled = false;
			} else {
				spotlight.enabled = true;
			}
		}

		if (!isGrabbed) {
			Vector3 localAngles = Vector3.zero;
			float ratio = 0f;
			// A light push (0.1 to 0.65) caps the lean timer at half of tiltTime. If the timer is
			// already past that cap, tilt is cleared so the lean eases back down instead of
			// snapping.
			float current_tiltTime = horVal > 0.65f ? tiltTime : tiltTime * 0.5f;
			if (tiltTimer > current_tiltTime && tilt) {
				tilt = false;
			}

			if (tilt) {
				tiltTimer += Time.deltaTime;

				if (tiltTimer > current_tiltTime) {
					tiltTimer = current_tiltTime;
				}

				// The divisor is the full tiltTime even when capped. With tiltTime 0.4, a light
				// push holds the timer at 0.2, giving ratio 0.5: half the offset and half the
				// roll.
				ratio = (tiltTimer / tiltTime);
			}
			else {
				tiltTimer -= Time.deltaTime;

				if (tiltTimer < 0f) {
					tiltTimer = 0f;
				}

				ratio = tiltTimer / tiltTime;
			}

			camParent.localPosition = Vector3.Lerp(defCamParentPos, tiltPos, ratio);

			localAngles = camParent.localEulerAngles;
			localAngles.z = Mathf.Lerp(0f, tiltRotate, ratio);
			camParent.localEulerAngles = localAngles;
		}


		toggleFlashlight = false;
	}

	/// <summary>
	/// Once isGrabbed is set, Update skips the lean, so the camera parent is reset here. changeDof
	/// is cleared so LateUpdate leaves the depth-of-field settings where they were. The snapshot
	/// weights here have two entries, matching this component's own snapshots array.
	/// </summary>
	public void grabbedPlayer() {
		canControl = false;
		zoom = false;
		tilt = false;
		spotlight.enabled = true;
		isGrabbed = true;
		flashlight.shineOnLisa();
		cam.GetComponent<Animator>().Play("grabbed");
		StopAllCoroutines();

		changeDof = false;
		
		bgSound.clip = lisaKill;
		bgSound.volume = 0.8f;
		bgSound.Play();

		float[] snapshotWeights = {0f, 1f};
		mixer.TransitionToSnapshots(snapshots, snapshotWeights, 0f);

		camParent.localPosition = defCamParentPos;
	}

	/// <summary>
	/// Plays the fall clip and moves the camera parent to a fixed world height, keeping its x and
	/// z.
	/// </summary>
	public void fucked() {
		bgSound.clip = playerFall;
		bgSound.Play();
		camParent.position = new Vector3(camParent.position.x, 2.087711f, camParent.position.z);
	}

	public void droningStage1() {
		StartCoroutine(fadeDroning(0.35f, 2.5f));
	}

	public void droningStage2() {
		StartCoroutine(fadeDroning(0.5f, 2.5f));
	}

	public void playReverbBass() {
		bgSound.clip = bgReverbBass;
		bgSound.Play();
	}

	public void fadeDroning() {
		StartCoroutine(fadeDroning(0f, 2.5f));
	}

	/// <summary>
	/// Random.Range with integers excludes the upper bound, so rand is 0 or 1 and the creak plays
	/// half the time.
	/// </summary>
	public void playFloorCreak() {
		int rand = Random.Range(0, 2);

		if (rand == 1) {
			creaks.playAudio();
		}
	}

	public void hitDoor() {
		StartCoroutine(controlVibrateDoor());
	}

	/// <summary>
	/// Pulses vibration for 0.08 s after a 0.1 s delay. The joystick checks are repeated after the
	/// wait because it can disconnect in between.
	/// </summary>
	private IEnumerator controlVibrateDoor() {
		yield return new WaitForSeconds(0.1f);

		if (joystick == null)
			yield break;
		if (joystick.supportsVibration == false)
			yield break;
		if (joystick.isConnected == false)
			yield break;
		
		joystick.SetVibration(1f, 1f);


		yield return new WaitForSeconds(0.08f);

		if (joystick == null)
			yield break;
		if (joystick.supportsVibration == false)
			yield break;
		if (joystick.isConnected == false)
			yield break;
		
		joystick.StopVibration();
	}

	/// <summary>
	/// Rotation speeds are in degrees per second. While the body yaw or camera pitch turns faster
	/// than its ceiling, focus is held at its last value. Otherwise currentDOF eases toward the
	/// raycast distance at separate near and far speeds and never goes below dofMinDistance.
	/// </summary>
	private IEnumerator dofChanger() {

		float yRot = 0f;
		float xRot = 0f;

		float lastYRot = 0f;
		float lastXRot = 0f;

		float deltaYRot = 0f;
		float deltaXRot = 0f;

		float dofRange = dofMaxDistance - dofMinDistance;
		float apertureRange = maxAperture - minAperture;

		float currentDOF = dofMaxDistance;

		Transform camTransform = cam.transform;

		while (true) {
			yRot = this.transform.localEulerAngles.y;
			xRot = camParent.localEulerAngles.x;

			deltaYRot = Mathf.Abs(yRot - lastYRot) / Time.deltaTime;
			deltaXRot = Mathf.Abs(xRot - lastXRot) / Time.deltaTime;

			if (deltaYRot < dofYRotCeiling && deltaXRot < dofXRotCeiling) {
				RaycastHit hit;

				float raycastDOF;

				if (Physics.Raycast(camTransform.position, camTransform.forward, out hit, dofMaxDistance)) {
					raycastDOF = hit.distance;
				} else {
					raycastDOF = dofMaxDistance;
				}

				if (currentDOF != raycastDOF) {
					if (currentDOF > raycastDOF) {
						currentDOF -= dofChangeCloseSpeed * Time.deltaTime;
						if (currentDOF < raycastDOF) {
							currentDOF = raycastDOF;
						}
					} else {
						currentDOF += dofChangeFarSpeed * Time.deltaTime;
						if (currentDOF > raycastDOF) {
							currentDOF = raycastDOF;
						}
					}
				}

				if (currentDOF < dofMinDistance) {
					currentDOF = dofMinDistance;
				}

				// The ratio is 1 at the minimum distance and 0 at the maximum. With min 1, max 11
				// and focus 3.5 the ratio is 0.75, and with apertures 0.2 to 1 the aperture
				// becomes 0.8.
				float dofRatio = 1f - ((currentDOF - dofMinDistance) / dofRange);
				dofFocalLength = currentDOF;
				dofAperture = apertureRange * dofRatio + minAperture;
			}

			lastYRot = yRot;
			lastXRot = xRot;

			yield return null;
		}
	}

	/// <summary>
	/// Linear fade from the volume captured at start; a time of 0 sets the new volume on the first
	/// frame.
	/// </summary>
	private IEnumerator fadeDroning(float newVolume, float time) {
		float timer = 0f;
		float oldVolume = bgDroning.volume;

		while (true) {
			timer += Time.deltaTime;

			if (timer >= time) {
				bgDroning.volume = newVolume;
				break;
			}

			bgDroning.volume = Mathf.Lerp(oldVolume, newVolume, timer / time);

			yield return null;
		}
	}

	/// <summary>
	/// Coroutines resuming after yield null run after Update, so this frame's dofChanger values are
	/// applied here in the same frame.
	/// </summary>
	void LateUpdate() {
		if (changeDof) {
			dof.focalLength = dofFocalLength;
			dof.aperture = dofAperture;
		}	
	}
}
