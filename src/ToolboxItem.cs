/*
 * Runs one code block button in two roles, chosen by InteractiveType: 1 is a button in the toolbox
 * palette and 0 is a block placed in a code panel. Tapping a toolbox button adds a copy of its
 * item to the target code panel. Dragging creates a pooled temporary block that follows the first
 * touch, announces start, move and end through static events, and is destroyed on release. Drag
 * state lives in the static BlockDraggingData and StartDragObj, which all items share, and the
 * icon switches to its highlight sprite while the block's id matches Highlight.hightBlockID.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;
using System;
using System.Collections.Generic;

public static class BlockItemData
{
    public static int height = 75;
}

/// <summary>
/// Data for one block. BlockDataController saves lists of these as JSON through LitJson.
/// </summary>
[System.Serializable]
public class BlocklyItem 
{
    
    public string blockName;
    //runtime generate
    public int blockID;
    public int parameters;
    public string blockPoolID;

    public BlocklyItem() {}

    public BlocklyItem(string name, int id, string poolID = "default", int p = 0)
    {
        blockName = name;
        blockID = id;
        blockPoolID = poolID;
        parameters = p;
    }
    
}

public class BlockConfig
{
    public List<string> blocks;
    /// <summary>
    /// A config can nest further configs, so it can describe blocks inside blocks.
    /// </summary>
    public List<BlockConfig> blockContent;
}

public class ToolboxItem : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerExitHandler, IPointerDownHandler
{
    public delegate void DragEvent(ToolboxItem item);
    /// <summary>
    /// These static events are shared by all items, and ToolboxPanel subscribes to them while it is
    /// enabled.
    /// </summary>
    public static event DragEvent OnItemDragStartEvent;
    public static event DragEvent OnItemDraggingEvent;
    public static event DragEvent OnItemDragEndEvent;
    
    public Button blockButton;
    public Text nameText;
    public Image blockIcon;

    public BlocklyItem item;

    public ToolboxPanel toolboxPanel;
    public CodePanel codePanel;

    private int blockID;

    public Sprite moveBg;
    public Sprite moveIcon;
    public Sprite moveHl;
    public Sprite jumpBg;
    public Sprite jumpIcon;
    public Sprite jumpHl;
    public Sprite rotateLBg;
    public Sprite rotateLIcon;
    public Sprite rotateLHl;
    public Sprite rotateRBg;
    public Sprite rotateRIcon;
    public Sprite rotateRHl;

    /// <summary>
    /// Set while the highlight sprite is shown, so repeated highlight notices do not apply it
    /// again.
    /// </summary>
    public bool highlighting;

    public ToolboxItem tempBlock;
    public GameObject tempObj;
    /// <summary>
    /// A copy of this toolbox button, made when a drag starts, passed to drag-start listeners and
    /// destroyed when the drag ends.
    /// </summary>
    private ToolboxItem cloneItem;

    public Image m_myImage;
    private RectTransform m_blockIconRect;
    public RectTransform m_myRect;
    private Camera m_camera;
    public ToolboxPanel m_panel;
    public int InteractiveType = 0; //0 left 1 right
    /// <summary>
    /// The toolbox button waiting for the pointer to leave before its drag begins. It is static, so
    /// only one can be pending.
    /// </summary>
    public static ToolboxItem StartDragObj;

    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so a destroyed block no longer receives
        // highlight notices.
        start_btn.OnHightLightChange += OnHightLightChange;
    }
    
    void Start()
    {
        Init();
        blockButton.onClick.AddListener(HandleClick);
        setBlockBG();
        setBlockIcon();
    }

    public Color originalColor;
    private int m_fingerID = -1;

    public void Init()
    {
        m_myImage = GetComponent<Image>();
        m_blockIconRect = blockIcon.GetComponent<RectTransform>();
        m_camera = WorkspaceManager.Instance.UICamera;

        if (InteractiveType == 1)
        {
            // A toolbox button takes its panel from its direct parent.
            if (transform.parent != null)
            {
                m_panel = transform.parent.GetComponent<ToolboxPanel>();
            }
        }
    }

    private void OnDestroy()
    {
        start_btn.OnHightLightChange -= OnHightLightChange;
    }

    public void setBlockBG()
    {
        var name = item.blockName;
        Sprite spri = null;
        switch (name)
        {
            case "move":
                spri = moveBg;
                break;
            case "jump":
                spri = jumpBg;
                break;
            case "rotate L":
                spri = rotateLBg;
                break;
            case "rotate R":
                spri = rotateRBg;
                break;
            default:
                break;
        }

        // Names other than the four known ones keep the current sprite.
        if (spri)
        {
            m_myImage.sprite = spri;
        }
    }

    public void setBlockIcon()
    {
        var name = item.blockName;
        Sprite spri = null;
        Vector2 tempSize=new Vector2();
        switch (name)
        {
            case "move":
                spri = moveIcon;
                tempSize.x = 74;
                tempSize.y = 70;
                break;
            case "jump":
                spri = jumpIcon;
                tempSize.x = 76;
                tempSize.y = 58;
                break;
            case "rotate L":
                spri = rotateLIcon;
                tempSize.x = 64;
                tempSize.y = 72;
                break;
            case "rotate R":
                spri = rotateRIcon;
                tempSize.x = 64;
                tempSize.y = 72;
                break;
            default:
                break;
        }

        if (spri)
        {
            blockIcon.sprite = spri;
            // Looks up the rect if it has not been cached yet.
            m_blockIconRect = m_blockIconRect ?? blockIcon.GetComponent<RectTransform>();
            m_blockIconRect.sizeDelta = tempSize;
        }


    }
    
    public void ToolboxItemSetup(BlocklyItem currentItem, ToolboxPanel currentToolboxPanel, bool isLocator = false)
    {
        item = currentItem;
        nameText.text = item.blockName;

        toolboxPanel = currentToolboxPanel;
        codePanel = null;
    }

    public void CodeItemSetup(BlocklyItem currentItem, CodePanel currentCodePanel, bool isLocator = false)
    {
        item = currentItem;
        // Names that begin with repeat or if show only that word.
        if (item.blockName.StartsWith("repeat"))
        {
            nameText.text = "repeat";
        }
        else if (item.blockName.StartsWith("if"))
        {
            nameText.text = "if";
        }
        else
        {
            nameText.text = item.blockName;
        }

        codePanel = currentCodePanel;
        toolboxPanel = null;
    }

    public void HandleClick()
    {
        // A click cancels any pending toolbox drag, and a click during an active drag is ignored.
        StartDragObj = null;
        if (BlockDraggingData.isDragging) return;

        if (InteractiveType == 1)
        {
            if (transform.parent != null)
            {
                // The panel is read from the parent again here, so a button that has been moved
                // adds to its current toolbox's target.
                m_panel = transform.parent.GetComponent<ToolboxPanel>();
            }

            toolboxPanel = m_panel;
        }

        MyDebug.Log("HandleClick " + BlockDraggingData.isDragging + " -- " + toolboxPanel);
        if (toolboxPanel != null)
        {
            WorkspaceManager.Instance.start_btn.ResetPanelDragState();
            toolboxPanel.addBlockToTarget(item);
        }
    }

    private void HandleDragStart()
    {
        // Multi-touch never starts a drag. A toolbox button only records itself here and starts
        // the real drag in OnPointerExit, while a code-panel block starts at once.
        if (Input.touchCount > 1) return;
        if (InteractiveType == 1)
        {
            StartDragObj = this;
        }
        else if (InteractiveType == 0)
        {
            DragController();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        MyDebug.Log("OnPointerDown");
        // Pressing any item clears drag state left over from an earlier gesture, so HandleClick is
        // not blocked by it.
        BlockDraggingData.isDragging = false;
        BlockDraggingData.DraggingBlock = null;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (InteractiveType == 1)
        {
            if (!BlockDraggingData.isDragging)
            {
                // Only the button recorded in HandleDragStart starts the drag, at the moment the
                // pointer leaves its bounds.
                if (StartDragObj != this)
                {
                    return;
                }

                DragController();
                StartDragObj = null;
            }
        }
    }

    private void DragController()
    {
        Debug.Log(("ccccc"));
        // These static flags tell every other item that a drag is under way, and OnDrag and
        // HandleClick check them.
        BlockDraggingData.isDragging = true;
        BlockDraggingData.DraggingBlock = item;
        /**
     * DragController
     * 开启拖拽
     */
        Debug.Log("DragController " + BlockDraggingData.isDragging);
        // Without a toolbox panel this is a code-panel block being dragged out, so its copy comes
        // from the code panel's pool and ShowOrHideR_Panel is called with true. A toolbox button
        // takes its copy from the toolbox pool instead.
        if (toolboxPanel == null)
        {
            //拖出去删除的
            tempObj = CreateDragExitObj();
            WorkspaceManager.Instance.ToolboxContainer.ShowOrHideR_Panel(true);
        }
        else
        {
            //拖进来的
            tempObj = CreateDragEnterObj();
        }

        tempBlock = tempObj.GetComponent<ToolboxItem>();
        tempBlock.ToolboxItemSetup(item, toolboxPanel);
        tempBlock.gameObject.transform.SetParent(WorkspaceManager.Instance.BlocklyRootCanvasTrans, false);
        tempObj.GetComponent<RectTransform>().sizeDelta = m_myRect.sizeDelta;
        tempObj.GetComponent<Button>().interactable = false;
        tempObj.GetComponent<Image>().color = Color.white;
        // Raycasts are turned off on the copy and all its children, so pointer events reach
        // whatever lies beneath it while it follows the finger.
        SetTempRaycast(tempObj.transform, false);
        CodePanel.OnRaycastStatusChange?.Invoke(true);
        if (OnItemDragStartEvent != null)
        {
            // A toolbox drag gives listeners a fresh clone marked InteractiveType 0 and leaves the
            // palette button in place. A code-panel block passes itself.
            if (toolboxPanel)
            {
                cloneItem = Instantiate(transform.gameObject).GetComponent<ToolboxItem>();
                cloneItem.InteractiveType = 0;
                OnItemDragStartEvent(cloneItem);
            }
            else
            {
                OnItemDragStartEvent(this);
            }
        }
    }

    /// <summary>
    /// Virtual, so a subclass can supply its own drag copy.
    /// </summary>
    public virtual GameObject CreateDragEnterObj ()
    {
        return toolboxPanel.blockObjectPool.GetObject(string.Empty);
    }

    public virtual GameObject CreateDragExitObj()
    {
        return codePanel.blockObjectPool.GetObject(string.Empty);
    }

    private void HandleDragMove()
    {
        if (InteractiveType == 1)
        {
            if (!BlockDraggingData.isDragging) return;
        }

        // Converts the first touch into world space through the UI camera at a depth of 1.
        Vector3 pos = Input.touches[0].position;
        pos.z = 1;
        tempBlock.gameObject.transform.position = m_camera.ScreenToWorldPoint(pos);
    }

    private void HandleDragEnd()
    {
        // Undoes the ShowOrHideR_Panel and raycast-status calls made in DragController, then
        // destroys the copy.
        WorkspaceManager.Instance.ToolboxContainer.ShowOrHideR_Panel(false);
        CodePanel.OnRaycastStatusChange?.Invoke(false);
        //创建新的item
        Destroy(this.tempObj);
        this.tempObj = null;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!start_btn.IsCanDrag) return;
        // Exactly one touch is required, so mouse-only drags and multi-touch drags return here.
        if (Input.touches.Length == 1)
        {
            m_fingerID = Input.touches[0].fingerId;
        }
        else
        {
            return;
        }

        // While the guide asks for a particular toolbox block, any other toolbox button cancels
        // its drag by clearing pointerDrag. Code-panel blocks are not restricted.
        if (GuideDetect.dragBlock != null)
        {
            if (GuideDetect.dragBlock != "toolbox_" + item.blockName)
            {
                if (toolboxPanel)
                {
                    Debug.Log("should not drag this block");
                    eventData.pointerDrag = null;
                    return;
                }
            }
        }

        HandleDragStart();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!start_btn.IsCanDrag) return;
        if (!BlockDraggingData.isDragging) return;
        if (tempBlock == null) return;
        HandleDragMove();
        if (OnItemDraggingEvent != null&&start_btn.IsCanDrag)
        {
            OnItemDraggingEvent(tempBlock);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!start_btn.IsCanDrag) return;
        // A drag that never started (a toolbox item with no pointer exit, or a code-panel block
        // whose begin-drag returned early) has no temp block, and ending it is skipped.
        if (tempBlock == null) return;

        // Drag state is cleared before the end event fires, so listeners see no drag in progress.
        m_fingerID = -1;
        BlockDraggingData.isDragging = false;
        BlockDraggingData.DraggingBlock = null;
        Debug.Log("OnEndDrag " + BlockDraggingData.isDragging);
        StartDragObj = null;
        HandleDragEnd();
        if (OnItemDragEndEvent != null)
        {
            OnItemDragEndEvent(tempBlock);
        }

        // A toolbox drag destroys only its clone, while a code-panel block destroys its own
        // GameObject.
        if (toolboxPanel)
        {
            Destroy(cloneItem.gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        tempBlock = null;
        // A guide step for dragging this toolbox block calls handleDrag(1) when the recorded panel
        // name is main and handleDrag(-1) otherwise. A removal step that targets
        // ToolboxItem(Clone) calls handleDrag(1) only when no panel name was recorded.
        if (GuideDetect.dragBlock != null)
        {
            if (GuideDetect.dragBlock == "toolbox_" + item.blockName)
            {
                if (GuideDetect.isDragRemove == false)
                {
                    if (PanelDragData.CurrentPanelName == "main")
                    {
                        GuideDetect.handleDrag(1);
                    }
                    else
                    {
                        GuideDetect.handleDrag(-1);
                    }
                }
            }
            else if (GuideDetect.dragBlock == "ToolboxItem(Clone)" && GuideDetect.isDragRemove == true)
            {
                if (PanelDragData.CurrentPanelName == "null")
                {
                    GuideDetect.handleDrag(1);
                }
            }
        }

        // Reset so the next drag starts with no panel recorded.
        PanelDragData.CurrentPanelName = "null";
    }


    /// <summary>
    /// Recurses through every descendant and sets the flag on each Image and Text it finds.
    /// </summary>
    public void SetTempRaycast(Transform targetTransform, bool condition)
    {
        Image imageOne = targetTransform.GetComponent<Image>();
        Text textOne = targetTransform.GetComponent<Text>();
        if (imageOne != null)
            imageOne.raycastTarget = condition;
        if (textOne != null)
            textOne.raycastTarget = condition;
        foreach (Transform childTrans in targetTransform)
        {
            SetTempRaycast(childTrans, condition);
        }

    }

    private void OnHightLightChange(int _id)
    {
        // An id of 0 returns at once and leaves any current highlight in place.
        if (Highlight.hightBlockID == 0)
        {
            return;
        }

        if (item.blockID == Highlight.hightBlockID)
        {
            if (highlighting)
            {
                return;
            }

            var name = item.blockName;
            Sprite spri = null;
            switch (name)
            {
                case "move":
                    spri = moveHl;
                    break;
                case "jump":
                    spri = jumpHl;
                    break;
                case "rotate L":
                    spri = rotateLHl;
                    break;
                case "rotate R":
                    spri = rotateRHl;
                    break;
                default:
                    break;
            }

            if (spri)
            {
                blockIcon.sprite = spri;
            }


            highlighting = true;

            CalculateGPS();
        }
        else
        {
            // Only the block that was highlighted restores its normal icon and size.
            if (highlighting)
            {
                setBlockIcon();
                highlighting = false;
            }
        }
    }

    private int m_curState = 0;

    /// <summary>
    /// Takes this block's vertical distance from the first target panel's rect origin, in that
    /// rect's local space, and divides it by 882 with truncation. For example, a distance of 1900
    /// gives 2, which is passed to ChangeHL_GPSPOS.
    /// </summary>
    private void CalculateGPS()
    {
        if (m_myRect == null)
        {
            return;
        }

        RectTransform tempRect = WorkspaceManager.Instance.start_btn.targetPanels[0].m_rect;
        float curNumber = Mathf.Abs(tempRect.InverseTransformPoint(m_myRect.position).y);
        m_curState = (int) (curNumber / 882f);

        WorkspaceManager.Instance.start_btn.targetPanels[0].ChangeHL_GPSPOS(m_curState);
    }
}
