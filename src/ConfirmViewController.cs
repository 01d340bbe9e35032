using UnityEngine;
using UnityEngine.UI;

public class ConfirmViewController : MonoBehaviour
{
    public Text SkinValue;
    // Start is called before the first frame update
    void Start()
    {
        // The price is read once, so nShopScene.CurrentSkinModel must be set before this view
        // starts.
        SkinValue.text = nShopScene.CurrentSkinModel.price.ToString();
    }


}
