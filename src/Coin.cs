/*
 * Mirrors the CoinManager coin balance in a label, refreshed on Awake and by UpdateCoin. BuySkin
 * shows the balance that PayCoin returns, and a press opens the pay scene in coin mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class Coin : MonoBehaviour
{
    public Text value;

    private void Awake()
    {
         Init();
    }

    public void Init()
    {
        value.text = CoinManager.Instance.CoinValue.ToString();
    }

    public void UpdateCoin()
    {
        value.text = CoinManager.Instance.CoinValue.ToString();
    }

    public void BuySkin(int price)
    {
        value.text = CoinManager.Instance.PayCoin(price).ToString();
    }

    public void ButtonOnClick()
    {
        telteNia.GameSceneManager.LoadScene("pay" ,new PayRequireModel(PayRequireModel.PayMode.Coin));
    }

}
