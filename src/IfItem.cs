/*
 * Condition block whose choice is made in a shared BtnSelect popup and shown as the icon
 * IconArr[item.parameters]. Start wires the block button and the show button, and toolbox copies
 * hide both selection buttons. Drag copies come from the toolbox or code panel pool at 0.9 scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class IfItem : ToolboxItem
{
    public BtnSelect btnSelect;
    public Button btnSelectBtn;
    public BtnSelect btnSelectPrefab;
    public Image BtnSelectImage;
    public Button ShowButton;
    public Sprite[] IconArr;
    void Start()
    {   
        Init();
        blockButton.onClick.AddListener(HandleClick);
        ShowButton.onClick.AddListener(showBtnSelect);
        if (btnSelect != null)
        {
            // Applies the stored condition to a popup that already exists, for this block.
            btnSelect.parentBlock = this;
            btnSelect.selectionClick(item.parameters);
        }
        // 工具栏展示的积木块，隐藏选择按钮
        if (toolboxPanel)
        {
            btnSelectBtn.gameObject.SetActive(false);
            ShowButton.gameObject.SetActive(false);
        }
        
        updateBtnSelectImage();
    }

    private void updateBtnSelectImage()
    {
        BtnSelectImage.sprite = IconArr[item.parameters];
    }

    public void EditDropdown(int value)
    {
        if (item.blockName.StartsWith("if"))
        {
            // Dropdown options count from zero and are stored one higher, so option 0 gives
            // parameters 1.
            item.parameters = value + 1;
        }
    }

    public void dropdownInit()
    {
        Dropdown dropdown = transform.Find("Dropdown").GetComponent<Dropdown>();
        dropdown.ClearOptions();
        List<string> list = IfConfig.blockCheck.ToList();
        dropdown.AddOptions(list);
        // Selecting the first option sets parameters to 1.
        EditDropdown(0);
    }

    public void showBtnSelect()
    {
        // Reuses the field first, then any BtnSelect already in the scene, and creates one from
        // the prefab under the Blockly root canvas only when neither exists.
        btnSelect = btnSelect ?? FindObjectOfType<BtnSelect>();
        if (!btnSelect)
        {
            btnSelect = Instantiate(btnSelectPrefab);
            btnSelect.transform.SetParent(WorkspaceManager.Instance.BlocklyRootCanvasTrans, false);
        }
        // The popup is shared, so it is pointed at this block every time it opens.
        btnSelect.parentBlock = this;

        btnSelect.showSelection(this);
    }
    public void hideBtnSelect()
    {
        Debug.Log("hideScrollSelect");
    }
    public override GameObject CreateDragEnterObj()
    {
        GameObject obj = toolboxPanel.blockObjectPool.GetIfObject(String.Empty);
        obj.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        return obj;
    }

    public override GameObject CreateDragExitObj()
    {
        GameObject obj = codePanel.blockObjectPool.GetIfObject(String.Empty);
        obj.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        return obj;
    }
}
