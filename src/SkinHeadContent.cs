/*
 * Resets every child skin tile; each child must carry a SkinCell.
 */
using UnityEngine;

public class SkinHeadContent : MonoBehaviour {

    public void ResetChilds(){
        foreach (Transform child in this.transform)
        {
            child.GetComponent<SkinCell>().ResetUI();
        }
    }
}
