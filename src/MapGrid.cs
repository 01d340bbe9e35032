/*
 * Centres a 10 by 10 grid, so cells at 0 to 9 span -4.5 to 4.5, and can destroy all children.
 */
using telteNia;

using UnityEngine;


public class MapGrid : MonoBehaviour {

	public void Init(string index) {
		var lenght = 10;
		var width = 10;
		transform.localPosition = Vector3.zero;
		transform.localPosition = new Vector3((transform.position.x - width + 1) / 2, 0, (transform.position.z - lenght + 1) / 2);
	}


	public void DestroyMap() {
		foreach (Transform child in transform) {
			Destroy(child.gameObject, 0);
		}
	}
}
