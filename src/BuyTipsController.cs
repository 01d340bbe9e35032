/*
 * Buys item 101 for the current level. Start reads its price from the item table and displays it.
 * A purchase request is sent only when the player has enough coins. Success deducts coins locally,
 * sets the tips flag and shows tips. Failure or too few coins shows a toast, and every path closes
 * the alert.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
public class BuyTipsController : MonoBehaviour
{
    public Text Count;
    private int m_price;

    public AlertView m_alertView;
    
    void Start()
    {
        // m_price stays 0 until Start runs, so OnBuyClick relies on Start having run first.
        m_price = ItemManager.Instance.itemsDict[101].priceValue;
        Count.text = m_price.ToString();
        
    }
    public void OnBuyClick()
    {
        if (CoinManager.Instance.CoinValue >= m_price)
        {
            //网络请求
            JsonData jsonData = new JsonData();
            jsonData["quantity"] = 1;
            jsonData["levelId"] = GameConfig.currentLevel;
            HttpRequest.Instance.POST("/api/teltenia/purchase/101",
                jsonData,
                true,
                (text) => {
                    //更新玩家资产
                    CoinManager.Instance.PayCoin(m_price);
                    WorkspaceManager.Instance.GameController.config.TipsFlag = true;
                    WorkspaceManager.Instance.GameController.ShowTips();
                    m_alertView.close();
                },
                (error,message) =>
                {
                    Debug.Log(error);
                    AlertViewManager.ShowToast(message, "Canvas")?.SetCanvas("BlocklyRootCanvas");
                    m_alertView.close();
                });
        }
        else
        {
            AlertViewManager.ShowToast("金币不足，无法购买", "Canvas").SetCanvas("BlocklyRootCanvas");
            m_alertView.close();
        }
        
        
    }
}
