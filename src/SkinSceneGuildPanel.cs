/*
 * Hides the guide panel that its button belongs to when clicked.
 */
using UnityEngine;

public class SkinSceneGuildPanel : MonoBehaviour {

    public void HandlerButton()
    {
        gameObject.SetActive(false);
    }
}
