/*
 * Adds a facing to a cell that steps through up, right, down and left in a loop, plus a rotation
 * vector and a BoxCharacter reference. Its Equality matches characters on position and face.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CharacterModel : CellModel
{
    public CharacterModel()
    {
        this.faces = new List<string> { "up","right","down","left"};
    }

    private Vector3 _rotate;
    public Vector3 rotate
    {
        get
        {
            return this._rotate;
        }
        set
        {
            this._rotate = value;
        }
    }

    private BoxCharacter _character;
    public BoxCharacter character
    {
        get
        {
            return _character;
        }
        set
        {
            _character = value;
        }
    }

    public string face;

    List<string> faces;

    /// <summary>
    /// Returns the next face without changing face. A null face gives "up", "left" wraps to "up",
    /// and a face not in the list gives IndexOf -1, then index 0, so "up".
    /// </summary>
    public string getNextFace()
    {
        if (face == null)
            return "up";
        int index = faces.IndexOf(face);
        index++;
        if (index > faces.Count - 1)
            index = 0;
        return faces[index];
    }

    public class Equality : IEqualityComparer<CharacterModel>
    {
        public bool Equals(CharacterModel x, CharacterModel y)
        {
            return x.position == y.position && x.face == y.face;
        }

        public int GetHashCode(CharacterModel obj)
        {

            if (obj == null)
            {
                return 0;
            }

            // ToString is not overridden here, so it yields the type name and every non-null
            // instance shares one hash; Equals decides the matches.
            return obj.ToString().GetHashCode();
        }
    }
}
