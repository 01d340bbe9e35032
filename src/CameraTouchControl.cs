/*
 * Orbits this camera around a fixed point taken from target: one-finger drags change yaw and
 * pitch, and two-finger pinches change the distance. After handling input it re-aims at that
 * point. Awake caches the point and seeds the angles x and y from the current orientation, and
 * Update then runs TouchControl each frame. Drags and pinches share x, y and normalDistance, so a
 * pinch changes the radius the next drag orbits at. A touch that begins over UI blocks all
 * handling until the first touch ends, and MouseControl repeats the scheme for mouse buttons and
 * the scroll wheel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using telteNia;

public class CameraTouchControl : MonoBehaviour
{
    //锚点
    public Transform target;

    //相机初始状态 
    private Vector3 normalized;

    //偏转角度
    private float x;
    private float y;

    //计算偏移量 
    private Vector3 screenPoint;
    private Vector3 offset;
    /// <summary>
    /// World position of target, read once in Awake. Later movement of target is not followed, and
    /// every orbit and zoom is measured from this cached point.
    /// </summary>
    private Vector3 CameraTarget;

    //计算距离与缩放速度
    private Touch oldTouch1;
    /// <summary>
    /// Last seen pair of touches. The pinch change is measured against these, so they are refreshed
    /// on every frame a pinch is handled.
    /// </summary>
    private Touch oldTouch2;
    /// <summary>
    /// Distance removed per unit of the scroll axis in MouseControl, e.g. an axis value of 0.1
    /// moves the camera 0.1 closer.
    /// </summary>
    private float MouseWheelSensitivity = 1.0f;

    //防止射线穿透
    private bool IsPointerOverGameObject;

    //是否启用旋转      
    public bool enableRotate = true;

    //最值 
    public int MouseZoomMin = 5;
    /// <summary>
    /// Bounds for normalDistance; both zoom paths clamp it into the range MouseZoomMin to
    /// MouseZoomMax.
    /// </summary>
    public int MouseZoomMax = 20;

    //初始距离 
    public float normalDistance = 10.0f;

    //速度 
    private float xSpeed = 250.0f;
    /// <summary>
    /// Degree factors used for mouse dragging only; touch drags use a fixed factor of 10 instead.
    /// </summary>
    private float ySpeed = 120.0f;

    //角度限制 
    public int yMinLimit = 25;
    /// <summary>
    /// Passed to Helper.ClampAngle as the bounds for the pitch y after each drag.
    /// </summary>
    public int yMaxLimit = 25;

    void Awake()
    {

        //获取锚点
        CameraTarget = target.position;

        // Facing target first makes the Euler angles read next match the orbit direction, so the
        // first drag continues from here without a jump.
        transform.LookAt(target);

        //将自身欧拉角赋值给偏移量 
        Vector3 angles = transform.eulerAngles;
        // x is yaw (rotation about Y) and y is pitch, matching the order used later by
        // Quaternion.Euler(y, x, 0).
        x = angles.y;
        y = angles.x;

    }

    void Update()
    {
        TouchControl();
    }

    private void TouchControl()
    {
        //UI层遮挡判定 特别注意Touch 与 GetTouch(0) 中的0是有区别的
        if (Input.touchCount >= 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began) //GetTouch(0) 如果这里不是0的话，会获取2两次
            {
                // The UI test runs only on the first finger's Began phase and is kept in the
                // field, so the result holds for the whole gesture instead of being re-tested each
                // frame.
                IsPointerOverGameObject = EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
            }
        }

        if (Input.touchCount >= 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // Clearing on Ended re-enables dragging once the finger that began over UI lifts.
                IsPointerOverGameObject = false;
            }
        }

        //点击到UI层则禁止拖动
        if (IsPointerOverGameObject)
        {
            // Returns before LookAt too, so the camera is left exactly as it was while the gesture
            // belongs to UI.
            return;
        }
        if (Input.touchCount < 1)
        {
            return;
        }
        // Rotation runs whenever the first finger moves, even during a two-finger pinch, so both
        // can apply in one frame.
        if (Input.GetTouch(0).phase == TouchPhase.Moved)
        {
            if (enableRotate)
            {
                Touch touch1 = Input.GetTouch(0);
                Vector2 pos1 = touch1.deltaPosition;

                // Pixel delta × 10 × 0.02 gives degrees: a 15 px horizontal drag adds 15 × 10 ×
                // 0.02 = 3 degrees of yaw. The vertical delta is subtracted, so its sign is
                // inverted.
                x += pos1.x * 10 * 0.02f;/*当前角度+速度*移动的坐标*0.02f*/
                y -= pos1.y * 10 * 0.02f;

                //角度限制
                y = Helper.ClampAngle(y, yMinLimit, yMaxLimit);

                //欧拉角转四元数 
                Quaternion rotation = Quaternion.Euler(y, x, 0);

                //四元数转度
                Vector3 position = rotation * new Vector3(0.0f, 0.0f, -normalDistance) + CameraTarget;

                // Rotating the offset (0, 0, -normalDistance) by the orbit rotation places the
                // camera normalDistance units behind the point along its view axis.
                transform.rotation = rotation;
                transform.position = position;
            }
        }

        if (Input.touchCount > 1)
        {
            Touch newTouch1 = Input.GetTouch(0);
            Touch newTouch2 = Input.GetTouch(1);

            //第2点刚开始接触屏幕, 只记录，不做处理 
            if (newTouch2.phase == TouchPhase.Began)
            {
                // Storing both touches when the second finger lands gives the next frame a
                // baseline, so the pinch starts from zero change rather than from stale positions.
                oldTouch2 = newTouch2;
                oldTouch1 = newTouch1;
                // Returns before LookAt, leaving any rotation just applied in place.
                return;
            }

            //计算老的两点距离和新的两点间距离，变大要缩小，变小要放大 
            float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
            float newDistance = Vector2.Distance(newTouch1.position, newTouch2.position);

            //两个距离之差，为正表示放大手势， 为负表示缩小手势 
            float offset = newDistance - oldDistance;

            //记住最新的触摸点，下次使用 
            oldTouch1 = newTouch1;
            oldTouch2 = newTouch2;

            //获取两者差值
            normalized = (transform.position - CameraTarget).normalized;

            //距离越大 放大手势为正
            if (normalDistance >= MouseZoomMin && normalDistance <= MouseZoomMax)
            {
                // The adjustment applies only while normalDistance is inside the range; the clamps
                // below bring it back into range after each change.
                normalDistance -= offset * 0.05f;
            }

            //最小限制
            if (normalDistance < MouseZoomMin)
            {
                normalDistance = MouseZoomMin;
            }

            //최대 제한
            if (normalDistance > MouseZoomMax)
            {
                normalDistance = MouseZoomMax;
            }

            // The camera keeps its current direction from the point and only its distance changes.
            // For example, direction (0, 0.6, -0.8) at distance 8 gives an offset of (0, 4.8,
            // -6.4).
            transform.position = normalized * normalDistance + CameraTarget;
        }

        // Re-aims after rotation or zoom so the view stays centred on the cached point.
        transform.LookAt(CameraTarget);
    }

    /// <summary>
    /// PC版
    /// </summary>
    private void MouseControl()
    {
        //UI层遮挡判定
        if (Input.GetMouseButtonDown(0))
        {
            // Mouse version of the UI test: checked once on press and held until release.
            IsPointerOverGameObject = EventSystem.current.IsPointerOverGameObject();
        }

        if (Input.GetMouseButtonUp(0))
        {
            IsPointerOverGameObject = false;
        }
        //点击到Ui层则禁止拖动
        if (IsPointerOverGameObject)
        {
            return;
        }
        if (Input.GetMouseButton(0) && enableRotate)
        {
            // Axis × speed × 0.02 gives degrees: an axis value of 1 adds 1 × 250 × 0.02 = 5
            // degrees of yaw and changes pitch by 1 × 120 × 0.02 = 2.4.
            x += Input.GetAxis("Mouse X") * xSpeed * 0.02f;/*当前角度+速度*移动的坐标*0.02f*/
            y -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;

            //角度限制
            y = Helper.ClampAngle(y, yMinLimit, yMaxLimit);

            //欧拉角转四元数 
            Quaternion rotation = Quaternion.Euler(y, x, 0);

            //四元数转度
            Vector3 position = rotation * new Vector3(0.0f, 0.0f, -normalDistance) + CameraTarget;

            transform.rotation = rotation;
            transform.position = position;
        }
        //鼠标中键控制拉伸
        else if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {

            // Zoom happens only when the left button is not held, since it is an else branch of
            // the drag.
            normalized = (transform.position - CameraTarget).normalized;

            //距离越大 放大手势为正
            if (normalDistance >= MouseZoomMin && normalDistance <= MouseZoomMax)
            {
                // Scrolling with a positive axis shortens the distance: 0.1 × 1.0 moves it from 10
                // to 9.9.
                normalDistance -= Input.GetAxis("Mouse ScrollWheel") * MouseWheelSensitivity;
            }
            //最小限制
            if (normalDistance < MouseZoomMin)
            {
                normalDistance = MouseZoomMin;
            }
            //Max限制
            if (normalDistance > MouseZoomMax)
            {
                normalDistance = MouseZoomMax;
            }

            transform.position = normalized * normalDistance + CameraTarget;
        }
        //按下鼠标中键则
        else if (Input.GetMouseButtonDown(2))
        {
            //求出物体与屏幕位置的差值 
            screenPoint = Camera.main.WorldToScreenPoint(target.transform.position);
            // Keeps the target's screen depth and the world offset between the target and the
            // cursor projected at that depth.
            offset = target.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
        }

        transform.LookAt(CameraTarget);
    }

}
