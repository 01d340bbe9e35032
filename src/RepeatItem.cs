/*
 * Drives a repeat block's count. The count is stored in item.parameters and shown on
 * repeatTimeBtn. Pressing ShowButton opens a shared ScrollSelect, which writes the chosen count
 * back through updateRepeatTime. Drag copies come from the toolbox or code panel pools, scaled to
 * 0.9.
 */
using UnityEngine;
using UnityEngine.UI;

public class RepeatItem : ToolboxItem {

    public ScrollSelect scrollSelect;
    public Button repeatTimeBtn;
    public GameObject scrollSelectPrefab;
    private GameObject m_scrollSelectObj;
    public Button ShowButton;

    // Use this for initialization
    void Start() {
        Init();
        blockButton.onClick.AddListener(HandleClick);
        ShowButton.onClick.AddListener(showScrollSelect);
        // A stored count of 0 counts as unset and is shown as 2, the lowest option the selector
        // offers.
        updateRepeatTime(item.parameters == 0 ? 2 : item.parameters);
        // Copies in the toolbox panel hide both count controls.
        if (toolboxPanel) {
            repeatTimeBtn.gameObject.SetActive(false);
            ShowButton.gameObject.SetActive(false);
        }
    }

    public void EditRepeatTimes(string value) {
        // int.Parse throws on text that is not a whole number, and the count stays unchanged.
        item.parameters = int.Parse(value);
    }

    public void showScrollSelect() {
        // Uses the assigned selector first, then one found in the scene, and otherwise builds one
        // from the prefab under the root canvas while keeping its local layout.
        scrollSelect = scrollSelect ?? FindObjectOfType<ScrollSelect>();
        if (!scrollSelect) {
            scrollSelect = Instantiate(scrollSelectPrefab).GetComponent<ScrollSelect>();
            scrollSelect.transform.SetParent(WorkspaceManager.Instance.BlocklyRootCanvasTrans,false);
        }
        scrollSelect.parentItem = this;
        scrollSelect.showOptions(this);
    }

    public void updateRepeatTime(int times) {
        item.parameters = times;
        repeatTimeBtn.GetComponentInChildren<Text>().text = times.ToString();
    }

    public override GameObject CreateDragEnterObj() {
        GameObject dragMock = toolboxPanel.blockObjectPool.GetRepeatObject();
        dragMock.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        return dragMock;
    }
    public override GameObject CreateDragExitObj() {
        GameObject dragMock = codePanel.blockObjectPool.GetRepeatObject();
        dragMock.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        return dragMock;
    }
}
