/*
 * Slides the object to local x −450 over one second. OnFinish then snaps it back to its start and
 * repeats the slide indefinitely.
 */
using UnityEngine;
using DG.Tweening;
public class BGScroller : MonoBehaviour {

	// Use this for initialization

	private Vector3 startPosition;
	void Start () {
		startPosition = transform.localPosition;
		transform.DOLocalMoveX (-450, 1).OnComplete (OnFinish).SetEase (Ease.Linear);
	}

	void OnFinish() {
		transform.localPosition = startPosition;
		transform.DOLocalMoveX (-450, 1).OnComplete (OnFinish).SetEase (Ease.Linear);
	}
}
