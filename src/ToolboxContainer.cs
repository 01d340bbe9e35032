/*
 * Slides the toolbox panel in to x 0, or out by its own width, using DOTween's OutExpo ease, and
 * toggles the recycle panel.
 */
using UnityEngine;
using DG.Tweening;

public class ToolboxContainer : MonoBehaviour {
    [SerializeField]
    private RectTransform rect;
    public GameObject RecyclePanel;

    public  void showPanel(){
        rect.DOAnchorPosX(0, 1).SetEase(Ease.OutExpo);
    }

    public void hidePanel(float duration = 1) {
        rect.DOAnchorPosX(-rect.sizeDelta.x, duration).SetEase(Ease.OutExpo);
    }

    public void ShowOrHideR_Panel(bool _flag) {
        RecyclePanel.SetActive(_flag);
    }
}
