/*
 * Rotates by direction times speed degrees every frame, so the rate depends on frame rate.
 */
using UnityEngine;
using DG.Tweening;
public class AnimationRotate : MonoBehaviour {

	public int speed = 10;
	public Vector3 direction = Vector3.up;
	void Update () {
		transform.Rotate(direction  * speed);

    }

}
