/*
 * Maps the assigned clips by name in Awake, keeping the first clip of any duplicate name, and
 * plays named sound effects while sound is on.
 */
using System.Collections.Generic;
using UnityEngine;

public class telteNiaAudioController : MonoBehaviour {
	public AudioClip[] clips;
	public Dictionary<string, AudioClip> clipDictionary;
	void Awake() {
		clipDictionary = new Dictionary<string, AudioClip>();
		foreach (var clip in clips) {
			var name = clip.name;
			if (!clipDictionary.ContainsKey(name)) {
				clipDictionary.Add(name, clip);
			}
		}
	}

	public void Move() {
		PlayClip("move");
	}
	public void Jump() {
		PlayClip("jump");
	}
	public void Rotate() {
		PlayClip("rotate");
	}
	public void Error() {
		PlayClip("error");
	}
	public void Success() {
		PlayClip("success");
	}
	public void Pick() {
		PlayClip("chip");
	}
	public void BlockClick() {
		PlayClip("block-click");
	}

	/// <summary>
	/// Each call makes its own temporary GameObject with an AudioSource, so sounds can overlap, and
	/// destroys it one second after the clip's length. The name must be a key in clipDictionary, or
	/// the lookup throws.
	/// </summary>
	private void PlayClip(string name) {
		if (SingletonTemplate<AudioManager>.Instance.IsSoundOn()) {
			AudioSource audioObj = new GameObject().AddComponent<AudioSource>();
			audioObj.playOnAwake = false;
			audioObj.clip = clipDictionary[name];
			audioObj.Play();
			Destroy(audioObj.gameObject, audioObj.clip.length + 1);
		}
	}
}
