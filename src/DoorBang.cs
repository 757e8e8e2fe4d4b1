/*
 * Bangs a door a set number of times by replaying its animation and a sound from its SoundArray,
 * with its collider disabled throughout. Three seconds after the last bang it sets the collide
 * clip on the AudioSource and re-enables the collider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoorBang : MonoBehaviour {

	public Collider doorCollide;
	public AudioClip collide;
	public float numberOfBangs;
	public float timeBetweenBangs;
	
	Animation anim;
	AudioSource audioSource;
	SoundArray sounds;

	void Awake() {
		anim = GetComponent<Animation>();
		audioSource = GetComponent<AudioSource>();
		sounds = GetComponent<SoundArray>();
	}

	public void startBangs() {
		StartCoroutine(banging());
	}

	private IEnumerator banging() {
		doorCollide.enabled = false;

		// Starting at timeBetweenBangs makes the first bang fire on the first frame. With 3 bangs
		// at 0.5 s apart they fire at about 0, 0.5 and 1.0 s.
		float timer = timeBetweenBangs;
		int bangs = 0;

		while (true) {
			timer += Time.deltaTime;

			if (timer >= timeBetweenBangs) {
				timer = 0f;
				anim.Play();
				sounds.playAudio();
				bangs += 1;

				if (bangs >= numberOfBangs) {
					break;
				}
			}
			
			yield return null;
		}

		yield return new WaitForSeconds(3f);

		audioSource.clip = collide;
		doorCollide.enabled = true;
	}

}
