/*
 * Gives scene-wide lazy access to the shop's singleton manager, scene objects and UI texts, so
 * cells can reach them without inspector links. Each property searches the scene the first time it
 * is read, by type or by GameObject name, and caches the result in its backing field. Later reads
 * return the cache until it is null again. Unity's overloaded null check also treats a destroyed
 * object as null, so a cached reference to a destroyed object is searched for again on the next
 * read. OnDestroy clears the static instance and the caches so that a reloaded scene finds fresh
 * objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopSceneManager : MonoBehaviour
{
    private static ShopSceneManager _Instance;

    public static ShopSceneManager Instance
    {
        get{
            // FindObjectOfType returns the first active instance found, or null when none exists;
            // in that case the search repeats on every read.
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<ShopSceneManager>();
            }
            return _Instance;
        }
    }

    private nShopScene m_shopScene;

    public nShopScene shopScene
    {
        get{
            if (m_shopScene == null)
            {
                m_shopScene = FindObjectOfType<nShopScene>();
            }
            return m_shopScene;
        }
    }
    private GameObject m_skinContent;

    public GameObject skinContent
    {
        get{
            if (m_skinContent == null)
            {
                m_skinContent = GameObject.Find("SkinContent");
            }
            return m_skinContent;
        }
    }
    private SkinHeadContent m_skinContentManager;

    public SkinHeadContent skinContentManager
    {
        get{
            if (m_skinContentManager == null)
            {
                m_skinContentManager = FindObjectOfType<SkinHeadContent>();
            }
            return m_skinContentManager;
        }
    }
    private SpriteHeadContent m_spriteContentManager;

    public SpriteHeadContent spriteContentManager
    {
        get{
            if (m_spriteContentManager == null)
            {
                m_spriteContentManager = FindObjectOfType<SpriteHeadContent>();
            }
            return m_spriteContentManager;
        }
    }
    private Coin m_coin;

    public Coin coin
    {
        get{
            if (m_coin == null)
            {
                m_coin = FindObjectOfType<Coin>();
            }
            return m_coin;
        }
    }

    private Diamond m_diamon;

    public Diamond diamond
    {
        get{
            if (m_diamon == null)
            {
                m_diamon = FindObjectOfType<Diamond>();
            }
            return m_diamon;
        }
    }
    private Text m_skinName;

    public Text skinName
    {
        get
        {
            if (m_skinName == null)
            {
                // Find matches by exact name among active objects. If none is found, the
                // GetComponent call on the null result throws instead of caching.
                m_skinName = GameObject.Find("skin_name").GetComponent<Text>();
            }
            return m_skinName;
        }
    }
    private Text m_skinIntroduceContent;

    public Text skinIntroduceContent
    {
        get
        {
            if (m_skinIntroduceContent == null)
            {
                m_skinIntroduceContent = GameObject.Find("skin_introduceContent").GetComponent<Text>();
            }
            return m_skinIntroduceContent;
        }
    }
    private Text m_skinGetWayContent;

    public Text skinGetWayContent
    {
        get
        {
            if (m_skinGetWayContent == null)
            {
                m_skinGetWayContent = GameObject.Find("skin_getWayContent").GetComponent<Text>();
            }
            return m_skinGetWayContent;
        }
    }

    void OnDestroy()
    {
        // Clearing the static field lets the next scene's manager be found instead of keeping a
        // reference to this destroyed one.
        _Instance = null;
        m_shopScene = null;
        m_skinContent = null;
        m_skinContentManager = null;
        m_spriteContentManager = null;
        m_coin = null;
        m_skinName = null;
        m_skinIntroduceContent = null;
        m_skinGetWayContent = null;
    }
}
