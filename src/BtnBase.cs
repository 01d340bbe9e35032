/*
 * Shared button behaviour for a skin shop: a purchase posts to the shop manager for the current
 * skin model, and only its success callback marks the skin bought, deducts the price, optionally
 * equips it, closes the alert view and runs the caller's callback. Equipping posts the selected
 * cell and skin, then records the previous and current selections as set and rebuilds the shop
 * scene from the manager's data. Every step reads the selection held statically on nShopScene, so
 * that selection must be in place before any call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class BtnBase : MonoBehaviour
{
    /// <summary>
    /// Numbering starts at 1, so coin is 2, diamond 3 and chips 4.
    /// </summary>
    public enum Currency
    {
        none = 1,
        coin,
        diamond,
        chips
    }
    
    /// <summary>
    /// Nothing is paid or updated unless the post succeeds, because the failure callback does
    /// nothing.
    /// </summary>
    public void BuyHandller(PaySkinSetting pay, bool needSelet, GameObject view = null, System.Action bought = null)
    {
        SingletonTemplate<ShopManager>.Instance.PostBuySkin(nShopScene.CurrentSkinModel.id, () =>
        {
            //指定皮肤状态更新为购买
            SingletonTemplate<ShopManager>.Instance.UpdateSkinStateForBuy(nShopScene.CurrentSkinModel.id);
            PayHandler(pay);

            if (needSelet)
            {
                SetHandler();
            }

            if (view != null)
            {
                view.GetComponent<AlertView>().close();
            }

            if (bought != null)
            {
                bought();
            }
        }, () =>
        {
        });
    }

    //支付
    public void PayHandler(PaySkinSetting pay)
    {
        switch (pay.currency)
        {
            case Currency.none:
                break;
            case Currency.coin:
                SingletonTemplate<CoinManager>.Instance.PayCoin(pay.Value);
                break;
            case Currency.diamond:
                SingletonTemplate<CoinManager>.Instance.PayDiamond(pay.Value);
                break;
            case Currency.chips:
                // Chips come out of the item entry keyed by chipsId, so that key must exist in
                // itemsDict.
                SingletonTemplate<ItemManager>.Instance.itemsDict[pay.chipsId].quantity -= pay.Value;
                break;
            default:
                break;
        }
    }

    //设置
    public void SetHandler()
    {
        SingletonTemplate<ShopManager>.Instance.PostSetSkin(nShopScene.CurrentSpriteCell.data.id, nShopScene.CurrentSkinModel.id, () =>
        {
            HandlerSetSkin();
            ShopSceneManager.Instance.shopScene.Init(SingletonTemplate<ShopManager>.Instance.nShopData);
        }, () =>
        {
        });
    }

    //更新设置皮肤的状态
    public void HandlerSetSkin()
    {
        // The previous cell and skin ids are passed before the current ones.
        SingletonTemplate<ShopManager>.Instance.UpdateSkinStateForSet(
            nShopScene.PreSpriteCell.data.id, nShopScene.PreSkinModel.id,
            nShopScene.CurrentSpriteCell.data.id, nShopScene.CurrentSkinModel.id
        );
    }
}
