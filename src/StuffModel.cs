/*
 * Adds a prefab name to a cell. Its Equality matches two items by position and Y rotation,
 * ignoring the prefab name, and gives all non-null items one shared hash.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class StuffModel : CellModel
{ 
    public string prefabName;

    public class Equality : IEqualityComparer<StuffModel>
    {
        public bool Equals(StuffModel x, StuffModel y)
        {
            return x.position == y.position && x.rotateY == y.rotateY;
        }

        public int GetHashCode(StuffModel obj)
        {
            if (obj == null)
            {
                return 0;
            }

            return obj.ToString().GetHashCode();
        }
    }
}
