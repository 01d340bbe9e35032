/*
 * Keeps the user's details: the debug flag, name and token are stored in PlayerPrefs, while UID,
 * head image and bound state are in-memory fields.
 */
using telteNia;

/// <summary>
/// 用户信息管理类
/// </summary>
public class UserManager : SingletonTemplate<UserManager>
{
    /// <summary>
    /// 是否跳转至Debug（0/1）默认值为0
    /// </summary>
    public bool OpenDebug
    {
        // An unset key reads as 0, so OpenDebug is false until it is set.
        get { return (UnityEngine.PlayerPrefs.GetInt("OpenDebug") == 0 ? false : true); }

        set { UnityEngine.PlayerPrefs.SetInt("OpenDebug", (value == false ? 0 : 1)); }
    }

    /// <summary>
    /// 用户昵称
    /// </summary>
    public string username
    {
        get
        {
            string _username = UnityEngine.PlayerPrefs.GetString("username");
            string un = string.Empty;
            // The stored name holds per-language parts separated by '-', and the part is chosen by
            // GameManager.LanguageIndex; e.g. 'A-B' gives 'B' at index 1, and a name with no '-'
            // after its first character returns an empty string.
            if (_username.IndexOf('-') > 0)
            {
                un = _username.Split('-')[GameManager.Instance.LanguageIndex];
            }
            return un;
        }

        set { UnityEngine.PlayerPrefs.SetString("username", value); }
    }
    public string UID;

    public int headImg = 21000;

    public bool isBound = false;

    /// <summary>
    /// 用户启动的Token
    /// </summary>
    public string token
    {
        get { return UnityEngine.PlayerPrefs.GetString("token"); }

        set { UnityEngine.PlayerPrefs.SetString("token", value); }
    }

    /// <summary>
    /// Deletes the stored name and token, leaves OpenDebug in place, and resets
    /// GameController.gameSpeed to 1.
    /// </summary>
    public void DestoryUser()
    {
        UnityEngine.PlayerPrefs.DeleteKey("username");
        UnityEngine.PlayerPrefs.DeleteKey("token");
        GameController.gameSpeed = 1f;
    }
}
