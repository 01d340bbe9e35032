/*
 * Tags each object a pool spawns with that pool, which Return calls check.
 */
using UnityEngine;

public class PooledObject : MonoBehaviour {
    public SimpleObjectPool pool;
}
