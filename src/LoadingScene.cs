/*
 * Shows a counting percentage while the scene named in GameSceneManager.nextLoadSceneName loads in
 * the background, then lets it activate at 100.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using telteNia;

public class LoadingScene : MonoBehaviour
{

    public Text loadingValueLabel;

    private Fader scr;

    private AsyncOperation ao;

    private void Start()
    {
        GameObject gobj = new GameObject();

        gobj.name = "Fader";
        gobj.AddComponent<Fader>();

        this.scr = gobj.GetComponent<Fader>();

        this.scr.fadeDamp = 5.0f;
        this.scr.fadeColor = Color.black;
        this.scr.isAsync = true;

        StartCoroutine(AsynchronousLoad(GameSceneManager.nextLoadSceneName));
    }

    IEnumerator AsynchronousLoad(string scene)
    {
        int displayProgress = 0;
        int toProgress = 0;
        ao = SceneManager.LoadSceneAsync(scene);
        // While activation is held back, Unity stops reporting progress at 0.9. That is why the
        // first loop ends there and the count is finished to 100 by hand.
        ao.allowSceneActivation = false;

        while (ao.progress < 0.9f)
        {
            toProgress = (int)(ao.progress * 100);
            // The label moves up one point per frame toward the real value. For example, a jump
            // from 0 to 0.45 shows 1% through 45% over 45 frames.
            while (displayProgress < toProgress)
            {
                ++displayProgress;
                SetLoadingPercentage(displayProgress);
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }

        toProgress = 100;
        while (displayProgress < toProgress)
        {
            ++displayProgress;
            SetLoadingPercentage(displayProgress);
            yield return new WaitForEndOfFrame();
        }

        ao.allowSceneActivation = true;
    }

    private void SetLoadingPercentage(float value)
    {
        loadingValueLabel.text = value + "%";
    }

    private void FadeOutFinish(object sender, System.EventArgs e)
    {
        scr.FadeOutFinish -= FadeOutFinish;
        ao.allowSceneActivation = true;
    }
}
