/*
 * Fills a toolbox with one pooled button per entry in blockList and appends a copy of a tapped
 * block to its target code panel. RefreshDisplay returns every child to the pool, adds fresh
 * buttons, and sizes the grandparent rect once. While enabled, the panel also reacts to every
 * ToolboxItem drag. A toolbox drag fades the dragged item and its icon, and the item's color is
 * kept in DraggingColor for the end of the drag.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class ToolboxPanel : MonoBehaviour
{
    //blockList stores the name of blocks and the position
    public List<BlocklyItem> blockList;
    //objects are created from objectpools
    public SimpleObjectPool blockObjectPool;
    
    private CodePanel m_targetPanel;
    
    public string panelName;

    public RectTransform panel;

    public CodePanel targetPanel
    {
        get
        {
            // When no target is set, the first target panel is used the first time this is read.
            if (m_targetPanel == null)
            {
                m_targetPanel = WorkspaceManager.Instance.start_btn.targetPanels[0];
            }

            return m_targetPanel;
        }
        set
        {
            m_targetPanel = value;    
        }
    }

    private telteNiaAudioController audioController;
    private ToolboxItem parentItem;
    private GameObject LocatorObj;
    private GameController m_gameController;
    private bool isSizeInited;
    public ToolboxPanel(CodePanel target, SimpleObjectPool pool){
        targetPanel = target;
        blockObjectPool = pool;
    }
    void Start()
    {
        audioController = WorkspaceManager.Instance.telteNiaAudioController;
        m_gameController = WorkspaceManager.Instance.GameController;
        RefreshDisplay();
    }

    private void initPanelSize()
    {
        // Sizing happens only once. A panel with no children leaves the flag unset, so a later
        // refresh tries again.
        if (isSizeInited) return;
        float allHeight = 0;
        float needReduceSize = 10;
        foreach (Transform childTrans in transform)
        {
            // Each child adds its height plus 10. For example, three 75-high buttons make 255,
            // which becomes the grandparent rect's height while its width is kept.
            float childHeight = childTrans.GetComponent<RectTransform>().sizeDelta[1];
            allHeight += childHeight;
            allHeight += needReduceSize;
        }

        if (allHeight != 0)
        {
            isSizeInited = true;
            Transform panelParent = transform.parent.parent;
            Vector2 curSize = panelParent.GetComponent<RectTransform>().sizeDelta;
            panelParent.GetComponent<RectTransform>().sizeDelta =
                new Vector2(curSize[0], allHeight);
        }
    }

    public void RefreshDisplay()
    {
        removeButtons();
        addButtons();
  
        initPanelSize();
    }
    private void addButtons()
    {
        for (int i = 0; i < blockList.Count; i++)
        {
            BlocklyItem item = blockList[i];
            GameObject newButton;
            // The pool kind follows the name prefix, and removeButtons picks the matching return
            // call from the same prefix on the displayed name.
            if (item.blockName.StartsWith("repeat"))
            {
                newButton = blockObjectPool.GetRepeatObject(string.Empty);
            }
            else if (item.blockName.StartsWith("if"))
            {
                newButton = blockObjectPool.GetIfObject(string.Empty);
            }
            else
            {
                newButton = blockObjectPool.GetObject(string.Empty);
            }
            //增加前缀区别读取的是按键还是command里的命令
            newButton.name = "toolbox_" + item.blockName;
            newButton.transform.SetParent(transform, false);
            ToolboxItem curItem = newButton.GetComponent<ToolboxItem>();
            // Marks the button as a toolbox item, so it adds a block on click and starts dragging
            // only when the pointer leaves it.
            curItem.InteractiveType = 1;

            curItem.ToolboxItemSetup(item, this);
        }
        
    }

    private void removeButtons()
    {
        // The loop ends only if each return call takes the child off this transform, and every
        // child needs a BlockName child with a Text.
        while (this.transform.childCount > 0)
        {
            var tempObj=transform.GetChild(0).gameObject;
            
            var childName = tempObj.transform.Find("BlockName").gameObject;
            var curText = childName.GetComponent<Text>();

            var isRepeat = curText.text.StartsWith("repeat");
            var isIf = curText.text.StartsWith("if");
            
            if (isRepeat)
            {
                blockObjectPool.ReturnRepeatObject(tempObj, false, "default");
            }else if (isIf)
            {
                blockObjectPool.ReturnIfObject(tempObj, false, "default");
            }
            else
            {
                blockObjectPool.ReturnObject(tempObj);
            }
        }
    }
    public void addBlockToTarget(BlocklyItem originBlock) {
        // While the guide names a touch target, only that button may add a block, and it reports
        // the touch to the guide first.
        if (GuideDetect.touchBlock != null)
        {
            if (GuideDetect.touchBlock == "toolbox_" + originBlock.blockName)
            {
                GuideDetect.handleTouch();
            }
            else
            {
                return;
            }
        }

        AddBlock(originBlock, targetPanel);
        targetPanel.RefreshDisplay(false, true, false);
    }

    public BlocklyItem createNewBlock(BlocklyItem OriginItem)
    {
        GameObject newButton = blockObjectPool.GetObject(string.Empty);

        // Only the name is carried over: the new item gets WorkspaceManager.Instance.BlockID, pool
        // id default and parameters 0.
        BlocklyItem newBlocklyItem = new BlocklyItem(OriginItem.blockName, WorkspaceManager.Instance.BlockID);
      
        Object.Destroy(newButton);
        return newBlocklyItem;
    }
    

    private void AddBlock(BlocklyItem blockToAdd, CodePanel targetCodePanel) {
        BlocklyItem newItem = createNewBlock(blockToAdd);
        // The new item is appended after the existing blocks, and the click sound plays only when
        // sound is on.
        targetCodePanel.blockList.Add(newItem);
        if(AudioManager.Instance.IsSoundOn()){
          audioController.BlockClick();
        }
    }

    void OnEnable()
    {
        // The events are static, so unsubscribing in OnDisable stops disabled or destroyed panels
        // from being called. Every enabled panel handles every item's drags.
        ToolboxItem.OnItemDragStartEvent += OnAnyItemDragStart;
        ToolboxItem.OnItemDragEndEvent += OnAnyItemDragEnd;
    }

    void OnDisable()
    {
        ToolboxItem.OnItemDragStartEvent -= OnAnyItemDragStart;
        ToolboxItem.OnItemDragEndEvent -= OnAnyItemDragEnd;
    }

    void OnAnyItemDragStart(ToolboxItem item)
    {
        // Clears the recorded drop panel at the start of each drag.
        PanelDragData.CurrentPanelName = "null";
        if (item.toolboxPanel)
        {
            Image tempImage=item.transform.GetComponent<Image>();
            Color tempColor=new Color(1,1,1,0.5f);
            DraggingColor.color = tempImage.color;
            tempImage.color = tempColor;
            item.blockIcon.GetComponent<Image>().color=new Color(1,1,1,0);
        }
    }

    void OnAnyItemDragEnd(ToolboxItem item)
    {
        // Only items that have a toolbox panel get the saved color back, because code-panel drags
        // are never faded.
        if (item != null&&item.toolboxPanel)
        {
            item.transform.GetComponent<Image>().color = DraggingColor.color;
        }
    }
}
