/*
 * Holds the data shared by every kind of map cell: name, position, Y rotation, the scene object it
 * stands for, and a relation vector, along with string forms of position and relation.
 */
using UnityEngine;

public class CellModel 
{
    public string name;

    private Vector3 _position;
    public Vector3 position
    {
        get
        {
            return _position;
        }
        set
        {
            _position = value;
        }
    }

    public string positionString;
    //角度
    public int rotateY;

    GameObject _cell;
    public GameObject cell
    {
        get
        {
            return _cell;
        }
        set
        {
            _cell = value;
        }
    }

    /// <summary>
    /// Starts as (-1, -1, -1) until it is set.
    /// </summary>
    private Vector3 _relation = new Vector3(-1, -1, -1);
    public Vector3 relation
    {
        get
        {
            return _relation;
        }
        set
        {
            _relation = value;
        }
    }

    public string relationString;
}
