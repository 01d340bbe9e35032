/*
 * Forwards a click on its button to the workspace's ScrollDragHandler, passing this option's Index
 * as the picked entry.
 */
using UnityEngine;
using UnityEngine.UI;
public class ScrollSelectOption : MonoBehaviour
{
    [SerializeField]
    private Button m_button;
    public int Index;
    public Text Text;

    void Start()
    {
        this.m_button.onClick.AddListener(() =>
        {
            this.onButtonClick();
        });
    }

    void onButtonClick()
    {
        WorkspaceManager.Instance.ScrollDragHandler.OnButtonClick(Index);
    }
}
