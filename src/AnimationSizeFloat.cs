/*
 * Loops the X scale to 1 and then to X, one second each, in a repeating sequence.
 */
using UnityEngine;
using DG.Tweening;
public class AnimationSizeFloat : MonoBehaviour {

	// Use this for initialization
	public float X = 0.8f;
	void Start () {
		Sequence s = DOTween.Sequence ();
		s.Append (transform.DOScaleX (1, 1).SetEase (Ease.Linear));
		s.Append (transform.DOScaleX (X, 1));
		s.SetLoops (100000);
	}

}
