/*
 * Extends a cell with the chip's scene object. Its Equality treats two chips as the same when
 * their positions match, ignoring rotation and name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ChipModel : CellModel
{
    private GameObject _chip;
    public GameObject chip
    {
        get
        {
            return _chip;
        }
        set
        {
            _chip = value;
        }
    }

    public class Equality : IEqualityComparer<ChipModel>
    {
        public bool Equals(ChipModel x, ChipModel y)
        {
            return x.position == y.position;
        }

        public int GetHashCode(ChipModel obj)
        {

            if (obj == null)
            {
                return 0;
            }

            // All non-null chips get the same hash because ToString gives the type name, so Equals
            // decides.
            return obj.ToString().GetHashCode();
        }
    }
}
