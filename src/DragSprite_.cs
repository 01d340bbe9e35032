/*
 * Turns this object's first child about its local Y axis while the pointer is dragged, by an angle
 * proportional to the horizontal offset from where the press began.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragSprite_ : MonoBehaviour, IPointerClickHandler, IPointerDownHandler,IDragHandler
{
    public RectTransform canvas;
    public  RectTransform imgRect;

    private Transform currentSprite;

    Vector2 mouseDown = new Vector2(0,0);
    Vector2 mouseDrag = new Vector2(0,0);
    

    public void OnPointerDown(PointerEventData eventData)
    {
        currentSprite = transform.GetChild(0);

        mouseDown = eventData.position;

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        print("upupupu");
    }
    

    public  void  OnDrag(PointerEventData eventData)
    {

        mouseDrag=eventData.position;

        Vector2 canvas_pos = new Vector2(0.0f, 0.0f);

        bool is_Rect = RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas, mouseDrag, eventData.enterEventCamera, out canvas_pos);

        if (is_Rect)
        {
           // The angle is measured from the press point and added on every drag event rather than
           // set. For example, holding 100 pixels right of the press turns a further -6 degrees on
           // each event.
           currentSprite.Rotate(new Vector3(0,(mouseDown.x-mouseDrag.x)*0.06f, 0), Space.Self);
        }
    }
}
