/*
 * Shows the drag or drag-to-delete hint for a guide step. It records the dragged block's name in
 * GuideDetect and places an animated hand next to that block on the Blockly root canvas. The
 * hand's slide loops while the item stays active. HideButtonIcon steps through the ShowButtonIcon
 * array, hiding one icon per call and showing them all again after the last one.
 */
using UnityEngine;
using DG.Tweening;
using System.Threading.Tasks;
public class GuideDragItem : GuideBaseItem
{
    public Transform DeleteMask;
    public Transform DragMask;
    public Transform DragHand;
	public GameObject[] ShowButtonIcon;
    public int m_step;
    GameObject targetObject;
    RectTransform rectTransform;
    private Tween handTween;

    void Start()
    {
        // Blocking is switched on when the item first starts, before any touch or drag step clears
        // it.
        BlockingPanel.isBlocking = true;
    }

    public void show(string draggingBlock, bool isDelete)
    {
        if (isDelete)
        {
            DeleteMask.gameObject.SetActive(true);
            GuideDetect.isDragRemove = true;
        }
        else
        {
            DragMask.gameObject.SetActive(true);
            GuideDetect.isDragRemove = false;
        }
        transform.gameObject.SetActive(true);
        // Both names are set to the dragged block; GuideDetect.handleTouch later clears them and
        // checks whether dragBlock is set to decide whether to hide a button icon.
        GuideDetect.dragBlock = draggingBlock;
        GuideDetect.touchBlock = draggingBlock;
        targetObject = GameObject.Find(draggingBlock);

        if (rectTransform == null)
        {
            rectTransform = DragHand.GetComponent<RectTransform>();
        }

        Canvas canvas = WorkspaceManager.Instance.BlocklyRootCanvasTrans.GetComponent<Canvas>();

        Vector2 targetLocalpos = targetObject.transform.TransformToCanvasLocalPosition(canvas);

        RectTransform targetRectTransform = targetObject.GetComponent<RectTransform>();

        // Shifts the hand by the pivot difference scaled by the block's size, then 60 units right
        // and 60 down; e.g. a block 200 wide with pivot x 0 and a hand pivot x 0.5 moves x by
        // 200*0.5+60 = 160.
        targetLocalpos.x += targetRectTransform.rect.width * (rectTransform.pivot.x - targetRectTransform.pivot.x) + 60;
        targetLocalpos.y += targetRectTransform.rect.height * (rectTransform.pivot.y - targetRectTransform.pivot.y) -60;

        rectTransform.anchoredPosition3D = new Vector3(targetLocalpos.x, targetLocalpos.y,0);

        ShowButtonIcon[0].transform.parent.gameObject.SetActive(true);

        // The tween is built once per show and reused with DORestart; it starts from the hand's
        // position when it is built, so a loop left from an earlier step is dropped first.
        handTween?.Kill();
        handTween = rectTransform.DOLocalMoveX(DragHand.localPosition.x + 150, 1).SetEase(Ease.InOutQuart).SetAutoKill(false).OnComplete(AnimationComplete);
    }




    private async void AnimationComplete()
    {
        // While the item is active, the slide replays after a half-second pause; once it is
        // hidden, the hand is rewound and its tweens are killed so the loop stops.
        if (transform.gameObject.activeSelf)
        {
            await Task.Delay(500);
            rectTransform.DORestart(true);
        }
        else
        {
            rectTransform.DORewind(true);
            rectTransform.DOKill();
            handTween = null;
        }
    }
    public void HideButtonIcon()
    {
		ShowButtonIcon[m_step].SetActive(false);
		m_step++;
		// With three icons, m_step goes 0, 1, 2 and one icon is hidden per call; the third call
		// reaches 3, resets m_step to 0 and shows all three icons again.
		if (m_step==ShowButtonIcon.Length)
		{
			m_step=0;
			for (int i = 0; i < ShowButtonIcon.Length; i++)
			{ 
				ShowButtonIcon[i].SetActive(true);
			}
		}
    }
}
