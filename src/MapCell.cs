/*
 * Turns its object a quarter turn about Y with a 0.1 second DOTween rotation and reports the final
 * angles to a callback.
 */
using System;
using telteNia;

using UnityEngine;
using DG.Tweening;

public class MapCell : MonoBehaviour {

	private Tweener curretnTweener;
	/// <summary>
	/// A new turn starts only when no earlier tween is still playing, so calls made during a turn
	/// are dropped and their complete callback never runs. On completion the angle is set to the
	/// rounded target exactly.
	/// </summary>
	public void Rotate(Action<Vector3> complete) {
		float value = transform.localEulerAngles.y + 90;
		value = Helper.ClampAngle(value, 0, 360);
		value = (int)Mathf.Round(value);
		if (curretnTweener == null) {
			curretnTweener = transform.DOLocalRotate(new Vector3(0, value, 0), 0.1f).OnComplete(() => {
				transform.transform.localEulerAngles = new Vector3(0, value, 0);
				complete(transform.transform.localEulerAngles);
			});
		}
		else {
			if (!curretnTweener.IsPlaying()) {
				curretnTweener = transform.DOLocalRotate(new Vector3(0, value, 0), 0.1f).OnComplete(() => {
					transform.transform.localEulerAngles = new Vector3(0, value, 0);
					complete(transform.transform.localEulerAngles);
				});
			}

		}


	}
}
