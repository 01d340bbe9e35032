/*
 * Slides the panel between anchored x 0 and 292 with OutExpo easing, showing the child CodePanel's
 * mask when hidden and clearing it when shown.
 */
using DG.Tweening;
using UnityEngine;

public class MainPanelContainer : MonoBehaviour
{


    [SerializeField]
    private RectTransform rect = null;

    public void showPanel()
    {
        rect.DOAnchorPosX(292f, 1f).SetEase(Ease.OutExpo);
        CodePanel codePanel = GetComponentInChildren<CodePanel>();
        if (codePanel != null)
        {
            codePanel.ToggleMaskPanel(false);
        }
    }

    public void hidePanel(float duration = 1f)
    {
        // duration defaults to one second, matching showPanel.
        rect.DOAnchorPosX(0f, duration).SetEase(Ease.OutExpo);
        CodePanel codePanel = GetComponentInChildren<CodePanel>();
        if (codePanel != null)
        {
            codePanel.ToggleMaskPanel(true);
        }
    }
}
