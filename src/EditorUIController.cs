/*
 * Fills the editor's four palette panels (blocks, stuff, skyboxes, events) once
 * BuilderResourceManager has loaded each list. Each panel gets headings and grids of EditorUIItem
 * toggles. An item's name is the panel prefix plus the resource filename, which is the string
 * EditorController.OnToggleClick parses to choose the mode and build target. Starting counts come
 * from an inline JSON table matched by resource id, and UpdateTransferItem later relabels the
 * single portal entry.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using telteNia;
//编辑器UI控制
public class EditorUIController : MonoBehaviour
{
    public Transform blockPanelView;
    public Transform stufffPanelView;
    public Transform eventPanelView;
    public Transform skyboxPanelView;

    public GameObject editorUIPrefab;
    public GameObject editorUILinePrefab;
    public GameObject editorUIGridPrefab;

    EditorController editorController;
    LevelResourceManager levelResourceManager;
    void Awake()
    {
        // EditorController must share this GameObject, and its builderController must carry a
        // LevelResourceManager; both are read before any panel is built.
        editorController = this.gameObject.GetComponent<EditorController>();
        levelResourceManager = editorController.builderController.GetComponent<LevelResourceManager>();

        // Item ids mapped to their starting counts; InitBlock matches each resource's id against
        // this table.
        string itemCountString = @"[{'item':'1010101','amount': 40},{'item':'1010102','amount': 10},{'item':'1010201','amount': 120},{'item':'1010202','amount': 99},{'item':'1010203','amount': 40},{'item':'1020101','amount': 40}]";
        tempData = JsonMapper.ToObject(itemCountString);
        BuilderResourceManager.Instance.LoadBlocks(() =>
        {
            InitBlock(blockPanelView, "Block_", levelResourceManager.blockPNGDictionary, BuilderResourceManager.Instance.blocks);
        });
        BuilderResourceManager.Instance.LoadStuff(() =>
        {
            InitBlock(stufffPanelView, "Block_Stuff_", levelResourceManager.stuffPNGDictionary, BuilderResourceManager.Instance.stuffs);
        });

        BuilderResourceManager.Instance.LoadSkybox(() =>
        {
            InitBlock(skyboxPanelView, "Skybox_", levelResourceManager.skyboxDictionary, BuilderResourceManager.Instance.skyboxs);
        });
        BuilderResourceManager.Instance.LoadEvent(() =>
        {
            InitBlock(eventPanelView, string.Empty, levelResourceManager.eventPNGDictionary, BuilderResourceManager.Instance.events);
        });


    }

    /// <summary>
    /// 初始化 UI
    /// </summary>
    /// <param name="panelView"></param>
    /// <param name="prefixName"></param>
    /// <param name="pngDict"></param>
    /// <param name="lists"></param>
    void InitBlock(Transform panelView, string prefixName, Dictionary<string, Sprite> pngDict, BuilderModel[] lists)
    {
        // Walks the resource list in order, and an entry with an empty filename becomes a heading
        // line. Other entries go into the last grid. A new grid starts when the panel is empty or
        // its last child is a heading ("Line..."), so every heading opens a fresh grid.
        foreach (var stuff in lists)
        {
            if (stuff.filename.Length == 0)
            {
                var go = Helper.CreateGameObject(panelView.gameObject, editorUILinePrefab);
                go.GetComponent<Text>().text = stuff.nameCH;
                go.transform.localPosition = Vector3.zero;
            }
            else
            {
                GameObject grid = null;
                if (panelView.childCount == 0 || panelView.GetChild(panelView.childCount - 1).name.StartsWith("Line"))
                {
                    grid = Helper.CreateGameObject(panelView.gameObject, editorUIGridPrefab);
                    grid.transform.localPosition = Vector3.zero;
                }
                else
                {
                    grid = panelView.GetChild(panelView.childCount - 1).gameObject;
                }
                // Only one portal entry is shown per grid; a portal following another portal is
                // skipped.
                if (stuff.filename.StartsWith("Event_Transfer_") && grid.transform.childCount > 0 && grid.transform.GetChild(grid.transform.childCount - 1).name.StartsWith("Event_Transfer_"))
                {
                    continue;
                }
                var templateItem = Instantiate(editorUIPrefab);
                var item = templateItem.GetComponent<EditorUIItem>();
                // This name is what OnToggleClick splits on underscores. The events panel has no
                // prefix, so event filenames are used as they are.
                item.name = prefixName + stuff.filename;
                item.titleLabel.text = LanguageManager.SetLocalizationString(stuff.nameCH, stuff.nameEN);
                item.toggle.group = panelView.GetComponent<ToggleGroup>();
                item.toggle.onValueChanged.AddListener((bool value) =>
                 {
                     editorController.OnToggleClick(item.toggle, item);
                 });
                item.transform.SetParent(grid.transform);
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = Vector3.zero;
                // Every filename must be a key in the sprite dictionary, or the indexer throws.
                item.iconImage.sprite = pngDict[stuff.filename];
                if (item.iconImage.sprite != null)
                {
                    item.iconImage.color = Color.white;
                }
                if (stuff.filename.StartsWith("Event_Transfer_"))
                {
                    // The last portal entry built is kept for UpdateTransferItem.
                    transferItem = item.gameObject;
                }

                // Entries whose id is missing from the table keep the default count.
                for (int i = 0; i < tempData.Count; i++)
                {
                    if (stuff.id == long.Parse(tempData[i]["item"].ToString()))
                    {
                        item.Count = int.Parse(tempData[i]["amount"].ToString());
                    }
                }

            }

        }
    }


    public GameObject transferItem;

    const float margin = 20f;
    JsonData tempData;

    public void UpdateTransferItem(string name)
    {
        // Portal slots share palette looks in pairs: slot n shows the entry for ceil(n/2), so
        // "Event_Transfer_3" becomes "Event_Transfer_2". A matching event must exist; its label
        // and icon are copied onto the kept portal entry.
        var index = int.Parse(name.Split(new char[] { '_' })[2]);
        name = name.Replace(index.ToString(), Mathf.CeilToInt(index / 2f).ToString());
        var go = transferItem;
        BuilderModel builderModel = null;
        foreach (var item in BuilderResourceManager.Instance.events)
        {
            if (item.filename == name)
            {
                builderModel = item;
                break;
            }
        }
        go.transform.GetComponentInChildren<Text>().text = builderModel.nameCH;
        var image = go.transform.Find("Image").GetComponent<Image>();
        image.sprite = levelResourceManager.eventPNGDictionary[builderModel.filename];
    }
}
