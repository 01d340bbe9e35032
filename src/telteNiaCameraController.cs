/*
 * Drives a Cinemachine virtual camera from touch or mouse input. One finger or the left mouse
 * button orbits by rotating this transform, while two fingers or the right button pan by shifting
 * the framing transposer's ScreenX and ScreenY. Pinch spread and the scroll wheel change the
 * camera distance within minZoom and maxZoom. Input that begins over a UI element is ignored until
 * released. When a gesture ends, pitch, screen position and distance ease back into narrower
 * ranges over 0.2 s.
 */
using UnityEngine;
using Cinemachine;
using DG.Tweening;
using DG.Tweening.Core;

public class telteNiaCameraController : MonoBehaviour
{
    // 垂直
    public float minY = 15f;
    public float maxY = 89f;

    public float mobileXSpeed = 300f;
    public float mobileYSpeed = 300f;
    public float pcXSpeed = 300f;
    public float pcYSpeed = 300f;

    public float minZoom = 4f;
    public float maxZoom = 20f;

    /// <summary>
    /// Minimum (x) and maximum (y) for ScreenX and ScreenY, applied only when a pan ends; dragging
    /// can move past them.
    /// </summary>
    public Vector2 horizontalLimit;
    public Vector2 verticalLimit;

    private CinemachineVirtualCamera virtualCamera;
    private CinemachineFramingTransposer body;
    private bool IsPointerOverGameObject;

    private Vector2 middlePoint = Vector2.zero;

    private Touch oldTouch1;
    private Touch oldTouch2;

    void Awake()
    {
        virtualCamera = GetComponent<CinemachineVirtualCamera>();
        body = virtualCamera.GetCinemachineComponent(CinemachineCore.Stage.Body) as CinemachineFramingTransposer;
    }


    void Update()
    {
        // Any touch present selects touch handling for the frame; otherwise the mouse is read.
        if (Input.touchCount > 0) TouchControl(); else MouseControl();
    }

    void TouchControl()
    {
        if (Input.touchCount >= 1)
            if (Input.GetTouch(0).phase == TouchPhase.Began)
                IsPointerOverGameObject = UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);

        if (Input.touchCount >= 1)
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
                IsPointerOverGameObject = false;

        if (IsPointerOverGameObject)
            return;

        if (Input.touchCount < 1)
            return;

        // One finger orbits by its per-frame deltaPosition, and lifting it eases pitch back into
        // range.
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                Touch touch_1 = Input.GetTouch(0);
                Vector2 deltaPos_1 = touch_1.deltaPosition;
                float x = deltaPos_1.x * mobileXSpeed * 0.002f;
                float y = deltaPos_1.y * mobileYSpeed * 0.002f;
                SetLocalEulerAngles(x, y);
            }

            if (Input.GetTouch(0).phase == TouchPhase.Canceled || Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                resetLocalEulerAngles();
            }
        }

        if (Input.touchCount > 1)
        {
            Touch touchOne = Input.GetTouch(0);
            Touch touchTwo = Input.GetTouch(1);

            var middle = (touchOne.position + touchTwo.position) / 2;

            // The frame the second finger lands only records a baseline midpoint and both touches,
            // so the pan and zoom don't jump.
            if (touchTwo.phase == TouchPhase.Began)
            {
                middlePoint = middle;
                oldTouch2 = touchTwo;
                oldTouch1 = touchOne;
                return;
            }

            {
                // Runs on every two-finger frame, not only on Moved phases; a 100-pixel midpoint
                // shift pans the framing by 0.06 of the screen.
                var middleDistance = (middle - middlePoint);

                float x1 = middleDistance.x * 0.0006f;
                float y1 = middleDistance.y * 0.0006f;

                middlePoint = middle;
                SetScreenPosition(x1, y1);

                //手指移动距离
                float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
                float newDistance = Vector2.Distance(touchOne.position, touchTwo.position);

                // The spread change times 0.05 is subtracted from the distance, so fingers moving
                // 40 pixels apart zoom in by 2 units.
                float s = newDistance - oldDistance;
                oldTouch1 = touchOne;
                oldTouch2 = touchTwo;

                SetCameraDistance(s * 0.05f);
            }

            // Ending either finger eases the framing back inside the screen limits and the
            // distance range.
            if (touchOne.phase == TouchPhase.Canceled || touchOne.phase == TouchPhase.Ended ||
                touchTwo.phase == TouchPhase.Canceled || touchTwo.phase == TouchPhase.Ended)
            {
                resetScreenPostion();
                resetCameraDistance();
            }
        }
    }

    void MouseControl()
    {
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            IsPointerOverGameObject = UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();

        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
            IsPointerOverGameObject = false;

        if (IsPointerOverGameObject)
            return;

        // Left drag orbits with a 0.01 factor, right drag pans with 0.015, and the wheel zooms by
        // ten times its axis value.
        if (Input.GetMouseButton(0))
        {
            float x = Input.GetAxis("Mouse X") * pcXSpeed * 0.01f;
            float y = Input.GetAxis("Mouse Y") * pcYSpeed * 0.01f;

            SetLocalEulerAngles(x, y);
        }

        if (Input.GetMouseButtonUp(0))
        {
            resetLocalEulerAngles();
        }

        if (Input.GetMouseButton(1))
        {
            var x = Input.GetAxis("Mouse X") * 0.015f;
            var y = Input.GetAxis("Mouse Y") * 0.015f;
            SetScreenPosition(x, y);
        }

        if (Input.GetMouseButtonUp(1))
        {
            resetScreenPostion();
        }

        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            SetCameraDistance(Input.GetAxis("Mouse ScrollWheel") * 10);
        }
    }

    /// <summary>
    /// Vertical motion lowers pitch within minY to maxY and horizontal motion adds yaw; roll is
    /// always set to zero.
    /// </summary>
    void SetLocalEulerAngles(float x, float y)
    {
        transform.localEulerAngles = new Vector3(Mathf.Clamp(transform.localEulerAngles.x - y, minY, maxY),
                transform.localEulerAngles.y + x, 0);
    }

    void SetCameraDistance(float value)
    {
        body.m_CameraDistance = Mathf.Clamp(body.m_CameraDistance - value, minZoom, maxZoom);
    }

    /// <summary>
    /// Adds x to ScreenX and subtracts y from ScreenY, so upward motion lowers ScreenY; nothing is
    /// clamped here.
    /// </summary>
    void SetScreenPosition(float x, float y)
    {
        body.m_ScreenX += x;
        body.m_ScreenY -= y;
    }

    /// <summary>
    /// Eases ScreenX into horizontalLimit and ScreenY into verticalLimit over 0.2 s.
    /// </summary>
    void resetScreenPostion()
    {
        DOTween.To(() => body.m_ScreenX, x => body.m_ScreenX = x, Mathf.Clamp(body.m_ScreenX, horizontalLimit.x, horizontalLimit.y), 0.2f).SetEase(Ease.OutCirc);
        DOTween.To(() => body.m_ScreenY, x => body.m_ScreenY = x, Mathf.Clamp(body.m_ScreenY, verticalLimit.x, verticalLimit.y), 0.2f).SetEase(Ease.OutCirc);
    }

    /// <summary>
    /// Pitch eases into [minY + 10, maxY - 10], 25 to 79 degrees with the defaults.
    /// </summary>
    void resetLocalEulerAngles()
    {
        var t = 10f;
        transform.DOLocalRotate(new Vector3(Mathf.Clamp(telteNia.Helper.CheckAngle(transform.localEulerAngles.x), minY + t, maxY - t), transform.localEulerAngles.y, 0), 0.2f)
                 .SetEase(Ease.OutCirc);
    }

    /// <summary>
    /// Eases the distance into [minZoom + 1, maxZoom - 1], 5 to 19 with the defaults.
    /// </summary>
    void resetCameraDistance()
     {
        var t = 1f;
        DOTween.To(() => body.m_CameraDistance, x => body.m_CameraDistance = x, Mathf.Clamp(body.m_CameraDistance, minZoom + t, maxZoom - t), 0.2f).SetEase(Ease.OutCirc);
    }
}
