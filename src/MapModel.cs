/*
 * Describes one placed map cell, built by Init from a scene object. Init copies the position,
 * rotation and name, and derives the cell's type and its walk and through flags from the name. It
 * also caches the object's MapCell, BoxChip and BoxCharacter components, and any of these stays
 * null when the component is absent. Equality matches cells by position and rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using telteNia;
[System.Serializable]
public class MapModel : CellModel
{
    private MapCell _blockCell;
    public MapCell blockCell 
    { 
        get
        {
            return _blockCell;
        }
        set
        {
            _blockCell = value;
        }
    }

    private BoxChip _chipCell;
    public BoxChip chipCell
    {
        get
        {
            return _chipCell;
        }
        set
        {
            _chipCell = value;
        }
    }

    private BoxCharacter _characterCell;
    public BoxCharacter characterCell
    {
        get
        {
            return _characterCell;
        }
        set
        {
            _characterCell = value;
        }
    }

    /// <summary>
    /// False unless setType sets it; Start, Red, Blue, Transfer and the fallback Block type are
    /// walkable.
    /// </summary>
    private bool _canWalk;
    public bool canWalk
    {
        get
        {
            return _canWalk;
        }
        set
        {
            _canWalk = value;
        }
    }

    /// <summary>
    /// False unless setType sets it, and only End and Chip set it.
    /// </summary>
    private bool _canThrough;
    public bool canThrough
    {
        get
        {
            return _canThrough;
        }
        set
        {
            _canThrough = value;
        }
    }

    public enum Type
    {
        Start = 1,
        End = 2,
        Red = 3,
        Blue = 4,
        Transfer = 5,
        Chip = 6,
        Character = 7,
        Block = 8,
        Stuff = 9,
    }

    /// <summary>
    /// Block is the default until setType runs.
    /// </summary>
    private Type _type=Type.Block;
    public Type type
    {
        get
        {
            return _type;
        }
        set
        {
            _type = value;
        }
    }

    public static MapModel Init(Vector3 position,int rotate,string name, GameObject cell)
    {
        MapModel tempModel = new MapModel();
        tempModel.position = position;
        tempModel.cell = cell;
        tempModel.rotateY = rotate;
        tempModel.name = name;
        // setType parses name, so a name without '_' makes the index [1] throw.
        tempModel.setType(name);
        tempModel.blockCell = cell.GetComponent<MapCell>();
        tempModel.chipCell = cell.GetComponent<BoxChip>();
        tempModel.characterCell = cell.GetComponent<BoxCharacter>();
        return tempModel;
    }

    void setType(string name)
    {
        //类型
        string tempName = name.Split(new char[] { '_' })[1].ToUpper();
        // tempName is the second '_'-separated segment, upper-cased; for example, "Floor_start_1"
        // gives "START".
        if (tempName == "STUFF")
            this.type = Type.Stuff;
        else if (tempName == "START")
        {
            this.type = Type.Start;
            this.canWalk = true;
        }
        else if (tempName == "END")
        {
            this.type = Type.End;
            this.canThrough = true;
        }
        else if (name.ToUpper().Contains("RED"))
        {
            // Red and Blue match anywhere in the full name, and these checks come before Transfer,
            // Character and Chip, so "red_chip" becomes Red even though its segment is "CHIP".
            this.type = Type.Red;
            this.canWalk = true;
        }
        else if (name.ToUpper().Contains("BLUE"))
        {
            this.type = Type.Blue;
            this.canWalk = true;
        }
        else if (tempName == "TRANSFER")
        {
            this.type = Type.Transfer;
            this.canWalk = true;
        }
        else if (tempName == "CHARACTER")
        {
            this.type = Type.Character;
        }
        else if (tempName == "CHIP")
        {
            this.type = Type.Chip;
            this.canThrough = true;
        }
        else
        {
            // Any unrecognised segment falls back to a walkable Block.
            this.type = Type.Block; 
            this.canWalk = true;
        }
    }

    public class Equality : IEqualityComparer<MapModel>
    {
        public bool Equals(MapModel x, MapModel y)
        {
            // Cells are equal when position and Y rotation match; name and type are ignored.
            return x.position ==y.position && x.rotateY == y.rotateY;
        }

        public int GetHashCode(MapModel obj)
        {

            if (obj == null)
            {
                return 0;
            }

            return obj.ToString().GetHashCode();
        }
    }
}
