/*
 * Drives a phone-binding form: a valid number requests a captcha, the reply decides whether the
 * password row appears, and the captcha button then counts down. Binding runs CheckInputLegal,
 * posts captcha, number and password, marks the user as bound and opens a success alert.
 * GetCAPTCHA must succeed first, because it sets isGotCaptcha and isHasPassWord, which the later
 * steps read.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;
using UnityEngine.Events;
using System.Text.RegularExpressions;
using System;

public class BindingViewController : MonoBehaviour {

    public InputField accountInputField, passwordInputField, captchaInputField;
    public GameObject accountError, passwordError, captchaError;
    public Button captchaButton;
    public Text accountErrorText, passwordErrorText, captchaErrorText;
    public Text captchaButtonText;
    public GameObject passwordGameObject;

    public Toggle vellelorServiceToggle;
    public Action LoginSuccess;
    public Button bindingButton;

    public GameObject bindingSuccessViewPrefab;

    /// <summary>
    /// Set from the captcha reply by IsHasPassWord; when true, CheckInputLegal skips the password
    /// rules and the success alert uses another text.
    /// </summary>
    bool isHasPassWord;

    /// <summary>
    /// Seconds shown on the captcha button; captchaCooling counts it down and puts it back to 60 at
    /// the end.
    /// </summary>
    int coolingCount = 60;
    bool isGotCaptcha = false;

    private void Start()
    {
        passwordGameObject.SetActive(false);
        this.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(726, 570);
    }

    /// <summary>
    /// Returns false at the first failing rule, after showing a toast for it: phone empty, not 11
    /// characters, wrong pattern, no captcha requested, captcha not starting with six digits,
    /// password rules when the account has none, service toggle off. A 10-digit number, for
    /// example, stops at the length check.
    /// </summary>
    bool CheckInputLegal()
    {

        // check  non empty
        if (accountInputField.text.Length == 0)
        {
            AlertViewManager.ShowToast(LanguageManager.Instance.Get(123));
            return false;
        }
        // check the length is 11
        if (accountInputField.text.Length != 11)
        {
            AlertViewManager.ShowToast(LanguageManager.Instance.Get(122));
            return false;
        }

        // With exactly 11 characters already ensured, a leading 1 followed by ten digits means the
        // whole input is digits starting with 1.
        string strRegex1 = "^[1]+\\d{10}";
        Regex r1 = new Regex(strRegex1);
        bool isDigistal = r1.IsMatch(accountInputField.text);
        // check is digistal 
        if (!isDigistal)
        {
            AlertViewManager.ShowToast(LanguageManager.Instance.Get(124));
            return false;
        }
        if (!isGotCaptcha)
        {
            AlertViewManager.ShowToast(LanguageManager.Instance.Get(162));
            return false;
        }



        // Anchored only at the start, so the captcha text must begin with six digits.
        string strRegex2 = "^\\d{6}";
        Regex r2 = new Regex(strRegex2);
        isDigistal = r2.IsMatch(captchaInputField.text);
        // check is digistal 
        if (!isDigistal)
        {
            AlertViewManager.ShowToast(LanguageManager.Instance.Get(125));
            return false;
        }

        // check the password field
        if (!isHasPassWord && passwordInputField.text.Length == 0)
        {
            AlertViewManager.ShowToast(LanguageManager.Instance.Get(126));
            return false;
        }
        // check the length is ge 6
        if (!isHasPassWord && passwordInputField.text.Length < 6)
        {
            AlertViewManager.ShowToast(LanguageManager.Instance.Get(127));
            return false;
        }
        // check the length is le 20
        if (!isHasPassWord && passwordInputField.text.Length > 20)
        {
            AlertViewManager.ShowToast(LanguageManager.Instance.Get(128));
            return false;
        }

        // Check Capital letters, lowercase letters, and numbers
        string strRegex = "^[A-Za-z0-9]{6,20}$";

        // Create a Regex  
        Regex r = new Regex(strRegex);
        bool isAlphanumeric = r.IsMatch(passwordInputField.text);
        if (!isHasPassWord && !isAlphanumeric)
        {
            AlertViewManager.ShowToast(LanguageManager.Instance.Get(129));
            return false;
        }

        if (!vellelorServiceToggle.isOn)
        {
            AlertViewManager.ShowToast(LanguageManager.Instance.Get(130));
            return false;
        }

        //  set none error
        accountError.SetActive(false);
        passwordError.SetActive(false);
        accountErrorText.text = "";
        passwordErrorText.text = "";

        return true;
    }

    /// <summary>
    /// Gives live length hints only, 11 characters for the account and 6 to 20 for the password,
    /// without toasts; the pattern checks wait for CheckInputLegal.
    /// </summary>
    public void InputValueChange(InputField inputField)
    {
        if (inputField == accountInputField)
        {
            if (accountInputField.text.Length != 11)
            {
                accountErrorText.text = LanguageManager.Instance.Get(122);
                //  set error
                accountError.SetActive(true);
            }
            else
            {
                accountErrorText.text = "";
                accountError.SetActive(false);
            }
        }
        if (inputField == passwordInputField)
        {
            if (passwordInputField.text.Length < 6)
            {
                passwordErrorText.text = LanguageManager.Instance.Get(127);
                //  set error
                passwordError.SetActive(true);
            }
            else if (passwordInputField.text.Length > 20)
            {
                passwordErrorText.text = LanguageManager.Instance.Get(128);
                //  set error
                passwordError.SetActive(true);
            }
            else
            {
                passwordErrorText.text = "";
                passwordError.SetActive(false);
            }
        }
    }

    public void GetCAPTCHA()
    {
        string strRegex1 = "^[1]+\\d{10}";
        Regex r1 = new Regex(strRegex1);
        bool isDigistal = r1.IsMatch(accountInputField.text);
        // check is digistal 
        if (!isDigistal)
        {
            AlertViewManager.ShowToast(LanguageManager.Instance.Get(124));
            return;
        }

        JsonData requestData = new JsonData();
        requestData["phoneNumber"] = accountInputField.text;

        // On success the hasPassword flag shows or hides the password row and the countdown
        // starts; on failure only the server message is toasted and isGotCaptcha keeps its value.
        HttpRequest.Instance.POST("/api/teltenia/captchas", requestData, true, (string text) =>
        {
            if (!IsHasPassWord(text))
            {
                SetPasswordInputFieldVisible(true);
            }
            else
            {
                SetPasswordInputFieldVisible(false);

            }
            AlertViewManager.ShowToast(LanguageManager.Instance.Get(131));
            // The first tick comes after one second, then one per second, and captchaCooling stops
            // itself. A second reply keeps to the one countdown.
            CancelInvoke("captchaCooling");
            InvokeRepeating("captchaCooling", 1, 1f);
            isGotCaptcha = true;
            return;
        }, (string error, string message) =>
        {
            AlertViewManager.ShowToast(message);
        });
    }

    /// <summary>
    /// The password text is sent even when its row is hidden.
    /// </summary>
    public void Binding()
    {
        if (!CheckInputLegal())
        {
            return;
        }

        // Disabled so a second tap cannot post twice; only the error callback enables it again,
        // since success closes the popup.
        this.bindingButton.interactable = false;
        JsonData requestData = new JsonData();
        requestData["captcha"] = captchaInputField.text;
        requestData["phoneNumber"] = accountInputField.text;
        requestData["password"] = passwordInputField.text;

        HttpRequest.Instance.POST("/api/teltenia/users/bind/phone", requestData, true, (string text) =>
        {
            //  set memory info
            UserManager.Instance.isBound = true;

            // The isBound flag set above makes UserInfoView.Start choose its quit label and action
            // from then on.
            AlertViewManager.ShowToast(LanguageManager.Instance.Get(79));
            GetComponentInParent<PopAnimation>().close();
            showSuccessView();
            return;
        }, (error, message) =>
        {
            AlertViewManager.ShowToast(message);
            this.bindingButton.interactable = true;
        });
    }

    /// <summary>
    /// Opens a new alert with the success prefab; its Desc text depends on isHasPassWord, and its
    /// Button closes that alert's popup.
    /// </summary>
    private void showSuccessView()
    {
        AlertViewManager.ShowAlertView(LanguageManager.Instance.Get(92),false).SetContentView(bindingSuccessViewPrefab, (obj) =>
        {
            string text = "";
            if (isHasPassWord)
            {
                text = LanguageManager.Instance.Get(166);
            }
            else
            {
                text = LanguageManager.Instance.Get(79);

            }

            obj.transform.Find("Desc").GetComponent<Text>().text = text;
            // add button 
            obj.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
            {
                obj.GetComponentInParent<PopAnimation>().close();
            });
        });
    }

    public void userShouldKnow() {
        Application.OpenURL("https://static-platform.example/agreements/user_agreement.html");
    }

    /// <summary>
    /// Switches between plain and masked text; turning the object off and on makes the new content
    /// type show at once.
    /// </summary>
    public void SwitchPasswordContentType(bool show)
    {
        passwordInputField.contentType = show ? InputField.ContentType.Standard : InputField.ContentType.Password;


        // refresh
        passwordInputField.gameObject.SetActive(false);
        passwordInputField.gameObject.SetActive(true);
    }

    /// <summary>
    /// Ticked once a second by the InvokeRepeating in GetCAPTCHA. Starting at 60, ticks 1 to 61
    /// show 60 down to 0 with the button disabled; tick 62, about 62 seconds after the reply,
    /// restores the label, enables the button and resets the count.
    /// </summary>
    public void captchaCooling()
    {
        if (coolingCount >= 0)
        {
            captchaButtonText.text = coolingCount.ToString() ;
            coolingCount--;
            captchaButton.interactable = false; 
        }
        else {
            captchaButtonText.text = LanguageManager.Instance.Get(119);
            // With no name given, this stops every Invoke on this component.
            CancelInvoke();
            captchaButton.interactable = true; 
            coolingCount = 60;
        }
    }

    /// <summary>
    /// Compares the hasPassword value's JSON text with "true", so only a JSON boolean true counts;
    /// the result is also kept in isHasPassWord.
    /// </summary>
    public bool IsHasPassWord(string replyJson)
    {
        JsonData jsonData = JsonMapper.ToObject(replyJson);
        if (jsonData["hasPassword"].ToJson() == "true")
        {
            isHasPassWord = true;
            return true;
        }
        else
        {
            isHasPassWord = false;
            return false;

        }
    }
    /// <summary>
    /// Shows the row at 726 by 740 or hides it at 726 by 570, the size Start uses, and gives the
    /// parent AlertView the same height.
    /// </summary>
    public void SetPasswordInputFieldVisible(bool visible)
    {
        if (visible)
        {
            passwordGameObject.SetActive(true);
            this.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(726, 740);
            GetComponentInParent<AlertView>().SetupContentViewHeight(740);
        }
        else
        {
            passwordGameObject.SetActive(false);
            this.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(726, 570);
            // set size 
            GetComponentInParent<AlertView>().SetupContentViewHeight(570);

        }

    }

    public class LoginRequestModel
    {
        public string username;
        public string password;
    }
}
