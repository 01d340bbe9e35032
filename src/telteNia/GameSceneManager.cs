/*
 * Changes scenes through a black Fader and passes objects between scenes in a static dictionary
 * keyed by scene name. LoadScene stores the object under the target scene's name. The new scene
 * reads it back with GetCurrentSceneObject, which looks up the active scene's name. LoadSceneSync
 * goes through the "loading" scene after saving the real target in nextLoadSceneName, which
 * LoadingScene reads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace telteNia
{
    public class GameSceneManager : MonoBehaviour
    {
        public static string nextLoadSceneName = null;

        private static Dictionary<string, object> sceneBridge = new Dictionary<string, object>();

        public static object GetObjectWithSceneBridgeKey(string key)
        {
            if (sceneBridge.ContainsKey(key))
            {
                return sceneBridge[key];
            }

            return null;
        }

        public static void setObjectWithSceneBridgeKey(string key, object obj)
        {
            sceneBridge[key] = obj;
        }

        public static void LoadScene(string scene, object obj = null)
        {
            SingletonTemplate<AudioManager>.Instance.SwithcBgm(scene);
            // A null obj leaves any earlier entry for that scene in place until RemoveSceneObject
            // clears it.
            if (obj != null)
            {
                setObjectWithSceneBridgeKey(scene, obj);
            }
            Fade(scene);
        }

        public static void LoadSceneSync(string scene)
        {
            SingletonTemplate<AudioManager>.Instance.SwithcBgm(scene);
            nextLoadSceneName = scene;
            Fade("loading");
        }

        public static object GetCurrentSceneObject()
        {
            return GetObjectWithSceneBridgeKey(SceneManager.GetActiveScene().name);
        }

        public static void RemoveSceneObject()
        {
            sceneBridge.Remove(SceneManager.GetActiveScene().name);
        }
        public static void Fade(string scene)
        {
            GameObject gobj = new GameObject();

            gobj.name = "Fader";
            gobj.AddComponent<Fader>();

            Fader fader = gobj.GetComponent<Fader>();

            fader.fadeDamp = 5.0f;
            fader.fadeScene = scene;
            fader.fadeColor = Color.black;
            // Setting start hands the scene change to the Fader; this method does not load the
            // scene itself.
            fader.start = true;
        }

        public void LoadNewSceneSync(string sceneName)
        {
            LoadSceneSync(sceneName);
        }

        public void OpenUrl(string url)
        {
            Application.OpenURL(url);
        }
    }
}
