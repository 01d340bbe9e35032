/*
 * Adds click feedback to a Button: a punch-scale tween, a UI sound and, when oneClick is set, a
 * 0.2 second lockout against repeat clicks.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class CommonButton : MonoBehaviour {

	// Use this for initialization
	Button button;
	AudioSource audioSource;
	Tweener currentTweener;
	public bool oneClick = true;
	void Start () {
		button = GetComponent<Button> ();
		if (button != null) {
			button.onClick.AddListener (OnClick);
		}
			audioSource = GetComponent<AudioSource> ();
			if (audioSource == null) {
				audioSource = gameObject.AddComponent<AudioSource> ();
			}
			audioSource.clip = Resources.Load ("Audio/ui") as AudioClip;
			audioSource.playOnAwake = false;
	}

	void OnClick () {
		if (oneClick) {
			button.interactable = false;
			Invoke ("DelayInteractable", 0.2f);
		}
		// A new punch starts only when none has run or the last one has finished, so rapid clicks
		// don't stack scale tweens.
		if (currentTweener == null) {
			currentTweener = transform.DOPunchScale (Vector3.one*0.2f,0.5f,10,0);
		} else if (!currentTweener.IsPlaying ()) {
			
			currentTweener = transform.DOPunchScale (Vector3.one*0.2f,0.5f,10,0);
		}
		playAudio();
	}
	void DelayInteractable() {
		button.interactable = true;
	}
    void playAudio()
    {

        // The sound plays only when the sound switch is on and the clip isn't already playing.
        if (!audioSource.isPlaying && SingletonTemplate<AudioManager>.Instance.IsSoundOn())
        {
            audioSource.Play();
        }
    }
}
