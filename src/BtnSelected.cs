/*
 * Shows this button only when the skin status is 5, and hides it otherwise.
 */
using UnityEngine;

public class BtnSelected : BtnBase
{
    public void Init(int state)
    {
        if (state != 5)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
    }
}
