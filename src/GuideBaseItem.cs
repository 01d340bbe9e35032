/*
 * Holds the guide's shared static flags and the click handling common to guide items.
 * BlockingPanel.isBlocking and GuideDetect's fields are global state set by the drag and touch
 * items and by GuideManager. GuideDetect's handlers find the object named GuidePanel and hand
 * control back to its GuideManager. A GuideBaseItem click advances the guide only when blocking is
 * off and the current step allows clicking.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 屏蔽的类容
/// </summary>
public static class BlockingPanel
{
    /// <summary>
    /// 是否启动屏蔽
    /// </summary>
    public static bool isBlocking = false;
}

public static class GuideDetect
{
    public static string touchBlock;
    public static string dragBlock;
    public static bool isDragRemove;
    

    /// <summary>
    /// 当步骤点击到触屏积木时 还原
    /// </summary>
    public static void handleTouch()
    {
        touchBlock = null;
        BlockingPanel.isBlocking = false;
		isDragRemove = false;
        // The manager is looked up by object name on every call, so the panel must be named
        // GuidePanel and be active for Find to see it.
        GuideManager mgr = GameObject.Find("GuidePanel").GetComponent<GuideManager>();
        if (dragBlock!=null)
        {
            mgr.HideButtonIcon();
            dragBlock=null;
        }
        // curStep becomes the number of blocks in the first target panel, and CheckGuide later
        // compares the live count against it.
        mgr.curStep = WorkspaceManager.Instance.start_btn.targetPanels[0].blockList.Count;
        mgr.guideClick();
    }

    /// <summary>
    /// 当步骤拖动到某积木底部时 还原
    /// </summary>
    public static void handleDrag(int _step = 1)
    {
		GuideManager mgr = GameObject.Find("GuidePanel").GetComponent<GuideManager>();
		mgr.CheckGuide(_step);
    }
}

public class GuideBaseItem : MonoBehaviour, IPointerClickHandler
{
    public GuideManager m_GuideManager;

    public void OnPointerClick(PointerEventData pointerEventData)
    {
        if (BlockingPanel.isBlocking || !m_GuideManager.CheckCanClick())
        {
            return;
        }

        // Picture items clear their shown models before the step moves on.
        GuidePictureItem item = this as GuidePictureItem;
        if (item)
        {
            item.removeModels();
        }
        m_GuideManager.guideClick();
    }
}
