/*
 * Builds the block-editing area at Start: one object pool instance shared by every panel, plus a
 * toolbox panel and a top-level code panel wired to each other. Nested code panels for if and
 * repeat blocks are created on demand. Each new code panel becomes the toolbox's target and is
 * registered with the start button so it can be run, or removed later.
 */
using UnityEngine;

/// <summary>
/// add panel to workspace
/// </summary>
public class Workspace : MonoBehaviour
{
    /// <summary>
    /// object pool prefab
    /// </summary>
    public SimpleObjectPool ButtonObjPoolPrefab;
    /// <summary>
    /// toolbox prefab
    /// </summary>
    public RectTransform toolboxPanelPrefab;
    /// <summary>
    /// code panel contain if and repeat func prefab
    /// </summary>
    public RectTransform codePanelPrefab2;
    /// <summary>
    /// code panel contain action prefab
    /// </summary>
    public RectTransform codePanelPrefab1;

    /// <summary>
    /// add code panel target transform
    /// </summary>
    public Transform CodePanelTarget;
    /// <summary>
    /// add toolbox target transform
    /// </summary>
    public Transform ToolboxPanelTarget;

    public int repeatFuncCount = 0;

    private SimpleObjectPool ButtonObjPoolInstance;
    private ToolboxPanel toolboxPanel;

    private int index = 0;
    void Start()
    {
        // The pool must exist before AddToolbox and AddCodePanel, which hand it to their panels.
        // The toolbox must also exist before AddCodePanel links to it.
        ButtonObjPoolInstance = Instantiate(ButtonObjPoolPrefab);
        AddToolbox();
        AddCodePanel();
    }

    void AddToolbox()
    {
        RectTransform tempToolboxPanel = Instantiate(toolboxPanelPrefab);
        tempToolboxPanel.transform.SetParent(ToolboxPanelTarget,false);
        toolboxPanel = tempToolboxPanel.GetComponentInChildren<ToolboxPanel>();
        toolboxPanel.blockObjectPool = ButtonObjPoolInstance;
    }

    void AddCodePanel()
    {
        RectTransform tempCodePanel = Instantiate(codePanelPrefab2);
        tempCodePanel.transform.SetParent(CodePanelTarget,false);
        CodePanel codePanel = tempCodePanel.GetComponentInChildren<CodePanel>();
        codePanel.blockObjectPool = ButtonObjPoolInstance;
        toolboxPanel.targetPanel = codePanel;
        codePanel.targetPanel = toolboxPanel;

        AddPanelToStartBtn(codePanel);
    }

    public string AddCodePanelToBlock(Transform panel,bool isIf,string _name = "")
    {
        RectTransform tempCodePanel = Instantiate(codePanelPrefab1);
        tempCodePanel.transform.SetParent(panel,false);
        CodePanel codePanel =  tempCodePanel.GetComponentInChildren<CodePanel>();
        // Instantiate appends "(Clone)" to the name, and that suffix is replaced by the running
        // index; e.g. with index 3, "Panel(Clone)" becomes "Panel3".
        tempCodePanel.name = tempCodePanel.name.Substring(0, tempCodePanel.name.IndexOf("(Clone)")) + index;
        index ++;
        CodePanel parentCodePanel = panel.gameObject.GetComponentInParent(typeof(CodePanel)) as CodePanel;
        codePanel.parentCodePanel = parentCodePanel;
        codePanel.blockObjectPool = ButtonObjPoolInstance;
        // panel must lie under an existing CodePanel. The new panel's panelIndex is one deeper
        // than that parent's.
        codePanel.panelIndex = parentCodePanel.panelIndex + 1;
        toolboxPanel.targetPanel = codePanel;
        codePanel.targetPanel = toolboxPanel;
        codePanel.name = "code " + index;
        string _tempname = string.Empty;
        if (isIf)
        {
            _tempname = "ifFunc";
        }
        else
        {
            _tempname = "repeatFunc";
        }
        // A supplied name is kept as is. Otherwise the name is ifFunc or repeatFunc followed by a
        // fresh BlockID, and reading BlockID advances the counter.
        if (_name == string.Empty)
        {
            _tempname = _tempname + WorkspaceManager.Instance.BlockID;
        }
        else
        {
            _tempname = _name;
        }
        codePanel.panelName = _tempname;

        AddPanelToStartBtn(codePanel);
        return codePanel.panelName;
    }

    /// <summary>
    /// Only unregisters the panel from the start button; the panel object itself is left in place.
    /// </summary>
    public void RemovePanelInBlock(CodePanel panel)
    {
        RemoveFromStartBtn(panel);
    }
    private void AddPanelToStartBtn(CodePanel panel)
    {
        WorkspaceManager.Instance.start_btn.AddTargetPanel(panel);
    }
    private void RemoveFromStartBtn(CodePanel panel)
    {
        WorkspaceManager.Instance.start_btn.RemoveTargetPanel(panel);
    }
}
