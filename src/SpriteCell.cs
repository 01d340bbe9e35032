/*
 * Drives one character tile: Init builds a skin-head lookup, and a Selected character is then
 * handled at once. Handling a tile resets sibling tiles, reports the tile to the scene, clears the
 * shared skin grid and chooses the current skin. It then fills the grid with one SkinCell per
 * skin, cloned from a template, and resizes the grid to fit three per row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpriteCell : MonoBehaviour {

    private nShopScene ShopScene;
    public SpriteModel data = new SpriteModel();
    public Button button;
    public GameObject spriteMod;
    public List<GameObject> messages = new List<GameObject>();
    GameObject parentView;
    public GameObject item;
    //Sprite
    public Image bgImage;
    public Sprite highLightBGImage;
    public Sprite NormalBGImage;
    public Dictionary<string,Sprite> skinHead;
    public SkinHead[] skinHeadList;

    private int itemCount;
    private Vector3 itemLocalPos;
    private Vector2 contentSize;
    private float itemHeight;

    public enum SpriteState{
        Locked = 1,
        UnLocked = 2,
        Selected = 3,
    }

    [System.Serializable]
    public struct SkinHead{
        public string skin_id;
        public Sprite skin_head;
    }

    private void InitLocalData(){
        parentView = ShopSceneManager.Instance.skinContent;
        if (nShopScene.is_debug == false)
        {
            skinHead = new Dictionary<string, Sprite>();
            for (int i = 0; i < skinHeadList.Length; i++)
            {
                // Add throws on a duplicate skin_id, so each id may appear only once in
                // skinHeadList.
                skinHead.Add(skinHeadList[i].skin_id,skinHeadList[i].skin_head);
            }
        }
    }

    public void HandlerButton()
    {
        ShopSceneManager.Instance.spriteContentManager.ResetChilds();

        ShopSceneManager.Instance.shopScene.HandlerCurrentSprite(this);

        int cc = parentView.transform.childCount;//获取子节点数量
        if(cc > 0){
            messages.Clear();
            for (int i = 0; i < cc; i++)
            {
                // Destroy is deferred to the end of the frame, so the old tiles still exist while
                // the new ones are added.
                Object.Destroy(parentView.transform.GetChild(i).gameObject);
            }
        }
        
        contentSize = parentView.GetComponent<RectTransform>().sizeDelta;
        itemHeight = item.GetComponent<RectTransform>().rect.height;
        itemLocalPos = item.transform.localPosition;

        nShopScene.CurrentSkinModel = null;
        // If several skins are Selected, the last one in the list wins. With none, the first skin
        // is used, and an empty skins list throws at the indexer.
        foreach (SkinModel model in data.skins)
        {
            if (model.status == (int)SkinCell.SkinState.Selected)
            {
                nShopScene.CurrentSkinModel = model;
            }
        }
        if (nShopScene.CurrentSkinModel == null)
        {
            nShopScene.CurrentSkinModel = data.skins[0];
        }

        foreach (SkinModel model in data.skins)
        {
            AddItem(model);
        }

        //count line x * (hh + space) + space
        float scaleFactor = Mathf.Ceil(messages.Count/3f);
        // Rows are ceil(count / 3), and each row takes the item height plus 30 spacing, with 30
        // added once: 7 skins of height 200 give 3 * 230 + 30 = 720.
        parentView.GetComponent<RectTransform>().sizeDelta = new Vector2(contentSize.x,(scaleFactor) * (itemHeight+30)+30);
        button.interactable = false;
    }

    public void AddItem(SkinModel mod){
        GameObject item_copy = Instantiate(item);
        SkinCell sCell = item_copy.GetComponent<SkinCell>();
        if (nShopScene.is_debug == false)
        {
            sCell.Init(mod);
            Sprite head;
            // A missing id or a null sprite leaves the template's head image in place.
            if (skinHead.TryGetValue(mod.id.ToString(), out head) && head != null)
            {
                sCell.InitSkinHead(head);
            }
        }
        
        // Passing false keeps the clone's local position, rotation and scale instead of preserving
        // its world transform.
        item_copy.GetComponent<Transform>().SetParent(parentView.GetComponent<Transform>(), false);

        messages.Add(item_copy);

        // Each added skin repaints this tile and records it as PreSpriteCell when it is Selected.
        UpdataUI();
    }

    public void Init(SpriteModel d){
        data = d;
        InitLocalData();
        InitUI();
    }

    public void UpdataUI(){
        if (data.state == (int)SpriteState.Selected)
        {
            nShopScene.PreSpriteCell = this;
            HighLightBGImage();
        }else{
            ResetUI();
        }
    }

    public void InitUI(){
        ResetUI();
        if (data.state == (int)SpriteState.Selected)
        {
            HandlerButton();
        }
    }

    public void ResetUI(){
        button.interactable = true;
        // The Selected character keeps its highlighted background while other tiles are reset.
        if (data.state != (int)SpriteState.Selected)
        {
            bgImage.sprite = NormalBGImage;
        }
    }

    public void HighLightBGImage(){
        bgImage.sprite = highLightBGImage;
    }
}
