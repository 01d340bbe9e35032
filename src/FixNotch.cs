/*
 * On screens at least twice as wide as tall, shifts the object right by value.
 */
using UnityEngine;

public class FixNotch : MonoBehaviour {

	// Use this for initialization
	[Range(-1000,1000)]
	public float value;
	void Start () {
		if (Screen.width / (float)Screen.height >= 2) {
			transform.localPosition += Vector3.right * value;
		}
	}
}
