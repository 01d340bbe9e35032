/*
 * Shows this button only for skin status 4 and passes presses to the base class SetHandler.
 */
using UnityEngine;

public class BtnPurchased : BtnBase
{
    public void Init(int state)
    {
        if (state != 4)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
    }

    public void ButtonHandler()
    {
        SetHandler();
    }
}
