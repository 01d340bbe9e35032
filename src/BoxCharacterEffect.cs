/*
 * Spawns jump and landing effect prefabs under the Map/MapGrid object, taken from
 * LevelResourceManager's effectDictionary by key. Each effect is placed at the character's local
 * position, half a unit lower.
 */
using UnityEngine;

public class BoxCharacterEffect : MonoBehaviour
{
    private LevelResourceManager levelResourceManager;

    private void Awake()
    {
        levelResourceManager = GameObject.Find("BuilderController").GetComponent<LevelResourceManager>();
    }


    private void CreateEffect(GameObject prefab)
    {
        GameObject m_go = telteNia.Helper.CreateGameObject(GameObject.Find("Map/MapGrid").gameObject, prefab);
        m_go.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y - 0.5f, gameObject.transform.localPosition.z);
    }

    //跳跃特效
    public void Jump()
    {
        // The dictionary indexer throws if the key is missing.
        CreateEffect(levelResourceManager.effectDictionary["Jump"]);
    }

    //着陆特效
    public void Landing()
    {
        CreateEffect(levelResourceManager.effectDictionary["Landing"]);
    }

}
