/*
 * Carries a GameModel to the editor and whether it edits for Official or User, defaulting to User.
 */
using UnityEngine;

public class EditorRequireModel
{
    public GameModel gameModel;
    public enum EditorForWho
    {
        Official,
        User
    }

    public EditorForWho type = EditorForWho.User;
}
