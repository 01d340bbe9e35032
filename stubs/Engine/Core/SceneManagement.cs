// Stand-in for the game engine's SceneManager and Scene (UnityEngine.SceneManagement). Scene contents
// are engine data and not written: loading a scene destroys every live root object not kept by
// DontDestroyOnLoad and makes the named scene active; the caller then builds the scene's objects.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private readonly string m_Name;

        internal Scene(string name)
        {
            m_Name = name;
        }

        public string name
        {
            get { return m_Name ?? ""; }
        }

        public int buildIndex
        {
            get { return EngineSettings.BuildScenes.IndexOf(name); }
        }

        /// <summary>
        /// Scenes are equal here when their names match, so two loads of one scene name compare
        /// equal, while Unity compares scene handles.
        /// </summary>
        public static bool operator ==(Scene a, Scene b)
        {
            return a.name == b.name;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.name != b.name;
        }

        public override bool Equals(object obj)
        {
            return obj is Scene && ((Scene)obj).name == name;
        }

        public override int GetHashCode()
        {
            return name.GetHashCode();
        }
    }

    public static class SceneManager
    {
        private static string activeScene = "";

        /// <summary>Raised after a scene load (the stand-in's "load" only clears the old scene).</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return new Scene(activeScene);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                // Single mode destroys the old root objects and sets the active scene within this
                // call, while Unity finishes a LoadScene load only on the next frame.
                foreach (GameObject go in EngineLoop.LiveObjects.ToArray())
                {
                    if (!go.IsDestroyed && go.transform.parent == null && !go.KeepOnLoad)
                    {
                        LifeCycle.DestroyNow(go);
                    }
                }
                activeScene = sceneName ?? "";
                EngineLoop.LevelLoadTime = Time.timeD;
            }
            Action<Scene, LoadSceneMode> handlers = sceneLoaded;
            if (handlers != null)
            {
                try
                {
                    handlers(new Scene(sceneName), mode);
                }
                catch (Exception e)
                {
                    EngineLoop.ReportException(e);
                }
            }
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return LoadSceneAsync(NameOf(sceneBuildIndex));
        }

        /// <summary>Progress reaches 0.9 on the next frame; the load happens on a later frame once
        /// allowSceneActivation is true, and then the operation is done.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation op = new AsyncOperation();
            EngineLoop.AddFrameTask(() =>
            {
                if (op.progress < 0.9f)
                {
                    op.progress = 0.9f;
                    return false;
                }
                if (!op.allowSceneActivation)
                {
                    return false;
                }
                LoadScene(sceneName, mode);
                op.Finish();
                return true;
            });
            return op;
        }

        internal static void ResetScene()
        {
            activeScene = "";
        }

        private static string NameOf(int index)
        {
            if (index >= 0 && index < EngineSettings.BuildScenes.Count)
            {
                return EngineSettings.BuildScenes[index];
            }
            throw new ArgumentException("Scene with build index " + index + " is not in EngineSettings.BuildScenes.");
        }
    }
}
