using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Shows m_sprites[1] while the pointer is over the image and m_sprites[0] after it leaves, so it
/// needs at least two sprites.
/// </summary>
public class ImageOver : MonoBehaviour,IPointerEnterHandler, IPointerExitHandler
{
    public Sprite[] m_sprites;
    public Image m_image;

    public void OnPointerEnter(PointerEventData eventData)
    {
        m_image.overrideSprite = m_sprites[1];
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        m_image.overrideSprite = m_sprites[0];
    }
}
