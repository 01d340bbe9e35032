/*
 * Shows the icon for the static GameController.gameSpeed on a child named Image, widening it for
 * the speed-2 icon. The icon changes only when toggleSpeedBtnIcon is called again.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedBtn : MonoBehaviour
{
    public Sprite speed1Icon;
    public Sprite speed2Icon;

    private RectTransform m_rect;
    private Image m_image;

    void Start()
    {
        m_rect = transform.Find("Image").GetComponent<RectTransform>();
        m_image = transform.Find("Image").GetComponent<Image>();
        toggleSpeedBtnIcon();
    }

    public void toggleSpeedBtnIcon()
    {
        if (GameController.gameSpeed == 1)
        {
            m_image.sprite = speed1Icon;
            m_rect.sizeDelta = new Vector2(55f, 43f);
        }
        else
        {
            m_image.sprite = speed2Icon;
            m_rect.sizeDelta = new Vector2(60f, 43f);
        }
    }
}
