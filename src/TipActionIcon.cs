/*
 * Keeps an action hint icon floating 150 units above a target object and switches its look by
 * action type.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipActionIcon : MonoBehaviour {

    public enum TipActionType
    {
        Move,
        Left,
        Right,
        Jump,
    }

    public GameObject target;
    public Sprite[] icons;
    public Sprite[] bgs;

    private Image iconImage;
    private Image bgImage;
    RectTransform m_CanvasRect;

    private void Awake()
    {
        bgImage = gameObject.GetComponent<Image>();
        iconImage = transform.GetChild(0).GetComponent<Image>();
        m_CanvasRect = WorkspaceManager.Instance.BlocklyRootCanvasRect;
    }

    public void SetState(TipActionType type)
    {
        // The enum ordinal indexes both arrays, so bgs and icons need entries in Move, Left,
        // Right, Jump order.
        bgImage.sprite = bgs[(int)type];
        iconImage.sprite = icons[(int)type];
    }

    // Update is called once per frame
    void Update () {

        // Recomputed every frame so the icon follows the target as it moves.
        Vector2 tempScreenPos = MathTool.GetTargetScreenPos(m_CanvasRect, target.transform.position);
        gameObject.transform.localPosition = new Vector3(tempScreenPos.x, tempScreenPos.y + 150, 0);
    }
}
