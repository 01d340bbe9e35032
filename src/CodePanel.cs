/*
 * Holds one column of code blocks in the block-coding workspace. blockList is the data, and
 * RefreshDisplay rebuilds this panel's child objects from it through the object pool, then
 * resizes. Panels nest: repeat and if blocks carry an inner CodePanel under their "Panel" child,
 * linked back through parentCodePanel. Every registered panel sits in start_btn.targetPanels,
 * where panelIndex 0 marks the scrolling main panel. Drags arrive through the static ToolboxItem
 * events, so every enabled panel hears each one: start detaches the dragged block, enter and leave
 * pick its parent, moves reorder it by height, and end rewrites blockList from the children's
 * vertical order. Heights are pushed up the parentCodePanel chain and widths down from the main
 * panel.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CodePanel : MonoBehaviour
{
    /// <summary>
    /// The ordered block data this panel shows; addButtons builds children from it and
    /// HandleDragEnd rebuilds it from child positions.
    /// </summary>
    public List<BlocklyItem> blockList;
    public SimpleObjectPool blockObjectPool;
    /// <summary>
    /// Toolbox whose targetPanel field is set to this panel on click and after a block is dropped
    /// here.
    /// </summary>
    public ToolboxPanel targetPanel;
    /// <summary>
    /// Block being dragged, set in HandleDragStart and cleared after HandleDragEnd; HandleDragOver,
    /// HandleDragEnter and HandleDragLeave stop early while it is null.
    /// </summary>
    ToolboxItem draggingItem;
    RepeatItem draggingRepeatItem;
    IfItem draggingIfItem;
    DropdownItem draggingDropdownIfItem;
    public CodePanel parentCodePanel;
    //增加拖拽标记
    public bool draggingInCurrentPanel = false;
    public GameObject PlaceHolderPrefab;
    telteNiaAudioController audioController;

    /// <summary>
    /// Names this panel for drag routing, since it is compared with PanelDragData.CurrentPanelName;
    /// "main" skips the parent-resizing step, and a "repeat" or "if" prefix makes panelResize sum
    /// child heights.
    /// </summary>
    public string panelName = "main";

    public GameObject mask;

    public ScrollRect m_scrollRect;

    public RectTransform m_rect;
    /// <summary>
    /// Size saved by InitHL_GPSPos before it rounds the height up, restored by ResetSize.
    /// </summary>
    private Vector2 m_orginSize;

    //for new code panel
    public delegate void OnRaycastStatusChangeEvent(bool _flag); //声明委托类型
    /// <summary>
    /// Static, so one invocation reaches every main panel subscribed in InitFixDragEasy and
    /// switches raycasts on its background Image.
    /// </summary>
    public static OnRaycastStatusChangeEvent OnRaycastStatusChange;   //声明委托事件

    private Image m_image;

    /// <summary>
    /// Grandparent of the main panel, cached in InitFixDragEasy; panelResize uses its size as the
    /// main panel's minimum height and its width.
    /// </summary>
    private RectTransform m_parentRect;

    /// <summary>
    /// 0 marks the main panel; setDraggingParent prefers the hovered panel with the highest value.
    /// </summary>
    public int panelIndex;

    //for highlight gps car
    public float[] PosArr;

    /// <summary>
    /// Index into PosArr, stepped by the Q key in Update.
    /// </summary>
    private int testindex;

    private void Start()
    {
        // Cached once here; HandleDragEnd plays the drop sound through it.
        audioController = WorkspaceManager.Instance.telteNiaAudioController;
        // Runs before RefreshDisplay because panelResize on the main panel reads the parent rect
        // cached there.
        InitFixDragEasy();
        if (blockList == null)
        {
            blockList = new List<BlocklyItem>();
        }

        RefreshDisplay();

        // A Button on this object, if any, makes a click select this panel as the toolbox target.
        var panelButton = transform.GetComponent<Button>();
        if (panelButton != null)
        {
            panelButton.onClick.AddListener(HandleClick);
        }
    }

    private void OnStatusChange(bool _flag)
    {
        m_image.raycastTarget = _flag;
    }

    // 解决当多个拖拽框部分重叠时，外部的拖拽框无法拖拽的问题
    private void InitFixDragEasy()
    {
        // Only the main panel caches its Image and grandparent rect and subscribes to the raycast
        // toggle; OnDestroy removes the same subscription.
        if (panelIndex == 0)
        {
            m_image = GetComponent<Image>();
            m_parentRect = this.transform.parent.parent.GetComponent<RectTransform>();
            OnRaycastStatusChange += OnStatusChange;
        }
    }

    /// <summary>
    /// Height is rounded up to whole pages of 882 units, with one PosArr entry per page spread
    /// evenly over 0 to 1. For a height of 2000, ceil(2000/882) is 3, so the height becomes 2646
    /// and PosArr is {0, 0.5, 1}; a single page gives {0}.
    /// </summary>
    public void InitHL_GPSPos()
    {
        m_orginSize = m_rect.sizeDelta;
        m_rect.sizeDelta = new Vector2(m_rect.sizeDelta.x, Mathf.Ceil(m_rect.sizeDelta.y / 882.0f) * 882);
        PosArr = new float[(int)Mathf.Ceil(m_rect.sizeDelta.y / 882.0f)];
        PosArr[0] = 0;
        if (PosArr.Length > 1)
        {
            PosArr[PosArr.Length - 1] = 1;
            if (PosArr.Length > 2)
            {
                for (int i = 1; i < PosArr.Length - 1; i++)
                {
                    PosArr[i] = i / (float)(PosArr.Length - 1);
                }
            }
        }
    }

    public void ChangeHL_GPSPOS(int _index)
    {
        // Tweens the scroll over 0.5 s. The value is flipped because a vertical normalized
        // position of 1 is the top, so PosArr 0 maps to the top and 1 to the bottom. Needs
        // InitHL_GPSPos first and an _index within PosArr.
        DOTween.To(() => m_scrollRect.verticalNormalizedPosition, x => m_scrollRect.verticalNormalizedPosition = x, 1 - PosArr[_index], 0.5f).SetEase(Ease.OutSine);
    }

    /// <summary>
    /// Restores the size saved by InitHL_GPSPos, so call it only after that method.
    /// </summary>
    public void ResetSize()
    {
        m_rect.sizeDelta = m_orginSize;
    }

    public void ClickResetAll()
    {
        panelResize();
    }

    /// <summary>
    /// The order matters: old children go back to the pool, new ones are built from blockList, the
    /// pool is cleared, then heights are fixed before widths are set from the root. The first flag
    /// lets removeButtons unregister nested panels of unlisted blocks; the second starts the
    /// scroll-to-bottom animation run in Update; the third passes block names into new nested
    /// panels.
    /// </summary>
    public void RefreshDisplay(bool shouldClearBlockPanel = false, bool isAutoGPS = false, bool isAutoSetParrent = false)
    {
        removeButtons(shouldClearBlockPanel);
        addButtons(isAutoSetParrent);

        blockObjectPool.clearPool();

        panelResize();
        CheckNeedOpenGPS(isAutoGPS);
        resizeFromRoot();
    }

    private void addButtons(bool _flag)
    {
        for (int i = 0; i < blockList.Count; i++)
        {
            BlocklyItem item = blockList[i];
            // A pool id of "default" is replaced by name plus id, so a block named "repeat" with
            // id 7 gets "repeat7" and keeps it from then on.
            if (item.blockPoolID == "default")
            {
                item.blockPoolID = item.blockName + item.blockID;
            }
            GameObject block;
            // The name prefix picks which pool list supplies the object.
            if (item.blockName.StartsWith("repeat"))
            {
                block = blockObjectPool.GetRepeatObject(item.blockPoolID);

            }
            else if (item.blockName.StartsWith("if"))
            {
                block = blockObjectPool.GetIfObject(item.blockPoolID);
            }
            else
            {
                block = blockObjectPool.GetObject(item.blockPoolID);
            }

            // Passing false keeps the block's local layout values, so this panel's layout places
            // it.
            block.transform.SetParent(transform, false);
            var blockScript = block.GetComponent<ToolboxItem>();
            if (blockScript)
            {
                blockScript.setBlockBG();
                blockScript.setBlockIcon();
            }
            blockScript.CodeItemSetup(item, this, false);

            // A container whose "Panel" child is still empty gets a fresh nested CodePanel, and
            // the name returned by the workspace replaces blockName; with the flag off an empty
            // name is passed in.
            if (item.blockName.StartsWith("repeat"))
            {
                GameObject panel = block.transform.Find("Panel").gameObject;
                if (panel.transform.childCount == 0)
                {
                    if (_flag)
                    {
                        item.blockName = setPanelInRepeat(block, item.blockName);
                    }
                    else
                    {
                        item.blockName = setPanelInRepeat(block, string.Empty);
                    }
                }
            }
            else if (item.blockName.StartsWith("if"))
            {
                GameObject panel = block.transform.Find("Panel").gameObject;
                if (panel.transform.childCount == 0)
                {
                    if (_flag)
                    {
                        item.blockName = setPanelInIf(block, item.blockName);
                    }
                    else
                    {
                        item.blockName = setPanelInIf(block, string.Empty);
                    }
                }
            }

        }
        BlockUsedUpdate();
    }

    private void CheckNeedOpenGPS(bool isAutoGPS)
    {
        // A start time of 0 starts the scroll-to-bottom animation that Update on the main panel
        // runs; -1 means idle.
        if (isAutoGPS)
        {
            WorkspaceManager.Instance.startTime = 0.0f;
        }
    }

    private void Update()
    {
        if (panelIndex == 0 && WorkspaceManager.Instance.startTime != -1)
        {
            // Advancing by four times the frame time makes the lerp factor reach 1 in about 0.25
            // s, after which the position snaps to 0, the bottom, and the timer returns to -1.
            WorkspaceManager.Instance.startTime += Time.deltaTime * 4.0f;
            m_scrollRect.verticalNormalizedPosition = Mathf.Lerp(m_scrollRect.verticalNormalizedPosition, 0, WorkspaceManager.Instance.startTime);
            if (WorkspaceManager.Instance.startTime >= 1)
            {
                WorkspaceManager.Instance.startTime = -1;
                m_scrollRect.verticalNormalizedPosition = 0;
            }
        }

        // GPS Test
        if (Input.GetKeyDown(KeyCode.T) && panelIndex == 0)
        {
            // Keyboard test hooks: T builds PosArr, E logs the scroll position, Q steps through
            // the pages.
            InitHL_GPSPos();
            Debug.Log(PosArr.Length);
        }
        if (Input.GetKeyDown(KeyCode.E) && panelIndex == 0)
        {
            Debug.Log(m_scrollRect.verticalNormalizedPosition);
        }
        if (Input.GetKeyDown(KeyCode.Q) && PosArr != null)
        {
            // Cycles the test index through PosArr and wraps to 0, once InitHL_GPSPos has filled
            // it.
            testindex = testindex + 1 == PosArr.Length ? 0 : testindex + 1;
            ChangeHL_GPSPOS(testindex);
        }
    }

    //set self and recursive parent size
    public void resizeFromRoot()
    {
        // The root width is measured before this panel's height changes, then applied downward
        // from the main panel; with no registered main panel nothing happens.
        CodePanel root = getMainPanel();
        if (root == null)
        {
            return;
        }
        int calWidth = root.getChildWidth();
        panelResize();
        root.setChildWidth(calWidth);
    }
    //set internal repeat notch width
    public void panelResize()
    {
        if (panelIndex == 0)
        {
            // The main panel's height is 350 plus the heights of its active children, never less
            // than its grandparent's height: children of 126 and 200 give 676, raised to 900
            // inside a 900-high parent.
            float contentHeight = 350;
            for (int i = 0; i < this.transform.childCount; i++)
            {
                var child = this.transform.GetChild(i).gameObject;
                if (child.activeSelf == true)
                    contentHeight += child.GetComponent<RectTransform>().sizeDelta.y;
            }
            contentHeight = contentHeight < m_parentRect.sizeDelta.y ? m_parentRect.sizeDelta.y : contentHeight;
            m_rect.sizeDelta = new Vector2(m_parentRect.sizeDelta.x, contentHeight);
            return;
        }

        // Nested panels sum child heights, with a minimum of 126, or take 34 when an empty
        // container; the block around them adds 126 plus 16. Children of 100 and 60 give 160 and a
        // block height of 302; an empty one gives 34 and 176. A name without a container prefix
        // leaves the sum at 0, raised to 126.
        int spacing = 0;
        int gridlayoutSpacing = 16;
        int startHight = 126;
        int minHight = 126;
        float height = 0;
        float repeatStartWidth = 120;
        int notchHeights = 34;
        bool sizeChanged = false;

        //do change when it is type if or repeat
        if (panelName.StartsWith("repeat") || panelName.StartsWith("if"))
        {
            foreach (Transform child in transform)
            {
                Vector2 childSizeDelta = child.GetComponent<RectTransform>().sizeDelta;
                height += childSizeDelta.y + spacing;
            }
            if (transform.childCount == 0)
            {
                sizeChanged = true;
                height = notchHeights;
            }
        }
        //substract extra spacing
        if (!sizeChanged)
        {
            height -= spacing;
            height = height < minHight ? minHight : height;
        }

        float totalBlockHeight = height + startHight + gridlayoutSpacing;

        // Walks up from the grandparent: its parent gets the first child's width, or 120, and the
        // panel height, and the next level up gets the total height. The "main" name and a
        // grandparent with no parent skip this.
        RectTransform parentRect = transform.parent.parent.GetComponent<RectTransform>();
        if (parentRect.transform.parent && panelName != "main")
        {
            var tempParent = parentRect.transform.parent.GetComponent<RectTransform>();
            var width = tempParent.sizeDelta[0];
            if (transform.childCount > 0)
            {
                repeatStartWidth = transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.x;
            }
            tempParent.sizeDelta = new Vector2(repeatStartWidth, height);
            RectTransform rootRect = parentRect.transform.parent.parent.GetComponent<RectTransform>();
            rootRect.sizeDelta = new Vector2(rootRect.sizeDelta[0], totalBlockHeight);
        }

        // Recursing up the parentCodePanel chain lets each enclosing container recompute its
        // height from the resized child.
        if (parentCodePanel)
        {
            parentCodePanel.panelResize();
        }
    }




    //deal with main panel
    private void alignMainPanel()
    {
        // Pins the main panel to the top centre with a top pivot, offset 40 units left.
        if (panelName == "main")
        {
            m_rect.anchorMin = new Vector2(0.5f, 1f);
            m_rect.anchorMax = new Vector2(0.5f, 1f);
            m_rect.pivot = new Vector2(0.5f, 1f);
            m_rect.localPosition = new Vector2(-40, 0);
        }
    }

    //return width of children
    public int getChildWidth()
    {
        //set default
        int curWidth = 120;
        // Default width is 120, and each level of nesting adds 16: a repeat holding an empty if
        // gives 120 inside the if, 136 inside the repeat, and 152 for the main panel.
        foreach (Transform child in transform)
        {
            if (child.Find("Panel")) //container type
            {
                Transform panelTransform = child.Find("Panel");
                CodePanel childPanel = panelTransform.GetComponentInChildren<CodePanel>();
                if (childPanel)
                {
                    int ret = childPanel.getChildWidth() + 16;
                    curWidth = curWidth > ret ? curWidth : ret;
                }
            }
        }
        return curWidth;
    }

    /// <summary>
    /// Sets every direct child to the given width and passes width minus 16 into each nested panel,
    /// mirroring getChildWidth, so with 152 the repeat is 152, the if inside it 136 and that if's
    /// contents 120. Returns at once if a container's Panel has no CodePanel.
    /// </summary>
    public void setChildWidth(int width)
    {
        foreach (Transform child in transform)
        {
            int sonWidth = width;
            if (child.Find("Panel")) //container type
            {
                Vector2 sizeDelta = child.GetComponent<RectTransform>().sizeDelta;
                child.GetComponent<RectTransform>().sizeDelta = new Vector2(sonWidth, sizeDelta[1]);
                Transform panelTransform = child.Find("Panel");
                CodePanel childPanel = panelTransform.GetComponentInChildren<CodePanel>();
                if (!childPanel)
                {
                    return;
                }
                else
                {
                    childPanel.setChildWidth(width - 16);
                }
            }
            else //widget type
            {
                Vector2 sizeDelta = child.GetComponent<RectTransform>().sizeDelta;
                child.GetComponent<RectTransform>().sizeDelta = new Vector2(sonWidth, sizeDelta[1]);
            }
        }
    }

    private void removeButtons(bool shouldClearBlockPanel = false)
    {
        // The index is decremented and incremented each pass, so it stays 0 and the loop keeps
        // taking the first child; it ends only once returning a child to the pool takes it out of
        // this transform.
        for (int i = 0; i < transform.childCount; i--, i++)
        {
            GameObject toRemove = transform.GetChild(i).gameObject;
            // Blocks are classified by their BlockName label text rather than by component.
            GameObject blockTitle = toRemove.transform.Find("BlockName").gameObject;
            var blockText = blockTitle.GetComponent<Text>().text;
            bool isRepeat = blockText.StartsWith("repeat");
            bool isIf = blockText.StartsWith("if");
            if (isRepeat)
            {
                string blockUID = toRemove.GetComponent<RepeatItem>().item.blockPoolID;
                bool isInBlockList = true;
                // Only a full clear checks blockList; a container no longer listed has its nested
                // panels removed from start_btn, and the pool is told it is not listed.
                if (shouldClearBlockPanel)
                {
                    isInBlockList = blockList.Find(delegate (BlocklyItem item) { return item.blockPoolID == toRemove.GetComponent<RepeatItem>().item.blockPoolID; }) != null;
                    if (!isInBlockList)
                    {
                        removePanelInBlock(toRemove);
                    }
                }
                blockObjectPool.ReturnRepeatObject(toRemove, !isInBlockList, blockUID);
            }
            else if (isIf)
            {
                var blockUID = toRemove.GetComponent<IfItem>().item.blockPoolID;
                bool isInBlockList = true;
                if (shouldClearBlockPanel)
                {
                    isInBlockList = blockList.Find(delegate (BlocklyItem item) { return item.blockPoolID == toRemove.GetComponent<IfItem>().item.blockPoolID; }) != null;
                    if (!isInBlockList)
                    {
                        removePanelInBlock(toRemove);
                    }
                }
                blockObjectPool.ReturnIfObject(toRemove, !isInBlockList, blockUID);
            }
            else
            {
                blockObjectPool.ReturnObject(toRemove);
            }
        }
    }

    /// <summary>
    /// Recurses through every descendant, removing each CodePanel found from start_btn's target
    /// list so drag routing and getMainPanel no longer see it.
    /// </summary>
    private void removePanelInBlock(GameObject block)
    {
        foreach (Transform child in block.transform)
        {
            CodePanel childPanel = child.GetComponent<CodePanel>();
            if (childPanel)
            {
                WorkspaceManager.Instance.start_btn.RemoveTargetPanel(childPanel);
            }
            removePanelInBlock(child.gameObject);
        }
    }

    /// <summary>
    /// Clears the hover flag on every panel nested inside the dragged block, so setDraggingParent
    /// cannot choose a panel inside the block being moved.
    /// </summary>
    private void removeDraggingTagInBlock(GameObject block)
    {
        foreach (Transform child in block.transform)
        {
            CodePanel childPanel = child.GetComponent<CodePanel>();
            if (childPanel)
            {
                childPanel.draggingInCurrentPanel = false;
            }
            removeDraggingTagInBlock(child.gameObject);
        }
    }

    /// <summary>
    /// Registers every CodePanel under the given transform with start_btn, the inverse of
    /// removePanelInBlock.
    /// </summary>
    private void addPanelInBlock(Transform blockTrans)
    {
        start_btn start_btn = WorkspaceManager.Instance.start_btn;
        for (int i = 0; i < blockTrans.childCount; i++)
        {
            var child = blockTrans.GetChild(i);
            CodePanel childPanel = child.GetComponent<CodePanel>();

            if (childPanel)
            {
                start_btn.AddTargetPanel(childPanel);
            }
            addPanelInBlock(child);

        }
    }

    /// <summary>
    /// Grows the repeat block by 70 units and asks the workspace to put a nested panel under its
    /// "Panel" child, returning the name the workspace gives; setPanelInIf differs only in passing
    /// true.
    /// </summary>
    private string setPanelInRepeat(GameObject repeatItem, string _name = "")
    {
        Workspace workSpace = WorkspaceManager.Instance.GetComponent<Workspace>();
        Vector2 size = repeatItem.GetComponent<RectTransform>().sizeDelta;
        repeatItem.GetComponent<RectTransform>().sizeDelta = new Vector2(size[0], size[1] + 70);
        return workSpace.AddCodePanelToBlock(repeatItem.transform.Find("Panel"), false, _name);
    }

    private string setPanelInIf(GameObject ifItem, string _name = "")
    {
        Workspace workSpace = WorkspaceManager.Instance.GetComponent<Workspace>();
        Vector2 size = ifItem.GetComponent<RectTransform>().sizeDelta;
        ifItem.GetComponent<RectTransform>().sizeDelta = new Vector2(size[0], size[1] + 70);
        return workSpace.AddCodePanelToBlock(ifItem.transform.Find("Panel"), true, _name);
    }

    public void addBlockToTarget(BlocklyItem originBlock)
    {
        RemoveBlock(originBlock, this);
        RefreshDisplay(originBlock.blockName.StartsWith("repeat"));
        RefreshDisplay(originBlock.blockName.StartsWith("if"));
    }
    /// <summary>
    /// Walks backwards so RemoveAt does not shift unvisited items; every entry that is the same
    /// object is removed.
    /// </summary>
    private void RemoveBlock(BlocklyItem blockToRemove, CodePanel toolboxList)
    {
        for (int i = toolboxList.blockList.Count - 1; i >= 0; i--)
        {
            if (toolboxList.blockList[i] == blockToRemove)
            {
                toolboxList.blockList.RemoveAt(i);
            }
        }
    }

    public List<BlocklyItem> getBlocks()
    {
        // A new list holding the same item objects, so callers can change the list, but changes to
        // the items show here.
        return new List<BlocklyItem>(blockList);
    }

    /// <summary>
    /// Sets the field on the toolbox, not on this panel.
    /// </summary>
    public void SetTargetPanel(CodePanel targetPanel)
    {
        this.targetPanel.targetPanel = targetPanel;
    }


    void HandleClick()
    {
        SetTargetPanel(this);
    }

    /// <summary>
    /// Detaching with SetParent(null) takes the block out of every panel's layout; if it came from
    /// a panel of the same name, a hovered panel is chosen at once.
    /// </summary>
    public void HandleDragStart(ToolboxItem item)
    {
        draggingItem = item;
        bool isParentWorkspace = (item.codePanel != null && item.codePanel.panelName == panelName);
        draggingItem.transform.SetParent(null, false);
        if (isParentWorkspace)
        {
            setDraggingParent();
        }

        bool isInOldPanel = false;

        foreach (BlocklyItem blockItem in blockList)
        {
            if (blockItem.blockPoolID == item.item.blockPoolID)
            {
                isInOldPanel = true;
                break;
            }
        }

        // A block already in this panel's list is dimmed to half-transparent white with a hidden
        // icon, and its colour is kept in DraggingColor for the clone made at drop.
        if (isInOldPanel)
        {
            DraggingColor.color = draggingItem.transform.GetComponent<Image>().color;
            draggingItem.transform.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
            draggingItem.blockIcon.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        }
        removeDraggingTagInBlock(draggingItem.gameObject);

        // Vertical scrolling is off while dragging and turned back on at the end of HandleDragEnd.
        if (m_scrollRect)
        {
            m_scrollRect.vertical = false;
        }
    }

    public void HandleDragOver(ToolboxItem tempItem)
    {
        // Every panel gets this event; only the one named in PanelDragData reorders.
        if (draggingItem == null || PanelDragData.CurrentPanelName != panelName)
        {
            return;
        }

        // Other blocks are sorted top first by world y, and the dragged block goes before the
        // first one lower than the pointer item. With blocks at y 500, 300 and 100 and the item at
        // 350 the index is 1; at 50 none is lower, so it goes last at index 3.
        List<blockItemPosition> newBlockItemPositionList = new List<blockItemPosition>();
        foreach (Transform child in transform)
        {
            Vector3 blockTransform = child.position;
            ToolboxItem item = child.GetComponent<ToolboxItem>();

            //ignore widget item
            if (!item)
                continue;

            if (item != draggingItem)
            {
                newBlockItemPositionList.Add(new blockItemPosition(item.item.blockName, item.item.blockID, item.item.blockPoolID, blockTransform, item.item.parameters));
            }
        }
        newBlockItemPositionList = newBlockItemPositionList.OrderBy(listItem => listItem.blockPosition.y).ToList();
        newBlockItemPositionList.Reverse();

        Vector3 tempItemPosition = tempItem.transform.position;
        int newIndex = newBlockItemPositionList.FindIndex(value => value.blockPosition.y < tempItemPosition.y);

        //处理拖到底部Index失效的问题
        if (newIndex < 0)
        {
            newIndex = newBlockItemPositionList.Count;
        }

        draggingItem.transform.SetSiblingIndex(newIndex);
        panelResize();
        resizeFromRoot();
    }

    public void HandleDragEnter()
    {
        // The flag changes before the null check so every panel tracks hover even when it is not
        // handling the drag.
        draggingInCurrentPanel = true;
        if (draggingItem == null) return;
        setDraggingParent();
    }

    public void HandleDragLeave()
    {
        draggingInCurrentPanel = false;
        if (draggingItem == null) return;
        setDraggingParent();
    }

    public void setDraggingParent()
    {
        // Among registered hovered panels the highest panelIndex wins, ties going to the later
        // one: hovering main (0) and a nested panel (2) puts the block in the nested one. With
        // none hovered the block is detached and the name becomes "null", matching no panel.
        List<CodePanel> codePanels = WorkspaceManager.Instance.start_btn.targetPanels;

        int curTargetIndex = 0;
        CodePanel curTargetPanel = null;
        foreach (CodePanel codePanel in codePanels)
        {
            if (codePanel.draggingInCurrentPanel && codePanel.panelIndex >= curTargetIndex)
            {
                curTargetIndex = codePanel.panelIndex;
                curTargetPanel = codePanel;
            }
        }

        if (curTargetPanel != null)
        {
            draggingItem.transform.SetParent(curTargetPanel.transform, false);
            PanelDragData.CurrentPanelName = curTargetPanel.panelName;
        }
        else
        {
            draggingItem.transform.SetParent(null, false);
            PanelDragData.CurrentPanelName = "null";
        }
        panelResize();
        resizeFromRoot();
    }

    public void HandleDragEnd(ToolboxItem tempItem)
    {
        // True when the block was the last child of a "CodePanel"; it is passed to RefreshDisplay
        // to scroll to the bottom.
        bool inBottom = false;
        // 检查当前是否是最后一个积木
        if (draggingItem.transform.parent != null && draggingItem.transform.parent.name == "CodePanel" && draggingItem.transform.parent.GetChild(draggingItem.transform.parent.childCount - 1) == draggingItem.transform)
        {
            inBottom = true;
        }
        // Detaching first keeps the dragged block out of the child scans below.
        draggingItem.transform.SetParent(null, false);

        // Dropped elsewhere: blockList is rebuilt from the remaining children, top first.
        if (PanelDragData.CurrentPanelName != panelName)
        {
            //delete block
            List<blockItemPosition> newToolboxItems = new List<blockItemPosition>();

            foreach (Transform child in transform)
            {
                Vector3 toolBoxItemTransform = child.position;
                ToolboxItem toolboxItem = child.GetComponent<ToolboxItem>();
                //ignore widget item
                if (!toolboxItem)
                    continue;
                if (toolboxItem != draggingItem)
                {
                    newToolboxItems.Add(new blockItemPosition(toolboxItem.item.blockName, toolboxItem.item.blockID, toolboxItem.item.blockPoolID, toolBoxItemTransform, toolboxItem.item.parameters));
                }
            }
            newToolboxItems = newToolboxItems.OrderBy(listItem => listItem.blockPosition.y).ToList();
            newToolboxItems.Reverse();
            blockList.Clear();

            foreach (blockItemPosition blockItemPositionTag in newToolboxItems)
            {
                blockList.Add(new BlocklyItem(blockItemPositionTag.blockName, blockItemPositionTag.blockID, blockItemPositionTag.blockPoolID, blockItemPositionTag.parameters));
            }
        }
        else
        {
            // Dropped here: the children plus the pointer item at its own position are sorted top
            // first to form the new blockList.
            targetPanel.targetPanel = this;

            List<blockItemPosition> newToolboxItems = new List<blockItemPosition>();

            foreach (Transform child in transform)
            {
                Vector3 toolBoxItemTransform = child.position;
                ToolboxItem toolboxItem = child.GetComponent<ToolboxItem>();
                if (!toolboxItem)
                    continue;
                newToolboxItems.Add(new blockItemPosition(toolboxItem.item.blockName, toolboxItem.item.blockID, toolboxItem.item.blockPoolID, toolBoxItemTransform, toolboxItem.item.parameters));
            }


            // An id of 0 marks a new block from the toolbox; it takes the workspace's BlockID and
            // a pool id of name plus that id.
            if (tempItem.item.blockID == 0)
            {
                newToolboxItems.Add(new blockItemPosition(tempItem.item.blockName, WorkspaceManager.Instance.BlockID, tempItem.item.blockName + WorkspaceManager.Instance.BlockID, tempItem.transform.position, tempItem.item.parameters));
            }
            else
            {
                newToolboxItems.Add(new blockItemPosition(tempItem.item.blockName, tempItem.item.blockID, tempItem.item.blockPoolID, tempItem.transform.position, tempItem.item.parameters));
            }

            newToolboxItems = newToolboxItems.OrderBy(listItem => listItem.blockPosition.y).ToList();
            newToolboxItems.Reverse();
            blockList.Clear();

            foreach (blockItemPosition blockItemPositionTag in newToolboxItems)
            {
                blockList.Add(new BlocklyItem(blockItemPositionTag.blockName, blockItemPositionTag.blockID, blockItemPositionTag.blockPoolID, blockItemPositionTag.parameters));
            }

            if (SingletonTemplate<AudioManager>.Instance.IsSoundOn())
            {
                audioController.BlockClick();
            }
        }

        int targetIndex = -1;
        // Containers keep nested blocks in their object, so the dragged object is cloned into the
        // slot its pool id now has in blockList, linked to this panel, its scripts re-enabled, its
        // colours restored and its nested panels registered.
        if (draggingItem.item.blockName.StartsWith("repeat") || draggingItem.item.blockName.StartsWith("if"))
        {
            foreach (BlocklyItem item in blockList)
            {
                if (item.blockPoolID == draggingItem.item.blockPoolID)
                {
                    targetIndex = blockList.IndexOf(item);
                    break;
                }
            }

            if (targetIndex >= 0)
            {
                GameObject blockClone = GameObject.Instantiate(draggingItem.gameObject);
                blockClone.transform.SetParent(transform, false);
                blockClone.transform.SetSiblingIndex(targetIndex);
                blockClone.transform.GetComponentInChildren<CodePanel>().parentCodePanel = this;
                if (blockClone.transform.GetComponent<RepeatItem>())
                {
                    blockClone.transform.GetComponent<RepeatItem>().enabled = true;
                }
                if (blockClone.transform.GetComponent<IfItem>())
                {
                    blockClone.transform.GetComponent<IfItem>().enabled = true;
                }
                if (blockClone.transform.GetComponent<DropdownItem>())
                {
                    blockClone.transform.GetComponent<DropdownItem>().enabled = true;
                }

                blockClone.transform.GetComponent<Image>().color = DraggingColor.color;
                blockClone.transform.Find("BlockIcon").GetComponent<Image>().color = Color.white;

                // 修复拖到底部操作时出现的按钮不可点跳过的问题
                SetTempRaycast(blockClone.transform, true);

                addPanelInBlock(blockClone.transform);
            }


            // The original object's nested panels are unregistered, since only the clone stays in
            // the panel.
            if (draggingItem.item.blockName.StartsWith("repeat") || draggingItem.item.blockName.StartsWith("if"))
            {
                removePanelInBlock(draggingItem.gameObject);
            }
        }

        // Passing inBottom as the GPS flag scrolls the main panel down when the block was dropped
        // last.
        RefreshDisplay(false, inBottom);
        Destroy(draggingItem);
        draggingItem = null;

        if (m_scrollRect)
        {
            m_scrollRect.vertical = true;
        }
    }

    /// <summary>
    /// Subscribing on enable means every active panel hears each drag, and disabling stops it.
    /// </summary>
    private void OnEnable()
    {
        ToolboxItem.OnItemDragStartEvent += OnAnyItemDragStart;
        ToolboxItem.OnItemDragEndEvent += OnAnyItemDragEnd;
        ToolboxItem.OnItemDraggingEvent += OnAnyItemDragging;
    }

    private void OnDisable()
    {
        ToolboxItem.OnItemDragStartEvent -= OnAnyItemDragStart;
        ToolboxItem.OnItemDragEndEvent -= OnAnyItemDragEnd;
        ToolboxItem.OnItemDraggingEvent -= OnAnyItemDragging;
    }

    private void OnAnyItemDragStart(ToolboxItem item)
    {
        // 修改当前拖拽的积木不再检测是否具有射线检测的问题
        foreach (Transform child in transform)
        {
            // Turns off raycasts on this panel's children while dragging; containers keep theirs,
            // since SetTempRaycast skips them when disabling.
            SetTempRaycast(child, false);
        }

        HandleDragStart(item);
    }

    private void OnAnyItemDragEnd(ToolboxItem tempItem)
    {
        // 修改当前拖拽的积木恢复检测是否具有射线检测的问题
        foreach (Transform child in transform)
        {
            // Raycasts are restored first, then the drop is processed and the used-block count
            // refreshed.
            SetTempRaycast(child, true);
        }
        HandleDragEnd(tempItem);


        //刷新更新BlockUsed
        BlockUsedUpdate();
    }

    private void OnAnyItemDragging(ToolboxItem tempItem)
    {
        HandleDragOver(tempItem);
    }

    // 官方BUG， 修复代码面板滑动时出现的卡顿问题
    // 处理递归文件夹内部文件的射线检测
    public void SetTempRaycast(Transform targetTransform, bool condition, bool deep = false)
    {
        // Unless deep is set, disabling skips repeat and if objects along with everything under
        // them, while enabling reaches every Image and Text. The recursion does not pass deep on,
        // so nested containers are skipped even when deep is true.
        if (!deep)
        {
            if ((targetTransform.GetComponent<RepeatItem>() != null && !condition) ||
            (targetTransform.GetComponent<IfItem>() != null && !condition))
            {
                return;
            }
        }

        Image image = targetTransform.GetComponent<Image>();
        Text text = targetTransform.GetComponent<Text>();

        if (image != null)
        {
            image.raycastTarget = condition;
        }

        if (text != null)
        {
            text.raycastTarget = condition;
        }

        foreach (Transform childTransform in targetTransform)
        {
            SetTempRaycast(childTransform, condition);
        }
    }

    private void BlockUsedUpdate()
    {
        WorkspaceManager.Instance.BlockUsed.updateDisplay();
    }

    //获取根节点
    private CodePanel getMainPanel()
    {
        // Returns the first registered panel with panelIndex 0, or null if none is registered.
        CodePanel mainPanel = null;
        List<CodePanel> allPanels = WorkspaceManager.Instance.start_btn.targetPanels;
        foreach (CodePanel panel in allPanels)
        {
            if (panel.panelIndex == 0)
            {
                mainPanel = panel;
                break;
            }
        }
        return mainPanel;
    }

    public void ToggleMaskPanel(bool toggle)
    {
    }

    private void OnDestroy()
    {
        // Matches the subscription made in InitFixDragEasy for the main panel.
        if (panelIndex == 0)
        {
            OnRaycastStatusChange -= OnStatusChange;
        }
    }
}

/// <summary>
/// Snapshot of a block's identity and world position, used only to sort blocks by height before
/// rebuilding blockList.
/// </summary>
public class blockItemPosition
{
    public string blockName;
    public int blockID;
    public string blockPoolID;
    public Vector3 blockPosition;
    public int parameters;

    public blockItemPosition(string name, int ID, string poolID, Vector3 position, int p = 0)
    {
        this.blockID = ID;
        this.blockName = name;
        this.blockPoolID = poolID;
        this.blockPosition = position;
        this.parameters = p;
    }
}
