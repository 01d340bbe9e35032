/*
 * Shows a scrollable picker of repeat counts beside a RepeatItem and writes the picked count back
 * to it. showOptions points the picker at the item, scrolls the ScrollDragHandler to the current
 * count, opens the list and a backdrop, and moves the picker onto the item's count button.
 * hideOptions puts the picker back and closes both. The drag handler calls setOption, which turns
 * the option text into a number for updateRepeatTime.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class ScrollSelectOptions{
    public List<String> optionsList;
    public ScrollSelectOptions(List<String> options) {
        this.optionsList = options;
    }
}
public class ScrollSelect : MonoBehaviour {

    public Transform scrollContainer;
    public ScrollSelectOptions selection;
    public ScrollSelectOption optionPrefab;
    public Transform optionsContaienr;
    public string currentSelection;
    public RepeatItem parentItem;
    public RectTransform closePanel;

    private bool isShowing;
    private ScrollDragHandler dragHandler;
    private Vector2 originalPos;

    public ScrollSelect(List<String> options) {
        selection = new ScrollSelectOptions(options);
    }
    // Use this for initialization
    void Start() {

        // An empty list selects the default options 2 through 12. Existing option children are
        // then replaced with one instance per entry, each indexed by its position.
        setOptions(new List<String>());
        foreach (Transform child in optionsContaienr) {
            Destroy(child.gameObject);
        }
        for (int i = 0; i < selection.optionsList.Count; i++) {
            ScrollSelectOption option = Instantiate<ScrollSelectOption>(optionPrefab);
            option.Index = i;
            option.Text.text = selection.optionsList[i];
            option.transform.SetParent(optionsContaienr, false);
        }
    }

    private void Update2() {
        if (isShowing) {
            // Remembers where the picker sat before moving it, and hideOptions uses that spot to
            // restore it, so hiding depends on this having run during showOptions.
            originalPos = this.transform.position;
            this.transform.position = parentItem.repeatTimeBtn.transform.position;
        }
    }

    public void setOptions(List<String> optionsList) {
        if (optionsList.Count == 0) {
            List<string> scollOptions = new List<string>();
            scollOptions.Add("2");
            scollOptions.Add("3");
            scollOptions.Add("4");
            scollOptions.Add("5");
            scollOptions.Add("6");
            scollOptions.Add("7");
            scollOptions.Add("8");
            scollOptions.Add("9");
            scollOptions.Add("10");
            scollOptions.Add("11");
            scollOptions.Add("12");
            optionsList = scollOptions;
        }
        selection.optionsList = optionsList;
    }
    public void updateListContent() {
        if (!dragHandler) {
            dragHandler = transform.GetComponentInChildren<ScrollDragHandler>();
        }
        int targetNum = parentItem.item.parameters;
        dragHandler.updateContent(targetNum);
    }

    void optionBtnClick(Button btn) {
        hideOptions();
    }

    public void setOption(string option) {
        currentSelection = option;
        // Enum.Parse accepts a numeric string, so an option such as "5" yields 5 even without a
        // named member of that value.
        int times = (int)Enum.Parse(typeof(MapModel.Type), option);
        parentItem.updateRepeatTime(times);
    }

    public void showOptions(RepeatItem parent) {
        parentItem = parent;
        updateListContent();
        scrollContainer.gameObject.SetActive(true);
        closePanel.gameObject.SetActive(true);
        // Sizes the backdrop to twice the root canvas in each dimension.
        closePanel.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(WorkspaceManager.Instance.BlocklyRootCanvasRect.sizeDelta[0] * 2f, WorkspaceManager.Instance.BlocklyRootCanvasRect.sizeDelta[1] * 2f);
        isShowing = true;
        Update2();
    }
    public void hideOptions() {
        this.transform.position = originalPos;
        scrollContainer.gameObject.SetActive(false);
        closePanel.gameObject.SetActive(false);
        isShowing = false;
    }

}
