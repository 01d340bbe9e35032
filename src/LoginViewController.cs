/*
 * Validates a phone-number and password form, then posts both as JSON to the login endpoint; on
 * success it shows a toast, stores the returned token in UserManager and asks GameManager for user
 * info. Failed checks and request errors become toasts. The login button is disabled for the
 * request and re-enabled only on error.
 */
using DG.Tweening;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoginViewController : MonoBehaviour
{
    public InputField accountInputField;

    public InputField passwordInputField;

    public GameObject accountError;

    public GameObject passwordError;

    public Text accountErrorText;

    public Text passwordErrorText;

    public System.Action LoginSuccess;
    public Button                loginButton;
    // Use this for initialization
    IEnumerator Start()
    {
        // Start runs as a coroutine, so focusing the account field waits half a second after the
        // component starts.
        yield return new WaitForSeconds(0.5f);
        accountInputField.ActivateInputField();
    }

    /// <summary>
    /// Checks stop at the first failure, in this order: empty account, empty password, account
    /// length not 11, then the pattern; e.g. an empty account with an empty password shows only the
    /// account toast.
    /// </summary>
    private bool CheckInputLegal()
    {
        if (accountInputField.text.Length == 0)
        {
            AlertViewManager.ShowToast(LanguageManager.Instance.Get(123));
            return false;
        }

        if (passwordInputField.text.Length == 0)
        {
            AlertViewManager.ShowToast(LanguageManager.Instance.Get(126));
            return false;
        }


        if (accountInputField.text.Length != 11)
        {
            AlertViewManager.ShowToast(LanguageManager.Instance.Get(122));

            return false;
        }



        accountError.SetActive(false);
        passwordError.SetActive(false);
        accountErrorText.text  = string.Empty;   //如果输入框不为空，错误信息清空
        passwordErrorText.text = string.Empty;


        // With the length already fixed at 11, this unanchored pattern still demands a leading 1
        // followed by ten digits; e.g. 10000000000 passes and 20000000000 fails.
        if (!System.Text.RegularExpressions.Regex.IsMatch(accountInputField.text, @"^[1]+\d{10}"))
        {
            AlertViewManager.ShowToast(LanguageManager.Instance.Get(124));
            return false;
        }

        return true;
    }

    public void Login()
    {
        if (!CheckInputLegal()) return;
        loginButton.interactable = false;
        JsonData postdata        = new JsonData();
        postdata["phoneNumber"] = accountInputField.text.ToString();
        postdata["password"] = passwordInputField.text.ToString();
        HttpRequest.Instance.POST("/api/teltenia/users/login", postdata, true,
            (text) => {
                AlertViewManager.ShowToast(LanguageManager.Instance.Get(80));
                LoginFinish(text);
            }, (error,message) =>
            {
                AlertViewManager.ShowToast(message);
                loginButton.interactable = true;
            }
        );
    }

    private void LoginFinish(string text)
    {
        // Reads the token field from the response JSON and stores it before GetUserInfo runs.
        SingletonTemplate<UserManager>.Instance.token = JsonMapper.ToObject(text)["token"].ToString();
        SingletonTemplate<GameManager>.Instance.GetUserInfo();
    }

    public void Other()
    {
    }

    public class LoginRequestModel
    {
        public string username;
        public string password;
    }

    public void SwitchPasswordContentType(bool show)
    {
        passwordInputField.contentType = show
            ? InputField.ContentType.Standard
            : InputField.ContentType.Password;
        // Deactivating and reactivating the object after changing contentType re-runs its enable
        // handling, so the new masking applies to the text already shown.
        passwordInputField.gameObject.SetActive(false);
        passwordInputField.gameObject.SetActive(true);
    }
}
