/*
 * Rotates this object's first child about the world Y axis while touch 0 moves mostly sideways.
 * The rotation only runs after a pointer press whose position maps onto the canvas plane.
 * OnPointerDown sets the is_Rect gate and OnPointerUp clears it, while Update polls touch 0 every
 * frame and derives a direction from the displacement since the last start point.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragSprite : MonoBehaviour, IPointerDownHandler,IPointerUpHandler
{
    private Vector3 startFingerPos;
    private Vector3 nowFingerPos;

    private float xMoveDistance;
    private float yMoveDistance;

    /// <summary>
    /// Set to -1 for rightward moves and 1 for leftward moves, starting at 0. It keeps its last
    /// value, so a mostly vertical move goes on turning the previous way.
    /// </summary>
    private  int turnDirection;

    private Transform currentSprite;


    private bool  is_Rect;

    public RectTransform canvas;

    void Update()
    {
       JudgeFinger();
    }


    public void OnPointerDown(PointerEventData eventData)
    {
       currentSprite = transform.GetChild(0);

       Vector2    canvas_pos = new Vector2(0.0f, 0.0f);
       Vector2      i_pos = eventData.position;

       is_Rect= RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas, i_pos, eventData.enterEventCamera, out canvas_pos);


    }

    public void   OnPointerUp(PointerEventData eventData)
    {
        is_Rect = false;

    }
	

    public  void  JudgeFinger()
    {
        
        if (Input.touchCount <= 0) return;

        if (!is_Rect)  return;

        //手指开始按下
        if (Input.GetTouch(0).phase == TouchPhase.Began)
        {
            startFingerPos = Input.GetTouch(0).position;
        }


        nowFingerPos = Input.GetTouch(0).position;

        if (Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            // Resetting the start point on a pause or release makes the direction depend only on
            // movement since then.
            startFingerPos = nowFingerPos;
            return;
        }

        if (startFingerPos == nowFingerPos) return;

        xMoveDistance = Mathf.Abs(nowFingerPos.x - startFingerPos.x);
        yMoveDistance = Mathf.Abs(nowFingerPos.y - startFingerPos.y);
        if (xMoveDistance > yMoveDistance)
        {
            if (nowFingerPos.x - startFingerPos.x > 0)
            {
                turnDirection = -1;
            }
            else
            {
                turnDirection = 1;
            }
        }
          

        //人物左右旋转
        if (turnDirection == -1)
        {
            // The turn runs at 300 degrees per second; at 60 fps, each frame turns 5 degrees.
            currentSprite.Rotate(new Vector3(0, turnDirection, 0) * Time.deltaTime * 300, Space.World);
        }
        else if (turnDirection == 1)
        {
            currentSprite.Rotate(new Vector3(0, turnDirection, 0) * Time.deltaTime * 300, Space.World);
        }

    }
    

}
