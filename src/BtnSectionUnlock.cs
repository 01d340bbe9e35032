using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Skin unlocked by collected stars; only used while status is 8.
/// </summary>
public class BtnSectionUnlock : BtnBase
{
    public GameObject unLockViewPrefab;
    public GameObject unLockView;
    public Text unlockText;

    public void Init(SkinModel skin)
    {
        if (skin.status != 8)
        {
            gameObject.SetActive(false);
            return;
        }
        // Once the stars reach the pass count of section unlockParam, the skin unlocks right away
        // with no currency and no dialog. SectionIndex must contain that key.
        if (SingletonTemplate<SectionManager>.Instance.ownStars >= SingletonTemplate<SectionManager>.Instance.SectionIndex[skin.unlockParam].passStar)
        {
            PaySkinSetting ps = new PaySkinSetting(BtnBase.Currency.none, skin.price);
            // The buttons are refreshed once the server has unlocked it (status 4), not before, which
            // would call back here while the status is still 8.
            BuyHandller(ps, false, null, () => ShopSceneManager.Instance.shopScene.HandlerCurrentSkin(skin)); //解锁后实时刷新当前皮肤
        }
        else
        {
            unlockText.text = SingletonTemplate<LanguageManager>.Instance.Get(112);   //通过[9]关解锁
        }

        // Shown in both cases: while the unlock is sent, or with the hint text.
        gameObject.SetActive(true);
    }

    public void ButtonHandler()
    {
        // The dialog only sends the player to the home scene to earn more stars.
        unLockView = AlertViewManager.ShowAlertView().SetContentView(unLockViewPrefab, (obj) =>
          {
              //jump
              obj.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
              {
                  telteNia.GameSceneManager.LoadScene("home", null);
              });
          }).gameObject;
    }
}
