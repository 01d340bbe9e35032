/*
 * Loads the section menu: it localizes section names through the language manager, then reads the
 * section list from the section manager and builds the panel's cells from it. It also records
 * Section as the game's last scene.
 */
using System.Collections.Generic;
using UnityEngine;
using FancyScrollView;
using Debug = UnityEngine.Debug;

public class MenuController : MonoBehaviour
{
	[SerializeField]
	GameObject sectionPanel;

	public SectionScrollView sectionView;

	//最大関数数
	int maxSection = 3;
	//最大ステージ数
	int maxMap = 8;

	MenuData mData = new MenuData();

	List<SectionDataModel> sData = new List<SectionDataModel>();
	
	// Use this for initialization
	void Start ()
	{
		SingletonTemplate<ShopManager>.Instance.GoToSkinGuild();
        // Names are rewritten before Init reads the section data.
        this.SetSectionName();
		Init();
	}

	void GetData(){
        mData = SingletonTemplate<SectionManager>.Instance.SectionData;

		sData = mData.levelResult;
		// Tracks however many sections the manager holds, not a fixed limit.
		maxSection = sData.Count;
	}

    private void SetSectionName() {
        foreach (var item in SingletonTemplate<SectionManager>.Instance.SectionIndex)
        {
            // Each entry's display name is replaced by the localized text looked up by its nameId.
            item.Value.name = SingletonTemplate<LanguageManager>.Instance.Get(item.Value.nameId);
        }
    }

	void Init(){
		GetData();
		InitSectionPanel();
		SingletonTemplate<GameManager>.Instance.lastScene = GameManager.LastScene.Section;
	}

	public void InitSectionPanel(){
		sectionPanel.SetActive(true);
		sectionView.CreateCells(sData);
		SingletonTemplate<GameManager>.Instance.lastScene = GameManager.LastScene.Section;
	}

    public void HandleShopButton() {
        print("enter");
		telteNia.GameSceneManager.LoadScene("newShop", null);
    }

	public void HandleUpdateSectionIndex(int idx){
		// Forwards an index to the scroll view; no range check happens here.
		sectionView.SelectCell(idx);
	}
}
