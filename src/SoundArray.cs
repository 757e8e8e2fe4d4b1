using UnityEngine;

/// <summary>
/// Holds a set of clips and plays a random one of them through the AudioSource on its own
/// GameObject.
/// </summary>
public class SoundArray : MonoBehaviour {
	public AudioClip[] clips;

	AudioSource audioSource;

	void Awake() {
		audioSource = GetComponent<AudioSource>();
	}

	public void playAudio() {
		audioSource.clip = clips[Random.Range(0, clips.Length)];
		audioSource.Play();
	}
}
