/*
 * Stretches its rect to the screen size and reports the horizontal direction of a drag through
 * OnDragEnd. It passes 1 when the pointer ends right of where it began and -1 otherwise, including
 * when it did not move.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class CheckDragDirection : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public System.Action<int> OnDragEnd;
    /// <summary>
    /// The value -100 means no drag is in progress. Only the pointer that began the drag is tracked
    /// until it ends, so other fingers are ignored.
    /// </summary>
    int m_startId = -100;
    float m_startXPos;

    void Start()
    {
        GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (m_startId != -100) return;
        m_startId = eventData.pointerId;
        m_startXPos = eventData.position.x;
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        if (eventData.pointerId != m_startId) return;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.pointerId != m_startId) return;
        m_startId = -100;
        checkDrag(eventData.position.x);
    }

    void checkDrag(float _endX)
    {
       
        if (m_startXPos < _endX)
        {
            if (OnDragEnd != null)
            {
                OnDragEnd(1);
            }
        }
        else
        {
            if (OnDragEnd != null)
            {
                OnDragEnd(-1);
            }
        }
    }
}
