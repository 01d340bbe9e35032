using Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class TouchTests : GameTest
{
    static Touch T(int finger, float x, float y, TouchPhase phase, float dx = 0, float dy = 0)
    {
        return new Touch(finger, new Vector2(x, y), phase, new Vector2(dx, dy));
    }

    static void Play(params Touch[] touches)
    {
        Input.SetTouches(touches);
        EngineLoop.Frame();
    }

    // A virtual camera with its framing body, holding the controller C set up by init before Awake.
    static C NewVirtualCamera<C>(float pitch, System.Action<C> init = null) where C : MonoBehaviour
    {
        GameObject go = new GameObject("CM vcam");
        go.SetActive(false);
        go.AddComponent<CinemachineVirtualCamera>();
        go.AddComponent<CinemachineFramingTransposer>();
        C controller = go.AddComponent<C>();
        init?.Invoke(controller);
        go.transform.localEulerAngles = new Vector3(pitch, 0, 0);
        go.SetActive(true);
        return controller;
    }

    static CinemachineFramingTransposer Body(Component camera)
    {
        return camera.GetComponent<CinemachineFramingTransposer>();
    }

    static void AssertAngles(float pitch, float yaw, Transform t)
    {
        Assert.Equal(pitch, t.localEulerAngles.x, 2);
        Assert.Equal(yaw, t.localEulerAngles.y, 2);
    }

    // In the play scene one finger (or the left mouse button) orbits and two fingers pinch and
    // pan (or the wheel zooms); each stays within its limits while held and eases back inside its
    // release range when the fingers lift. A touch that starts on the UI moves nothing.
    [Fact]
    public void PlayCameraOrbitsPinchesAndPansWithinItsLimits()
    {
        var camera = NewVirtualCamera<telteNiaCameraController>(45, c =>
        {
            c.horizontalLimit = new Vector2(0.3f, 0.7f);
            c.verticalLimit = new Vector2(0.3f, 0.7f);
        });
        CinemachineFramingTransposer body = Body(camera);
        Play(T(0, 400, 300, TouchPhase.Began));
        Play(T(0, 410, 320, TouchPhase.Moved, 10, 20));
        AssertAngles(33, 6, camera.transform);
        Play(T(0, 410, 420, TouchPhase.Moved, 0, 100));
        AssertAngles(15, 6, camera.transform);
        Play(T(0, 410, 420, TouchPhase.Ended));
        EngineLoop.Frames(20);
        AssertAngles(25, 6, camera.transform);

        Play(T(0, 300, 300, TouchPhase.Began), T(1, 500, 300, TouchPhase.Began));
        Play(T(0, 280, 300, TouchPhase.Moved), T(1, 520, 300, TouchPhase.Moved));
        Assert.Equal(8f, body.m_CameraDistance, 3);
        Play(T(0, 280, 400, TouchPhase.Moved), T(1, 520, 400, TouchPhase.Moved));
        Assert.Equal(0.44f, body.m_ScreenY, 3);
        Play(T(0, 0, 1400, TouchPhase.Moved), T(1, 800, 1400, TouchPhase.Moved));
        Assert.Equal(4f, body.m_CameraDistance);
        Assert.Equal(-0.16f, body.m_ScreenY, 3);
        Play(T(0, 0, 1400, TouchPhase.Ended), T(1, 800, 1400, TouchPhase.Ended));
        EngineLoop.Frames(20);
        Assert.Equal(5f, body.m_CameraDistance);
        Assert.Equal(0.3f, body.m_ScreenY);
        Assert.Equal(0.5f, body.m_ScreenX);
        AssertAngles(25, 6, camera.transform);

        // On a desktop the left mouse button orbits and the wheel zooms.
        Input.SetMouseButton(0, true);
        Input.SetAxis("Mouse X", 1);
        Input.SetAxis("Mouse ScrollWheel", -0.5f);
        EngineLoop.Frame();
        Input.SetMouseButton(0, false);
        EngineLoop.Frames(20);
        AssertAngles(25, 9, camera.transform);
        Assert.Equal(10f, body.m_CameraDistance);

        EventSystem.SetPointerOverGameObject(0, true);
        Play(T(0, 400, 300, TouchPhase.Began));
        Play(T(0, 450, 300, TouchPhase.Moved, 50, 0));
        Play(T(0, 450, 300, TouchPhase.Ended));
        EngineLoop.Frames(20);
        AssertAngles(25, 9, camera.transform);
        Assert.Empty(EngineLoop.Errors);
    }

    // The map editor's camera ignores one finger; two fingers orbit by their midpoint and pinch,
    // and on release the pitch eases into [minY+25, maxY-10] (a pitch left below the horizon,
    // 350 as an euler angle, counts as -10 and comes up to 40) and the distance into
    // [minZoom+1, maxZoom-1].
    [Fact]
    public void EditorCameraTurnsAndZoomsWithTwoFingersOnly()
    {
        var camera = NewVirtualCamera<EditorCameraController>(45);
        CinemachineFramingTransposer body = Body(camera);
        Play(T(0, 300, 300, TouchPhase.Began));
        Play(T(0, 400, 300, TouchPhase.Moved, 100, 0));
        AssertAngles(45, 0, camera.transform);

        Play(T(0, 300, 300, TouchPhase.Stationary), T(1, 500, 300, TouchPhase.Began));
        Play(T(0, 310, 300, TouchPhase.Moved), T(1, 510, 300, TouchPhase.Moved));
        AssertAngles(45, 6, camera.transform);
        Play(T(0, 310, 310, TouchPhase.Moved), T(1, 510, 310, TouchPhase.Moved));
        AssertAngles(39, 6, camera.transform);
        Play(T(0, 210, 310, TouchPhase.Moved), T(1, 610, 310, TouchPhase.Moved));
        Assert.Equal(4f, body.m_CameraDistance);
        Play(T(0, 210, 310, TouchPhase.Ended), T(1, 610, 310, TouchPhase.Ended));
        EngineLoop.Frames(20);
        AssertAngles(40, 6, camera.transform);
        Assert.Equal(5f, body.m_CameraDistance);

        camera.transform.localEulerAngles = new Vector3(-10, 0, 0);
        body.m_CameraDistance = 20;
        Play(T(0, 300, 300, TouchPhase.Began), T(1, 500, 300, TouchPhase.Began));
        Play(T(0, 300, 300, TouchPhase.Ended), T(1, 500, 300, TouchPhase.Ended));
        EngineLoop.Frames(20);
        AssertAngles(40, 0, camera.transform);
        Assert.Equal(19f, body.m_CameraDistance);
    }

    // The model viewer's camera orbits its anchor with one finger, the pitch held in
    // [yMinLimit, yMaxLimit], and pinches within [MouseZoomMin, MouseZoomMax] of that anchor.
    [Fact]
    public void ModelCameraOrbitsAndZoomsWithinItsLimits()
    {
        GameObject anchor = new GameObject("Model");
        anchor.transform.position = new Vector3(0, 1, 2);
        GameObject go = new GameObject("Main Camera");
        go.SetActive(false);
        go.transform.position = new Vector3(0, 1, -8);
        CameraTouchControl camera = go.AddComponent<CameraTouchControl>();
        camera.target = anchor.transform;
        camera.yMinLimit = 10;
        camera.yMaxLimit = 60;
        go.SetActive(true);

        Play(T(0, 300, 300, TouchPhase.Began));
        Play(T(0, 350, 200, TouchPhase.Moved, 50, -100));
        Assert.Equal(20f, go.transform.eulerAngles.x, 2);
        Assert.Equal(10f, go.transform.eulerAngles.y, 2);
        Assert.Equal(10f, Vector3.Distance(go.transform.position, anchor.transform.position), 3);
        Play(T(0, 350, 500, TouchPhase.Moved, 0, 300));
        Assert.Equal(10f, go.transform.eulerAngles.x, 2);

        Play(T(0, 350, 500, TouchPhase.Stationary), T(1, 550, 500, TouchPhase.Began));
        Play(T(0, 350, 500, TouchPhase.Stationary), T(1, 650, 500, TouchPhase.Moved));
        Assert.Equal(5f, Vector3.Distance(go.transform.position, anchor.transform.position), 3);
        Play(T(0, 350, 500, TouchPhase.Stationary), T(1, 1050, 500, TouchPhase.Moved));
        Assert.Equal(5f, Vector3.Distance(go.transform.position, anchor.transform.position), 3);
        Play(T(0, 350, 500, TouchPhase.Stationary), T(1, 450, 500, TouchPhase.Moved));
        Assert.Equal(20f, Vector3.Distance(go.transform.position, anchor.transform.position), 3);
        Assert.Equal(10f, go.transform.eulerAngles.x, 2);
        Assert.Equal(10f, go.transform.eulerAngles.y, 2);
        Assert.Empty(EngineLoop.Errors);
    }

    // A horizontal drag that began on the stage turns its current model (right turns it one way,
    // left the other); touches before the press or after the release do nothing. The mouse-style
    // variant turns by the offset from the press point on each drag event.
    [Fact]
    public void DragsTurnTheCurrentModel()
    {
        RectTransform canvas = NewCanvas().AddComponent<RectTransform>();
        GameObject stage = new GameObject("Stage");
        DragSprite drag = stage.AddComponent<DragSprite>();
        drag.canvas = canvas;
        Transform first = new GameObject("LDH").transform;
        first.SetParent(stage.transform);
        float step = 300 * EngineLoop.FixedDeltaTime;
        PointerEventData press = new PointerEventData(EventSystem.current) { position = new Vector2(100, 100) };

        Play(T(0, 100, 100, TouchPhase.Began));
        Play(T(0, 200, 100, TouchPhase.Moved, 100, 0));
        Assert.Equal(0f, first.eulerAngles.y);
        drag.OnPointerDown(press);
        Play(T(0, 100, 100, TouchPhase.Began));
        Play(T(0, 200, 100, TouchPhase.Moved, 100, 0));
        Play(T(0, 250, 100, TouchPhase.Moved, 50, 0));
        Assert.Equal(360 - 2 * step, first.eulerAngles.y, 2);
        Play(T(0, 250, 100, TouchPhase.Stationary));
        Play(T(0, 150, 100, TouchPhase.Moved, -100, 0));
        Assert.Equal(360 - step, first.eulerAngles.y, 2);
        drag.OnPointerUp(press);
        Play(T(0, 50, 100, TouchPhase.Moved, -100, 0));
        Assert.Equal(360 - step, first.eulerAngles.y, 2);

        first.SetParent(null);
        Transform second = new GameObject("BCM").transform;
        second.SetParent(stage.transform);
        drag.OnPointerDown(press);
        Play(T(0, 100, 100, TouchPhase.Began));
        Play(T(0, 0, 100, TouchPhase.Moved, -100, 0));
        Assert.Equal(step, second.eulerAngles.y, 2);
        Assert.Equal(360 - step, first.eulerAngles.y, 2);

        DragSprite_ mouseDrag = new GameObject("Stage2").AddComponent<DragSprite_>();
        mouseDrag.canvas = canvas;
        Transform third = new GameObject("BOBO").transform;
        third.SetParent(mouseDrag.transform);
        mouseDrag.OnPointerDown(new PointerEventData(EventSystem.current) { position = new Vector2(300, 100) });
        mouseDrag.OnDrag(new PointerEventData(EventSystem.current) { position = new Vector2(200, 100) });
        mouseDrag.OnDrag(new PointerEventData(EventSystem.current) { position = new Vector2(200, 120) });
        mouseDrag.OnDrag(new PointerEventData(EventSystem.current) { position = new Vector2(400, 100) });
        Assert.Equal(6f, third.localEulerAngles.y, 2);
        Assert.Empty(EngineLoop.Errors);
    }

    // Taps on the character's head and body play their animations, then it looks around again;
    // every twelfth tap on the easter egg shows the flag, made only once.
    [Fact]
    public void TapsPlayAnimationsAndTheTwelfthTapShowsTheFlag()
    {
        GameObject canvas = NewCanvas();
        GameObject character = new GameObject("LDH");
        character.AddComponent<Animator>();
        character.AddComponent<BoxCharacterAnimator>();
        SpriteInteraction sprite = character.AddComponent<SpriteInteraction>();
        Animator animator = character.GetComponent<Animator>();
        EngineLoop.Frame();

        sprite.HandlerHead();
        Assert.Equal("head", animator.TriggerLog[animator.TriggerLog.Count - 1]);
        sprite.HandlerBody();
        Assert.Contains(animator.TriggerLog[animator.TriggerLog.Count - 1], new[] { "belly", "other" });
        int taps = animator.TriggerLog.Count;
        EngineLoop.Frames(12 * 45);
        Assert.Equal("look_around_idle", animator.TriggerLog[taps]);

        EasterEgg1 egg = new GameObject("Tree").AddComponent<EasterEgg1>();
        egg.flagPrefab = new GameObject("Flag");
        EngineLoop.Frame();
        for (int i = 0; i < 11; i++)
        {
            egg.HandlerClick();
        }
        Assert.Equal(0, egg.transform.childCount);
        egg.HandlerClick();
        Assert.Equal("Flag(Clone)", egg.transform.GetChild(0).name);
        Assert.Equal(" : ) ", canvas.GetComponentInChildren<ToastView>().content);
        for (int i = 0; i < 12; i++)
        {
            egg.HandlerClick();
        }
        Assert.Equal(1, egg.transform.childCount);
        Assert.Empty(EngineLoop.Errors);
    }
}
