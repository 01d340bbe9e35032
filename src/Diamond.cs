/*
 * Mirrors the CoinManager diamond balance in a label, refreshed on Awake and by UpdateDiamond, and
 * opens the pay scene in gem mode when pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Diamond : MonoBehaviour
{
    public Text value;

    private void Awake()
    {
        Init();
    }

    public void Init()
    {
        value.text = CoinManager.Instance.DiamondValue.ToString();
    }

    public void UpdateDiamond()
    {
        value.text = CoinManager.Instance.DiamondValue.ToString();
    }

    public void ButtonOnClick()
    {
        telteNia.GameSceneManager.LoadScene("pay" ,new PayRequireModel(PayRequireModel.PayMode.Gem));
    }

}
