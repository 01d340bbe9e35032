/*
 * Points a touch icon at a named scene object, lets input pass through the parent panel and
 * records that object's name in GuideDetect.touchBlock; hide undoes the raycast change.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideTouchItem : GuideBaseItem
{
    public Transform touchIcon;

    void Start()
    {
        BlockingPanel.isBlocking = true;
    }

    public void show(string BlockName)
    {
        transform.gameObject.SetActive(true); //显示引导模块

        transform.parent.GetComponent<Image>().raycastTarget = false;

        Transform source = GameObject.Find(BlockName).transform;

        RectTransform RT_touchIcon = touchIcon.GetComponent<RectTransform>();
        Canvas canvas = WorkspaceManager.Instance.BlocklyRootCanvasTrans.GetComponent<Canvas>();
        Vector2 view = source.transform.TransformToCanvasLocalPosition(canvas);
        RectTransform targetUI = source.GetComponent<RectTransform>();
        // The pivot difference aligns the icon with the target, then the icon shifts 60 right and
        // 60 down. For a centered 100x50 target and an icon pivoted at (0,1), x moves by -50+60 =
        // +10 and y by 25-60 = -35.
        view.x = view.x + targetUI.rect.width * (RT_touchIcon.pivot.x - targetUI.pivot.x) + 60;
        view.y = view.y + targetUI.rect.height * (RT_touchIcon.pivot.y - targetUI.pivot.y) - 60;
        RT_touchIcon.anchoredPosition3D = new Vector3(view.x, view.y, 0);
        GuideDetect.touchBlock = BlockName;
    }

    void hide()
    {
        transform.gameObject.SetActive(false);
        transform.parent.GetComponent<Image>().raycastTarget = true;
    }
}
