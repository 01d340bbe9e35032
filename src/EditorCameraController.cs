/*
 * Orbits and zooms a Cinemachine virtual camera with two fingers: moving their midpoint rotates
 * this transform, and changing their spread changes the framing transposer's camera distance. A
 * gesture whose first touch begins over a UI element is ignored until that touch ends. When either
 * finger ends or is cancelled, pitch and distance ease back inside bounds narrower than the hard
 * limits.
 */
using UnityEngine;
using Cinemachine;
using DG.Tweening;
using DG.Tweening.Core;

public class EditorCameraController : MonoBehaviour
{
    // 垂直
    public float minY = 15f;
    public float maxY = 89f;

    /// <summary>
    /// Mobile speeds scale midpoint motion by 0.002, so 10 pixels at 300 turns the camera 6
    /// degrees; the pc speeds feed MouseControl with a 0.02 factor.
    /// </summary>
    public float mobileXSpeed = 300f;
    public float mobileYSpeed = 300f;
    public float pcXSpeed = 300f;
    public float pcYSpeed = 300f;

    /// <summary>
    /// Hard bounds for the framing transposer's camera distance.
    /// </summary>
    public float minZoom = 4f;
    public float maxZoom = 20f;

    public bool enableRotate = true;

    private CinemachineVirtualCamera virtualCamera;
    private CinemachineFramingTransposer body;
    /// <summary>
    /// Set when the first touch begins over a UI element and cleared when it ends; while set, every
    /// gesture is ignored.
    /// </summary>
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
        TouchControl();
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

        if (Input.touchCount <= 1)
            return;

        Touch touchOne = Input.GetTouch(0);
        Touch touchTwo = Input.GetTouch(1);

        var middle = (touchOne.position + touchTwo.position) / 2;

        // The frame the second finger lands only records the midpoint and both touches as a
        // baseline, so the first move has no jump.
        if (touchTwo.phase == TouchPhase.Began)
        {
            middlePoint = middle;
            oldTouch2 = touchTwo;
            oldTouch1 = touchOne;
            return;
        }

        if (touchOne.phase == TouchPhase.Moved || touchTwo.phase == TouchPhase.Moved)
        {
            var middleDistance = (middle - middlePoint);

            float x1 = middleDistance.x * mobileXSpeed * 0.002f;
            float y1 = middleDistance.y * mobileYSpeed * 0.002f;

            middlePoint = middle;
            SetLocalEulerAngles(x1, y1);

            //手指移动距离
            float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
            float newDistance = Vector2.Distance(touchOne.position, touchTwo.position);

            // The spread change times 0.05 is subtracted from the distance, so fingers moving 40
            // pixels apart zoom in by 2 units.
            float s = newDistance - oldDistance;
            oldTouch1 = touchOne;
            oldTouch2 = touchTwo;

            SetCameraDistance(s * 0.05f);
        }

        if (touchOne.phase == TouchPhase.Canceled || touchOne.phase == TouchPhase.Ended ||
            touchTwo.phase == TouchPhase.Canceled || touchTwo.phase == TouchPhase.Ended)
        {
            resetLocalEulerAngles();
            resetCameraDistance();
        }
    }

    void MouseControl()
    {
        if (Input.GetMouseButtonDown(1))
            IsPointerOverGameObject = UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();

        if (Input.GetMouseButtonUp(1))
            IsPointerOverGameObject = false;

        if (IsPointerOverGameObject)
            return;

        if (Input.GetMouseButton(1))
        {
            float x = Input.GetAxis("Mouse X") * pcXSpeed * 0.02f;
            float y = Input.GetAxis("Mouse Y") * pcYSpeed * 0.02f;

            SetLocalEulerAngles(x, y);
        }

        if (Input.GetMouseButtonUp(1))
        {
            resetLocalEulerAngles();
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
    /// Eases pitch into [minY + 25, maxY - 10], 40 to 79 degrees with the defaults, over 0.2 s.
    /// </summary>
    void resetLocalEulerAngles()
    {
        var t = 25f;
        transform.DOLocalRotate(new Vector3(Mathf.Clamp(telteNia.Helper.CheckAngle(transform.localEulerAngles.x), minY + t, maxY - 10f), transform.localEulerAngles.y, 0), 0.2f)
                 .SetEase(Ease.OutCirc);
    }

    /// <summary>
    /// Eases the distance into [minZoom + 1, maxZoom - 1], 5 to 19 with the defaults, over 0.2 s.
    /// </summary>
    void resetCameraDistance()
    {
        var t = 1f;
        DOTween.To(() => body.m_CameraDistance, x => body.m_CameraDistance = x, Mathf.Clamp(body.m_CameraDistance, minZoom + t, maxZoom - t), 0.2f).SetEase(Ease.OutCirc);
    }
}
