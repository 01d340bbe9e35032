/*
 * Sends JSON requests to the game backend through UnityWebRequest coroutines and turns each reply
 * into a success or failure callback. GET and POST resolve relative paths against API.domain, can
 * show a loading view, and run _GET or _Post. When a request finishes, the view is destroyed and
 * HandleResponse parses the body, shows localized error toasts and calls back. Both requests read
 * the bearer token from UserManager at send time, with the host exception noted in _GET. Start
 * runs a background loop that warns whenever the device has no network.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using telteNia;

public class HttpRequest : SingletonTemplate<HttpRequest>
{

    /// <summary>
    /// Unity runs this as a coroutine on the singleton. After a one-second delay it checks
    /// reachability every ten seconds for as long as the object lives. When there is no network it
    /// shows text 156, with escaped "\n" sequences turned into real line breaks.
    /// </summary>
    IEnumerator Start()
    {
        WaitForSeconds wait = new WaitForSeconds(10);

        yield return new WaitForSeconds(1);

        while (true)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
                AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(156).Replace("\\n", "\n"), "Canvas");
            yield return wait;
        }
    }

    public void GET(string url, bool needLoading, Action<string> success = null, Action<string, string> failure = null)
    {
        // Any URL without "http" in it is treated as a backend path. For example, "/api/teltenia/user"
        // becomes API.domain followed by that path.
        if (url.IndexOf("http") == -1)
        {
            url = API.domain + url;
        }
        GameObject loadingView = null;
        if (needLoading)
        {
            loadingView = AlertViewManager.ShowLoadingView("Canvas");
        }

        // The loading view is destroyed before HandleResponse runs, so it is gone even when a
        // callback throws or changes the scene.
        StartCoroutine(_GET(url, (www) =>
        {
            if (needLoading) GameObject.Destroy(loadingView.gameObject);
            HandleResponse(www, success, failure);
        }));
    }

    public void POST(string url, JsonData formData, bool needLoading, Action<string> success = null, Action<string, string> failure = null)
    {
        if (url.IndexOf("http") == -1)
        {
            url = API.domain + url;
        }

        GameObject loadingView = null;
        if (needLoading)
        {
            loadingView = AlertViewManager.ShowLoadingView("Canvas");
        }

        StartCoroutine(_Post(url, formData, (www) =>
        {
            if (needLoading) GameObject.Destroy(loadingView.gameObject);
            HandleResponse(www, success, failure);
        }));
    }

    /// <summary>
    /// Error replies are expected as JSON with message, message_en and error_code fields. A missing
    /// field or an unparsable body throws into the catch block, which still reports the failure
    /// with toast 66 and an empty message. A non-JSON body on a successful reply also lands there
    /// and is passed to success unchanged.
    /// </summary>
    private void HandleResponse(UnityEngine.Networking.UnityWebRequest www, Action<string> success = null, Action<string, string> failure = null)
    {
        string text = www.downloadHandler.text;
        try
        {
            JsonData jsonData = JsonMapper.ToObject(text);
            if (www.isNetworkError || www.isHttpError)
            {
                // With no failure callback, an error reply is dropped without any toast.
                if (failure != null)
                {
                    if (jsonData != null)
                    {
                        AlertViewManager.ShowToast(SingletonTemplate<GameManager>.Instance.SelectLanguage == GameManager.Language.Chinese ? jsonData["message"].ToString() : jsonData["message_en"].ToString(), "Canvas");

                        Debug.Log(jsonData["error_code"].ToString());
                        Debug.Log("error: " + text);

                        // Only error_code 401 passes the server's Chinese message to failure and
                        // then sends the player to the welcome scene. Other codes pass a null
                        // message.
                        if (jsonData["error_code"].ToString() != "401")
                        {
                            failure(text, null);
                        }
                        else
                        {
                            failure(text, jsonData["message"].ToString());
                            GameSceneManager.LoadScene("welcome");
                        }
                    }
                    else
                    {
                        AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(66), "Canvas");
                        failure(text, string.Empty);
                    }
                }
            }
            else if (success != null)
            {
                success(text);
            }
        }
        catch (Exception e)
        {

            if (www.isNetworkError || www.isHttpError)
            {
                AlertViewManager.ShowToast(SingletonTemplate<LanguageManager>.Instance.Get(66), "Canvas");
                if (failure != null)
                {
                    failure(text, string.Empty);
                }
            }
            else if (success != null)
            {
                success(text);
            }

            Debug.Log(e);
        }
    }

    IEnumerator _GET(string url, Action<UnityWebRequest> Done)
    {
        Debug.Log(url);
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            string token = SingletonTemplate<UserManager>.Instance.token;
            // GET leaves out the bearer token for zendenix_api_domain. POST sends it to every host
            // whenever a token is set.
            if (!string.IsNullOrEmpty(token) && !url.Contains(API.zendenix_api_domain))
            {
                www.SetRequestHeader("Authorization", "Bearer " + token);
            }
            www.timeout = 60;
            yield return www.SendWebRequest();
            Done(www);
        }
    }

    IEnumerator _Post(string url, JsonData formData, Action<UnityWebRequest> Done)
    {
        Debug.Log(url);
        using (UnityWebRequest www = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST))
        {
            // A null formData sends a POST with no body but still declares a JSON content type.
            if (formData != null)
            {
                byte[] data = new System.Text.UTF8Encoding().GetBytes(formData.ToJson());
                www.uploadHandler = new UploadHandlerRaw(data);
            }

            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");

            string token = SingletonTemplate<UserManager>.Instance.token;
            if (!string.IsNullOrEmpty(token))
            {
                www.SetRequestHeader("Authorization", "Bearer " + token);
            }
            // Requests give up after 60 seconds. A timeout comes back as a network error and takes
            // the failure path.
            www.timeout = 60;
            yield return www.SendWebRequest();
            Done(www);

        }
    }
}
