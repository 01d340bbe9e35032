/*
 * Keeps four pools of reusable block objects (plain, repeat, if and dropdown), each a list of
 * deactivated instances. A Get call takes an inactive instance whose item.blockPoolID equals the
 * requested ID. Failing that, it instantiates the matching prefab and tags it with a PooledObject
 * pointing here; either way it then detaches and activates the object. The matching Return call
 * parks an instance tagged for this pool under this object, deactivated, and destroys anything
 * else. clearPool destroys everything parked and empties all lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SimpleObjectPool : MonoBehaviour {
    public GameObject prefab;
    public GameObject repeatPrefab;
    public GameObject IfPrefab;

    public GameObject DropdownPrefab;

    /// <summary>
    /// 非激活的Block
    /// </summary>
    private List<GameObject> inactiveInstances = new List<GameObject>();

    /// <summary>
    /// 非激活的RepeatBlock
    /// </summary>
    private List<GameObject> inactiveRepeatInstances = new List<GameObject>();

    /// <summary>
    /// 非激活的IfBlock
    /// </summary>
    private List<GameObject> inactiveIfInstances = new List<GameObject>();

    /// <summary>
    /// Inactive dropdown blocks, kept the same way as the lists above.
    /// </summary>
    private List<GameObject> inactiveDropdownInstances = new List<GameObject>();

    public GameObject GetObject(string get_by_id = "") {
        // Find returns null when nothing matches; removing null then leaves the list unchanged,
        // and the null check below creates a fresh instance.
        GameObject spawnedGameObject = inactiveInstances.Find(item => item.transform.GetComponent<ToolboxItem>().item.blockPoolID == get_by_id);

        inactiveInstances.Remove(spawnedGameObject);

        if (spawnedGameObject == null) {
            spawnedGameObject = GameObject.Instantiate(prefab);

            PooledObject pooledObject = spawnedGameObject.AddComponent<PooledObject>();
            pooledObject.pool = this;
        }
        // Detaching from the pool with worldPositionStays false keeps the object's local position,
        // rotation and scale.
        spawnedGameObject.transform.SetParent(null, false);
        spawnedGameObject.SetActive(true);

        return spawnedGameObject;
    }

    public void ReturnObject(GameObject toReturn) {
        PooledObject pooledObject = toReturn.GetComponent<PooledObject>();

        // Only objects created by this pool come back in; one from another pool, or one made by
        // plain instantiation, is destroyed instead.
        if (pooledObject != null && pooledObject.pool == this) {
            toReturn.transform.SetParent(transform, false);
            toReturn.SetActive(false);

            // Plain blocks keep whatever blockPoolID they already carry, so a later GetObject
            // reuses them only when asked for that ID.
            inactiveInstances.Add(toReturn);
        } else {
            Debug.LogWarning(toReturn.name + " was returned to a pool it wasn't spawned from! Destroying.");
            Destroy(toReturn);
        }
    }


    public GameObject GetRepeatObject(string get_by_id = "") {
        GameObject spawnedGameObject = inactiveRepeatInstances.Find(item => item.GetComponent<RepeatItem>().item.blockPoolID == get_by_id);

        inactiveRepeatInstances.Remove(spawnedGameObject);

        if (spawnedGameObject == null) {
            spawnedGameObject = GameObject.Instantiate(repeatPrefab);

            PooledObject pooledObject = spawnedGameObject.AddComponent<PooledObject>();
            pooledObject.pool = this;
        }
        spawnedGameObject.transform.SetParent(null, false);
        spawnedGameObject.SetActive(true);

        return spawnedGameObject;
    }

    public void ReturnRepeatObject(GameObject toReturn, bool shouldClearItem = false, string poolID = "default") {
        if (shouldClearItem) {
            // clear repeat's children
            Transform pannel = toReturn.transform.Find("Panel").transform;
            foreach (Transform child in pannel.Cast<Transform>().ToArray()) {
                child.SetParent(null, false);
                Destroy(child.gameObject);
            }
        }

        // return to pool
        PooledObject pooledObject = toReturn.GetComponent<PooledObject>();

        if (pooledObject != null && pooledObject.pool == this) {
            // Stamps the pool ID, "default" unless one is given, so only a GetRepeatObject call
            // with that same ID reuses this instance.
            toReturn.GetComponent<RepeatItem>().item.blockPoolID = poolID;
            toReturn.transform.SetParent(transform, false);
            toReturn.SetActive(false);

            inactiveRepeatInstances.Add(toReturn);
        } else {
            Debug.LogWarning(toReturn.name + " was returned to a pool it wasn't spawned from! Destroying.");
            Destroy(toReturn);
        }
    }

    public GameObject GetDropdownObject(string get_by_id = "") {
        GameObject spawnedGameObject = inactiveDropdownInstances.Find(item => item.transform.GetComponent<DropdownItem>().item.blockPoolID == get_by_id);

        inactiveDropdownInstances.Remove(spawnedGameObject);

        if (spawnedGameObject == null) {
            spawnedGameObject = GameObject.Instantiate(DropdownPrefab);

            PooledObject pooledObject = spawnedGameObject.AddComponent<PooledObject>();
            pooledObject.pool = this;
        }
        spawnedGameObject.transform.SetParent(null, false);
        spawnedGameObject.SetActive(true);

        return spawnedGameObject;
    }

    public void ReturnDropdownObject(GameObject toReturn, string poolID = "default") {
        PooledObject pooledObject = toReturn.GetComponent<PooledObject>();

        if (pooledObject != null && pooledObject.pool == this) {
            // Stamps the ID as for repeat blocks, so a later GetDropdownObject must pass this ID
            // to reuse the instance.
            toReturn.GetComponent<DropdownItem>().item.blockPoolID = poolID;
            toReturn.transform.SetParent(transform, false);
            toReturn.SetActive(false);

            inactiveDropdownInstances.Add(toReturn);
        } else {
            Debug.LogWarning(toReturn.name + " was returned to a pool it wasn't spawned from! Destroying.");
            Destroy(toReturn);
        }
    }

    public GameObject GetIfObject(string get_by_id = "") {
        GameObject spawnedGameObject = inactiveIfInstances.Find(item => item.transform.GetComponent<IfItem>().item.blockPoolID == get_by_id);

        inactiveIfInstances.Remove(spawnedGameObject);

        if (spawnedGameObject == null) {
            spawnedGameObject = GameObject.Instantiate(IfPrefab);

            PooledObject pooledObject = spawnedGameObject.AddComponent<PooledObject>();
            pooledObject.pool = this;
        }
        spawnedGameObject.transform.SetParent(null, false);
        spawnedGameObject.SetActive(true);

        return spawnedGameObject;
    }

    public void ReturnIfObject(GameObject toReturn, bool shouldClearItem = false, string poolID = "default") {
        // Clears the if block's Panel children the same way as for repeat blocks before parking
        // it.
        if (shouldClearItem) {
            // clear if's children
            Transform pannel = toReturn.transform.Find("Panel").transform;
            foreach (Transform child in pannel.Cast<Transform>().ToArray()) {
                child.SetParent(null, false);
                Destroy(child.gameObject);
            }
        }

        // return to pool
        PooledObject pooledObject = toReturn.GetComponent<PooledObject>();

        if (pooledObject != null && pooledObject.pool == this) {
            toReturn.GetComponent<IfItem>().item.blockPoolID = poolID;
            toReturn.transform.SetParent(transform, false);
            toReturn.SetActive(false);

            inactiveIfInstances.Add(toReturn);
        } else {
            Debug.LogWarning(toReturn.name + " was returned to a pool it wasn't spawned from! Destroying.");
            Destroy(toReturn);
        }
    }

    public void clearPool() {
        // remove children
        foreach (Transform child in transform.Cast<Transform>().ToArray()) {
            child.SetParent(null, false);
            Destroy(child.gameObject);
        }
        // reset pool lists
        inactiveInstances = new List<GameObject>();
        inactiveRepeatInstances = new List<GameObject>();
        inactiveIfInstances = new List<GameObject>();
        inactiveDropdownInstances = new List<GameObject>();
    }
}
