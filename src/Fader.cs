using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scene transition: covers the screen with fadeColor (fade out), then loads fadeScene, then
/// uncovers it (fade in) and destroys itself. Nothing happens until start is set; from then on the
/// object is kept across the scene load so the fade in runs in the new scene.
/// With isAsync the scene is not loaded here: the owner (LoadingScene) loads it and listens to
/// FadeOutFinish to know when the screen is covered.
/// </summary>
public class Fader : MonoBehaviour
{
    /// <summary>
    /// Speed of the fade; each frame alpha moves fadeDamp * deltaTime of the way to its target.
    /// </summary>
    public float fadeDamp = 0.0f;

    public string fadeScene;

    /// <summary>
    /// 0 clear .. 1 fully covered.
    /// </summary>
    public float alpha = 0.0f;

    public Color fadeColor = Color.black;

    public bool start = false;

    /// <summary>
    /// False while covering the screen, true once covered and uncovering.
    /// </summary>
    public bool isFadeIn = false;

    public bool isAsync = false;

    /// <summary>
    /// Raised once, when the screen is fully covered (after the scene load when not isAsync).
    /// </summary>
    public event EventHandler FadeOutFinish;

    private Image fadeImage;

    private bool kept = false;

    void Start()
    {
        // 全屏遮罩: a canvas above every other UI with one image of fadeColor.
        Canvas canvas = gameObject.GetComponent<Canvas>();
        if (canvas == null)
        {
            canvas = gameObject.AddComponent<Canvas>();
        }
        canvas.sortingOrder = 1000;
        fadeImage = gameObject.AddComponent<Image>();
        UpdateColor();
    }

    void Update()
    {
        if (!start)
        {
            return;
        }
        // Kept only once started, so a fader that never starts goes with its scene.
        if (!kept)
        {
            kept = true;
            DontDestroyOnLoad(gameObject);
        }

        if (!isFadeIn)
        {
            alpha = Mathf.Lerp(alpha, 1.0f, fadeDamp * Time.deltaTime);
            if (alpha >= 0.99f)
            {
                alpha = 1.0f;
                isFadeIn = true;
                UpdateColor();
                if (!isAsync)
                {
                    SceneManager.LoadScene(fadeScene);
                }
                if (FadeOutFinish != null)
                {
                    FadeOutFinish(this, EventArgs.Empty);
                }
                return;
            }
        }
        else
        {
            alpha = Mathf.Lerp(alpha, 0.0f, fadeDamp * Time.deltaTime);
            if (alpha <= 0.01f)
            {
                alpha = 0.0f;
                start = false;
                UpdateColor();
                Destroy(gameObject);
                return;
            }
        }
        UpdateColor();
    }

    void UpdateColor()
    {
        if (fadeImage == null)
        {
            return;
        }
        Color color = fadeColor;
        color.a = alpha;
        fadeImage.color = color;
        // Clicks are caught while the screen is (partly) covered.
        fadeImage.raycastTarget = alpha > 0.0f;
    }
}
