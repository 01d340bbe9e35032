/*
 * Drives one skin tile in the shop's skin grid: Init stores the model, derives its display status,
 * and then either selects the tile or just paints it. Selecting, by click or because the model
 * matches nShopScene.CurrentSkinModel, resets every sibling tile through SkinHeadContent. It then
 * hands the model to the scene, writes the name, intro and unlock text into the shared labels, and
 * updates the previewed sprite. The status stored on the SkinModel decides the tile's icons and
 * tint and the preview's mask. The selected tile keeps its button disabled until a sibling's
 * ResetUI re-enables it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinCell : MonoBehaviour {

    public SkinModel data = new SkinModel();
    public Button button;

    public GameObject selet_icon;
    public GameObject lock_icon;
    public Image skinHeadImage;
    public Image skinHeadBackGroundImage;
    //Sprite
    public Sprite HighLightBGImage;
    public Sprite NormalBGImage;

    public enum SkinQuality{
        Normal = 1,
    }

    public enum SkinState{
        Locked = 1,
        Purchased = 4,
        Selected = 5,
        UnLocked = 6,
        UnKnown = 7,
        Section = 8,
        Pay = 9,
        Chips = 10
    }

    public enum SkinUnlockType{
        section = 1,
        pay = 2,
        chips = 3
    }

    private Text skinNameContent;
    private Text skinIntroduceContent;
    private Text skinGetWayContent;

	public void HandlerButton()
	{
        ShopSceneManager.Instance.skinContentManager.ResetChilds();
        ShopSceneManager.Instance.shopScene.HandlerCurrentSkin(data);

        skinNameContent = ShopSceneManager.Instance.skinName;
        skinIntroduceContent = ShopSceneManager.Instance.skinIntroduceContent;
        skinGetWayContent = ShopSceneManager.Instance.skinGetWayContent;

        skinNameContent.text = data.name;
        skinIntroduceContent.text = data.intro;
        skinGetWayContent.text = data.getWay;

        UpdateUI();
        UpdateSkin();

        HighLightHead();

        // Disabling the button stops the already selected tile from being handled again; ResetUI
        // turns it back on when another tile is chosen.
        button.interactable = false;

	}

    public void Init(SkinModel d){
        data = d;
        InitState();
        InitUI();
    }

    /// <summary>
    /// Status is written onto the SkinModel object passed to Init, so every holder of that object
    /// sees the change. Later checks override earlier ones: unlockType 2 with is_useable 0 ends as
    /// status 7 (UnKnown), not 9 (Pay).
    /// </summary>
    public void InitState(){
        if (data.status == (int)SkinState.Purchased || data.status == (int)SkinState.Selected)
        {
            return;
        }
        if (data.unlockType == (int)SkinUnlockType.section)
        {
            data.status = (int)SkinState.Section;
        }

        if (data.unlockType == (int)SkinUnlockType.pay)
        {
            data.status = (int)SkinState.Pay;
        }

        if (data.unlockType == (int)SkinUnlockType.chips)
        {
            data.status = (int)SkinState.Chips;
        }

        if (data.is_useable == 0)
        {
            data.status = (int)SkinState.UnKnown;
        }
    }

    public void InitUI(){
        // CurrentSkinModel must be set before Init runs, as SpriteCell.HandlerButton does before
        // adding cells.
        if (nShopScene.CurrentSkinModel.id == data.id)
        {
            HandlerButton();
        }else{
            UpdateUI();
        }
    }

    public void UpdateUI(){
        selet_icon.SetActive(false);
        lock_icon.SetActive(false);
        skinHeadImage.color = Color.white;
        switch (data.status)
        {
            case (int)SkinState.Selected:
                // A Selected skin also becomes the scene's current and previous skin while the
                // tile is painted.
                nShopScene.CurrentSkinModel = data;
                nShopScene.PreSkinModel = data;
                selet_icon.SetActive(true);
                break;
            case (int)SkinState.Purchased:

                break;
            case (int)SkinState.Pay:
                //head
                lock_icon.SetActive(true);
                // Locked states show the lock icon and draw the head at half alpha.
                skinHeadImage.color = new Color(1f,1f,1f,0.5f);
                break;
            case (int)SkinState.Section:
                //head
                lock_icon.SetActive(true);
                skinHeadImage.color = new Color(1f,1f,1f,0.5f);
                break;
            case (int)SkinState.Chips:
                lock_icon.SetActive(true);
                skinHeadImage.color = new Color(1f,1f,1f,0.5f);
                break;
            case (int)SkinState.UnKnown:
                //head
                lock_icon.SetActive(true);
                skinHeadImage.color = new Color(1f,1f,1f,0.5f);
                break;
        }
    }

    public void UpdateSkin(){
        if (data.is_useable == 0)
        {
            nShopScene.CurrentSpriteController.SetUnknownMask();
        }else{
            nShopScene.CurrentSpriteController.SetTexture(data.id.ToString());
            nShopScene.CurrentSpriteController.SetMask(true);
        }

        // This runs after SetMask(true), so owned skins end up unmasked; the check must stay last.
        if (data.status == (int)SkinState.Purchased || data.status == (int)SkinState.Selected)
        {
            nShopScene.CurrentSpriteController.SetMask(false);
        }

    }

    //Reset When HandlerAnother Button
    public void ResetUI(){
        // The equipped skin keeps its tick even while another tile is being viewed.
        if (data.status != (int)SkinState.Selected)
        {
            selet_icon.SetActive(false);
        }
        skinHeadBackGroundImage.sprite = NormalBGImage;
        button.interactable = true;

    }

    public void InitSkinHead(Sprite head){
        skinHeadImage.sprite = head;
    }

    public void HighLightHead(){
        skinHeadBackGroundImage.sprite = HighLightBGImage;
    }

    public void IsSkinSeleted(bool isSeleted){
        selet_icon.SetActive(isSeleted);
    }
}
