using UnityEngine;

public class DelayDestory : MonoBehaviour {

	// Use this for initialization
	public float delay = 2;
	void Start () {
		Destroy (gameObject, delay);
	}

}
