/*
 * Sets CanvasScaler matching from the screen shape. Integer division makes 2340x1080 give 2 (match
 * height) and 1920x1080 give 1 (match width). A non-zero matchValue overrides both.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScaleCanvas : MonoBehaviour
{

    void Awake()
    {
        if (Screen.width / Screen.height >= 2)
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = 1f;
        }
        else
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = 0f;
        }

        if (matchValue != 0)
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = matchValue;
        }
    }

    public float matchValue = 0f;
}
