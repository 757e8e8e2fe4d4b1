/*
 * Flickers a light and keeps its emitter's emission in step, alternating between high and low
 * bands scaled from the light's starting intensity. Over each interval of random length it lerps
 * from the previous intensity toward a target. At the end it snaps to the target, picks the next
 * target from the other band and draws a new interval. go and stop switch this on and off.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour {

	public float highCeilingPercent;
	public float highFloorPercent;
	public float lowCeilingPercent;
	public float lowFloorPercent;
	public float flickerDeltaCeiling;
	public float flickerDeltaFloor;
	public Transform emitter;
	public bool flicker;


	float highRangeCeiling;
	float highRangeFloor;
	float lowRangeCeiling;
	float lowRangeFloor;

	Light theLight;
	float intensityTarget;
	float previousIntensity;
	Material emitMat;
	float timer;
	float deltaTime;
	int lowOrHigh;
	string emitVar = "_EmissionColor";

	void Awake() {
		theLight = GetComponent<Light>();

		// Bands are fractions of the starting intensity; with intensity 2, a highCeilingPercent of
		// 1.2 gives 2.4.
		highRangeCeiling = highCeilingPercent * theLight.intensity;
		highRangeFloor = highFloorPercent * theLight.intensity;
		lowRangeCeiling = lowCeilingPercent * theLight.intensity;
		lowRangeFloor = lowFloorPercent * theLight.intensity;
		previousIntensity = theLight.intensity;
		// intensityTarget starts at 0, so the first interval fades toward darkness; lowOrHigh
		// starts at 0, so the next target comes from the high band.
		deltaTime = Random.Range(flickerDeltaFloor, flickerDeltaCeiling);

		// Renderer.material returns a per-renderer instance, so emission changes do not reach
		// other objects sharing the material.
		emitMat = emitter.GetComponent<Renderer>().material;
	}

	void Update() {
		if (flicker && theLight.enabled) {
			timer += Time.deltaTime;

			if (timer >= deltaTime) {
				theLight.intensity = intensityTarget;
				// Emission is set to a grey whose channels all equal the light's intensity.
				emitMat.SetColor(emitVar, new Color(intensityTarget, intensityTarget, intensityTarget, intensityTarget));
				previousIntensity = intensityTarget;

				if (lowOrHigh == 0) {
					lowOrHigh = 1;
					intensityTarget = Random.Range(highRangeFloor, highRangeCeiling);
				} else {
					lowOrHigh = 0;
					intensityTarget = Random.Range(lowRangeFloor, lowRangeCeiling);
				}

				deltaTime = Random.Range(flickerDeltaFloor, flickerDeltaCeiling);

				timer = 0f;
			} else {
				float current = Mathf.Lerp(previousIntensity, intensityTarget, timer / deltaTime);
				theLight.intensity = current;
				emitMat.SetColor(emitVar, new Color(current, current, current, current));
			}
		}
	}

	public void go() {
		flicker = true;
	}

	public void stop() {
		flicker = false;
	}

}
