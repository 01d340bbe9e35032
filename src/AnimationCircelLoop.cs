using UnityEngine;
using DG.Tweening;

public class AnimationCircelLoop : MonoBehaviour {

	// Use this for initialization
	public int speed = 20;
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Rotation is per frame, not per second, so the speed depends on frame rate.
		transform.Rotate(new Vector3 (0, 0, 1) * speed);
	}
}
