/*
 * Resets every child character tile; each child must carry a SpriteCell.
 */
using UnityEngine;

public class SpriteHeadContent : MonoBehaviour {

    public void ResetChilds(){
        foreach (Transform child in this.transform)
        {
            child.GetComponent<SpriteCell>().ResetUI();
        }
    }
}
