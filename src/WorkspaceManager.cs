/*
 * Acts as the scene's lookup point for shared UI and game components. Each property finds its
 * target on first access, caches it, and returns the cache afterwards. Start seeds the block ID
 * counter and links the GameController to the start button. OnDestroy clears the static instance
 * and most caches, so a later scene's manager is looked up anew.
 */
using UnityEngine;

public class WorkspaceManager : MonoBehaviour
{
    private static WorkspaceManager _Instance;

    /// <summary>
    /// the principal of entire Program
    /// </summary>
    public static WorkspaceManager Instance
    {
        get
        {
            // The first access searches the scene. The result stays in the static field until
            // OnDestroy clears it.
            return _Instance ?? (_Instance = FindObjectOfType<WorkspaceManager>());
        }
    }
    
    private Transform m_blocklyRootCanvasTrans;
    public Transform BlocklyRootCanvasTrans
    {
        get
        {
            // Transform.Find looks only below this object, so BlocklyRootCanvas must be a child of
            // the manager.
            return m_blocklyRootCanvasTrans ??
                   (m_blocklyRootCanvasTrans = this.transform.Find("BlocklyRootCanvas"));
        }
    }

    private RectTransform m_blocklyRootCanvasRect;
    public RectTransform BlocklyRootCanvasRect
    {
        get
        {
            return m_blocklyRootCanvasRect ??
                   (m_blocklyRootCanvasRect = BlocklyRootCanvasTrans.GetComponent<RectTransform>());
        }
    }

    private Canvas m_blocklyRootCanvasCanvas;
    public Canvas BlocklyRootCanvasCanvas
    {
        get
        {
            return m_blocklyRootCanvasCanvas ??
                   (m_blocklyRootCanvasCanvas = BlocklyRootCanvasTrans.GetComponent<Canvas>());
        }
    }

    private start_btn m_start_btn;
    public start_btn start_btn
    {
        get
        {
            return m_start_btn ?? (m_start_btn = FindObjectOfType<start_btn>());
        }
    }

    private BlockUsed m_blockUsed;
    public BlockUsed BlockUsed
    {
        get
        {
            return m_blockUsed ?? (m_blockUsed = FindObjectOfType<BlockUsed>());
        }
    }

    private GameController m_gameController;
    public GameController GameController
    {
        get
        {
            return m_gameController ?? (m_gameController = FindObjectOfType<GameController>());
        }
    }

    private ToolboxContainer m_toolboxContainer;
    public ToolboxContainer ToolboxContainer
    {
        get
        {
            return m_toolboxContainer ?? (m_toolboxContainer = FindObjectOfType<ToolboxContainer>());
        }
    }

    private ScrollDragHandler m_scrollDragHandler;
    public ScrollDragHandler ScrollDragHandler
    {
        get
        {
            return m_scrollDragHandler ?? (m_scrollDragHandler = FindObjectOfType<ScrollDragHandler>());
        }
    }

    private Camera m_UICamera;
    public Camera UICamera
    {
        get
        {
            // An object named UICamera with a Camera component must exist when this is first read.
            return m_UICamera ?? (m_UICamera = GameObject.Find("UICamera").GetComponent<Camera>());
        }
    }

    private MainPanelContainer m_mainPanelContainer;
    public MainPanelContainer MainPanelContainer
    {
        get
        {
            return m_mainPanelContainer ?? (m_mainPanelContainer = FindObjectOfType<MainPanelContainer>());
        }
    }

    private GameRecordController m_gameRecordController;
    public GameRecordController GameRecordController
    {
        get
        {
            return m_gameRecordController ?? (m_gameRecordController = FindObjectOfType<GameRecordController>());
        }
    }

    private BlockDataController m_blockDataController;
    public BlockDataController BlockDataController
    {
        get
        {
            return m_blockDataController ?? (m_blockDataController = FindObjectOfType<BlockDataController>());
        }
    }

    private ButtonPanel m_buttonPanel;
    public ButtonPanel ButtonPanel
    {
        get
        {
            return m_buttonPanel ?? (m_buttonPanel = FindObjectOfType<ButtonPanel>());
        }
    }

    private telteNiaAudioController m_telteNiaAudioController;
    public telteNiaAudioController telteNiaAudioController
    {
        get
        {
            return m_telteNiaAudioController ?? (m_telteNiaAudioController = FindObjectOfType<telteNiaAudioController>());
        }
    }

    public GameObject CharactorPrefab;
    public GameObject ButtonSure;

    private int m_blockID = 0;
    /// <summary>
    /// Each read increments the counter before returning it, so every read yields a new ID, even
    /// one taken only for logging.
    /// </summary>
    public int BlockID
    {
        get
        {
            m_blockID++;
            return m_blockID;
        }
    }

    public GuideManager guideManager;

    public telteNiaTaskPanel TaskPanel;

    public float startTime = -1;

    void Start()
    {
        // The seed is the current month, day, hour, minute and second written as ten digits and
        // parsed as an integer. A leading zero is dropped, and because the month is at most 12 the
        // value stays below int.MaxValue (2147483647).
        m_blockID = int.Parse(string.Format("{0:MMddHHmmss}",System.DateTime.Now));
        if(this.start_btn != null)
        {
            // GameController receives the start button as its blocklyController only when a
            // start_btn exists in the scene.
            GameController.blocklyController = WorkspaceManager.Instance.start_btn;
        }
    }

    void OnDestroy()
    {
        // Clearing _Instance makes the next Instance read search the scene again instead of
        // returning this destroyed object.
        _Instance = null;
        m_blocklyRootCanvasTrans = null;
        m_start_btn = null;
        m_blocklyRootCanvasRect = null;
        m_blockUsed = null;
        m_gameController = null;
        m_toolboxContainer = null;
        m_scrollDragHandler = null;
        m_UICamera = null;
        m_mainPanelContainer = null;
        m_blockDataController = null;
        m_buttonPanel = null;
    }

}
