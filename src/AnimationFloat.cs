/*
 * Moves the object by endValue from its start position and back in a looped sequence. Each leg's
 * duration is drawn once in Start between minDuration and maxDuration.
 */
using UnityEngine;
using DG.Tweening;

public class AnimationFloat : MonoBehaviour {

	// Use this for initialization
	public Vector3 endValue = new Vector3(1,0,0);
	public float minDuration = 3;
	public float maxDuration = 8;
	void Start () {
		Vector3 startValue = transform.localPosition;
		Sequence s = DOTween.Sequence ();
		s.Append (transform.DOLocalMove (startValue + endValue, Random.Range (minDuration, maxDuration)).SetEase (Ease.InOutSine));
		s.Append (transform.DOLocalMove (startValue, Random.Range (minDuration, maxDuration)));
		s.SetLoops (100000);
	}
}
