/*
 * Gives lazy access to one scene-wide instance of itself and to the avatar select and avatar
 * sprite controllers, each found with FindObjectOfType on first use and then cached.
 */
using UnityEngine;

/// <summary>
/// 单例使用
/// </summary>
public class LobbySceneManager : MonoBehaviour
{
    //单例变量
    private static LobbySceneManager _Instance;
    public static LobbySceneManager Instance
    {
        get
        {
            //首先检测有没有，如果有，就直接返回
            //如果没有，就在场景中查找
            if (ReferenceEquals(_Instance, null))
            {
                _Instance = GameObject.FindObjectOfType<LobbySceneManager>();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// 头像选择控制
    /// </summary>
    private AvatarSelectViewController m_avatarSelectViewController;
    public AvatarSelectViewController avatarSelectViewController
    {
        get
        {
            if (ReferenceEquals(m_avatarSelectViewController, null))
            {
                m_avatarSelectViewController = GameObject.FindObjectOfType<AvatarSelectViewController>();
            }
            return m_avatarSelectViewController;
        }
    }

    /// <summary>
    /// 头像srpte
    /// </summary>
    private LobbyAvatarController m_avatarSpriteController;
    public LobbyAvatarController avatarSpriteController
    {
        get
        {
            if (ReferenceEquals(m_avatarSpriteController, null))
            {
                m_avatarSpriteController = GameObject.FindObjectOfType<LobbyAvatarController>();
            }
            return m_avatarSpriteController;
        }
    }
}
