/*
 * Builds name-keyed lookups from the assigned asset arrays in Awake, then instantiates level
 * pieces from them under a given parent with a local position and a Y rotation. Awake has to run
 * before any Create method, since each of them reads these dictionaries. A block name with the
 * Block_Stuff_ prefix is routed to the stuff path. Unknown block and stuff names fall back to
 * fixed default assets, while an unknown event name is logged, shown in a confirm view and
 * answered with null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using telteNia;

public class LevelResourceManager : MonoBehaviour {
	public Texture2D[] blocks;
	private Dictionary<string, Texture2D> blockDictionary;
	public GameObject[] events;
	private Dictionary<string, GameObject> eventDictionary;
    public GameObject[] stuffs;
    private Dictionary<string, GameObject> stuffsDictionary;
	public GameObject[] effects;
	public Dictionary<string, GameObject> effectDictionary;

    public Sprite[] blockPNG;
    public Dictionary<string, Sprite> blockPNGDictionary;

	public Sprite[] eventPNG;
	public Dictionary<string, Sprite> eventPNGDictionary;

    public Sprite[] stuffPNG;
    public Dictionary<string, Sprite> stuffPNGDictionary;

    public Sprite[] skyboxs;
    public Dictionary<string, Sprite> skyboxDictionary;

    public GameObject blockPrefab;
    public GameObject characterPrefab;

	void Awake() {
		blockDictionary = CreateDictionary(blocks);
		eventDictionary = CreateDictionary(events);
		effectDictionary = CreateDictionary(effects);
        stuffsDictionary = CreateDictionary(stuffs);
        skyboxDictionary = CreateDictionary(skyboxs);
        blockPNGDictionary = CreateDictionary(blockPNG);
		eventPNGDictionary = CreateDictionary(eventPNG);
        stuffPNGDictionary = CreateDictionary(stuffPNG);

	}

	/// <summary>
	/// Each element is keyed by its Unity object name, so T is expected to be a UnityEngine.Object
	/// type. When two elements share a name, the first one in the array is kept and later ones are
	/// skipped.
	/// </summary>
	public static Dictionary<string, T> CreateDictionary<T>(T[] array) {
		Dictionary<string, T> dictionary = new Dictionary<string, T>();
		for (int i = 0; i < array.Length; i++) {
			UnityEngine.Object unityObj = array[i] as UnityEngine.Object;
			if (!dictionary.ContainsKey(unityObj.name)) {
				dictionary.Add(unityObj.name, array[i]);
			}
		}
		return dictionary;
	}

	/// <summary>
	/// The second underscore-separated part is always read, so every name needs at least one
	/// underscore. Transfer events are folded onto half as many assets: Event_Transfer_3 gives 3 /
	/// 2 = 1.5, whose ceiling is 2, so numbers 1 to 4 map onto assets 1 and 2. The Event_ prefix is
	/// stripped for the lookup and restored on the instance name.
	/// </summary>
	public GameObject CreateEventObject(string name, GameObject content, Vector3 position, int rotate) {
		var ss = name.Split('_');
		if (ss[1].ToUpper() == "TRANSFER") {
			name = "Event_Transfer_" + Mathf.CeilToInt(int.Parse(ss[2]) / 2f); // to have 4 _TRANSFER only 2 asset is needed
		}
		name = name.Replace("Event_", string.Empty);
		if (!eventDictionary.ContainsKey(name)) {
			Debug.Log("找不到物品: " + name);
			AlertViewManager.ShowConfirmView("event lose: " + name);
			return null;
		}
		GameObject eventObject = Instantiate(eventDictionary[name]);
		eventObject.transform.SetParent(content.transform, false);
		eventObject.transform.localPosition = new Vector3(position.x, position.y, position.z);
		eventObject.transform.localEulerAngles = new Vector3(0, rotate, 0);
		eventObject.name = "Event_" + name;
		return eventObject.gameObject;
	}

	/// <summary>
	/// Parenting with worldPositionStays false makes the position and rotation below local to
	/// content.
	/// </summary>
	public GameObject CreateCharacterObject(string name, GameObject content, Vector3 position, int rotate) {
		GameObject characterObject = Instantiate(characterPrefab);
		characterObject.transform.SetParent(content.transform, false);
		characterObject.transform.localPosition = new Vector3(position.x, position.y, position.z);
		characterObject.transform.localEulerAngles = new Vector3(0, rotate, 0);
		return characterObject;
	}
	/// <summary>
	/// Block_ is stripped to find the texture, and Forest_Grass_B is used when the name is unknown.
	/// The instance is renamed with the resolved name, so a fallback block carries the default's
	/// name.
	/// </summary>
	public GameObject CreateBlockObject(string name, GameObject content, Vector3 position, int rotate) {
		if (name.StartsWith("Block_Stuff_")) {
			return CreateStuffObject(name, content, position, rotate);
		}
		name = name.Replace("Block_", string.Empty);
		if (!blockDictionary.ContainsKey(name)) {
			name = "Forest_Grass_B";
		}
		GameObject gameObj = Instantiate(blockPrefab);
		var mr = gameObj.transform.GetComponentInChildren<MeshRenderer>();
		// Reading material gives this renderer its own material copy, so setting the texture does
		// not change other blocks.
		mr.material.SetTexture("_MainTex", blockDictionary[name]);
		gameObj.transform.SetParent(content.transform, false);
		gameObj.transform.localPosition = new Vector3(position.x, position.y, position.z);
		gameObj.transform.localEulerAngles = new Vector3(0, rotate, 0);
		gameObj.name = "Block_" + name;
		return gameObj.gameObject;

	}


    /// <summary>
    /// Forest_Crate_B replaces unknown names. The first child is lowered to -0.5 and scaled to
    /// 0.32, except for names containing _Water, which keep their scale and sit at -0.55. A
    /// BoxCollider and a MapCell are added so the piece can be hit and rotated.
    /// </summary>
    public GameObject CreateStuffObject(string name, GameObject content, Vector3 position, int rotate) {
        name = name.Replace("Block_Stuff_", string.Empty);
        if (!stuffsDictionary.ContainsKey(name)) {
            name = "Forest_Crate_B";
        }
        GameObject gameObj = Instantiate(stuffsDictionary[name]);
        gameObj.transform.SetParent(content.transform, false);
        gameObj.transform.localPosition = new Vector3(position.x, position.y, position.z);
        gameObj.transform.localEulerAngles = new Vector3(0, rotate, 0);
        gameObj.transform.GetChild(0).localPosition = new Vector3(0, -0.5f, 0);
        if (!name.Contains("_Water")) {
            gameObj.transform.GetChild(0).localScale = Vector3.one * 0.32f;
        }
        else {
            gameObj.transform.GetChild(0).localPosition = new Vector3(0, -0.55f, 0);
        }
        gameObj.name = "Block_Stuff_" + name;
        gameObj.AddComponent<BoxCollider>();
        gameObj.AddComponent<MapCell>();
        return gameObj.gameObject;

    }
}
