/*
 * Keeps a light at a follow point and turns it, each frame, by a fixed slerp fraction toward
 * whatever the main camera's centre ray hits. shineOnLisa parents it to the camera, facing
 * straight ahead at intensity 4, and stops the following.
 */
using UnityEngine;

public class Flashlight : MonoBehaviour {
	public Transform followPoint;
	public float followStrength;
	public Transform lisaHeadBone;

	float raycastTimer;
	float raycastTime;
	RaycastHit hit;

	Transform cam;

	bool playerGrabbed;

	void Awake() {
		cam = Camera.main.transform;
		raycastTimer = raycastTime;
	}

	void LateUpdate() {
		if (!playerGrabbed) {
			// The raycast has no max distance; with nothing hit, the light aims along the view.
			bool hitSomething = Physics.Raycast(cam.position, cam.forward, out hit);

			transform.position = followPoint.position;
			Vector3 targetLook = hitSomething ? Vector3.Normalize(hit.point - transform.position) : cam.forward;
			Quaternion toRot = Quaternion.LookRotation(targetLook);
			// followStrength is a fraction applied per frame, so turn speed depends on frame rate;
			// 1 snaps to the target and 0 never turns.
			transform.rotation = Quaternion.Slerp(transform.rotation, toRot, followStrength);
		}
	}

	public void shineOnLisa() {
		playerGrabbed = true;

		transform.parent = cam;
		transform.localPosition = Vector3.zero;
		transform.localEulerAngles = Vector3.zero;

		GetComponent<Light>().intensity = 4f;
	}


}
