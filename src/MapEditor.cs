/*
 * Builds a fresh 10 by 10 floor of cell prefab copies one unit down, under a child named Terrain,
 * and centres it on the world origin. Restart removes every child except Terrain.
 */
using telteNia;

using UnityEngine;


public class MapEditor : MonoBehaviour {
	public GameObject cellPrefab;

	public void Init(string index) {
		if (transform.Find("Terrain") != null) {
			Destroy(transform.Find("Terrain").gameObject, 0);
		}
		var lenght = 10;
		var width = 10;
		GameObject terrain = new GameObject();
		terrain.transform.SetParent(transform, false);
		terrain.name = "Terrain";
		for (int z = 0; z < width; z++) {
			for (int x = 0; x < lenght; x++) {
				GameObject block = Helper.CreateGameObject(terrain, cellPrefab);
				block.transform.localPosition = new Vector3(z, -1, x);
			}
		}
		transform.position = Vector3.zero;
		// After zeroing, x becomes (0 - 10 + 1) / 2 = -4.5, so cells placed at 0 to 9 span -4.5 to
		// 4.5.
		transform.position = new Vector3((transform.position.x - width + 1) / 2, 0, (transform.position.z - lenght + 1) / 2);
	}

	public void Restart() {
		foreach (Transform child in transform) {
			if (child.name != "Terrain") {
				Destroy(child.gameObject, 0);
			}
		}
	}
}
