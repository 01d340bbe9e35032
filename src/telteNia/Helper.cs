using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace telteNia
{
    /// <summary>
    /// Shared helpers: reading the shipped data (StreamingAssets) and the downloaded data
    /// (persistent path), creating objects under a parent, spreading work over frames, and small
    /// angle, grid and material utilities.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// 材质渲染模式, in the order of the standard shader's "_Mode" values.
        /// </summary>
        public enum RenderingMode
        {
            Opaque,
            Cutout,
            Fade,
            Transparent
        }

        /// <summary>
        /// relPath is relative to StreamingAssets, e.g. "Config/map.json". OnComplete gets the
        /// whole text. A missing or unreadable file is logged and OnComplete is not called, so the
        /// caller keeps its earlier data.
        /// </summary>
        public static IEnumerator LoadFile(string relPath, Action<string> OnComplete)
        {
            string filePath = GetStreamingAssetsDir(relPath);
            return ReadText(filePath, OnComplete);
        }

        /// <summary>
        /// Full path of a file or folder under StreamingAssets.
        /// </summary>
        public static string GetStreamingAssetsDir(string name)
        {
            return Application.streamingAssetsPath + "/" + name;
        }

        /// <summary>
        /// The writable folder that holds downloaded files and version.json.
        /// </summary>
        public static string GetPersistentDataPath()
        {
            return Application.persistentDataPath;
        }

        /// <summary>
        /// Lists the files directly in the persistent folder with their MD5, leaving out
        /// version.json itself, which is the list these entries are written to.
        /// </summary>
        public static FileDataModelList GetLocalFileData()
        {
            FileDataModelList list = new FileDataModelList();
            string folder = GetPersistentDataPath();
            if (!Directory.Exists(folder))
            {
                return list;
            }

            string[] files = Directory.GetFiles(folder);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                string name = Path.GetFileName(file);
                if (name == "version.json")
                {
                    continue;
                }
                FileDataModel item = new FileDataModel();
                item.file = name;
                item.MD5 = GetFileMD5(file);
                list.files.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Reads a file of the persistent folder, e.g. "version.json", as LoadFile does.
        /// </summary>
        public static IEnumerator LoadMD5File(string path, Action<string> OnComplete)
        {
            string filePath = GetPersistentDataPath() + "/" + path;
            return ReadText(filePath, OnComplete);
        }

        static IEnumerator ReadText(string filePath, Action<string> OnComplete)
        {
            // Inside an Android package the data can only be read through a URL (jar:file://).
            if (filePath.Contains("://"))
            {
                WWW www = new WWW(filePath);
                yield return www;
                if (www.error != null)
                {
                    Debug.LogWarning(filePath + " : " + www.error);
                    yield break;
                }
                if (OnComplete != null)
                {
                    OnComplete(www.text);
                }
                yield break;
            }

            string text = null;
            try
            {
                text = File.ReadAllText(filePath);
            }
            catch (Exception e)
            {
                Debug.LogWarning(filePath + " : " + e.Message);
                yield break;
            }
            if (OnComplete != null)
            {
                OnComplete(text);
            }
        }

        static string GetFileMD5(string filePath)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(filePath))
            {
                byte[] hash = md5.ComputeHash(stream);
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Instantiates prefab as a child of parent, keeping the prefab's local position,
        /// rotation and scale. With a null parent the copy stays at the root.
        /// </summary>
        public static GameObject CreateGameObject(GameObject parent, GameObject prefab)
        {
            if (parent == null)
            {
                return UnityEngine.Object.Instantiate(prefab);
            }
            return UnityEngine.Object.Instantiate(prefab, parent.transform, false);
        }

        /// <summary>
        /// The scene's UI root, the object named "Canvas" (the name AlertViewManager also uses),
        /// or else the first Canvas found.
        /// </summary>
        public static GameObject GetCanvas()
        {
            GameObject canvas = GameObject.Find("Canvas");
            if (canvas == null)
            {
                Canvas any = UnityEngine.Object.FindObjectOfType<Canvas>();
                if (any != null)
                {
                    canvas = any.gameObject;
                }
            }
            return canvas;
        }

        /// <summary>
        /// Calls each with 0..count-1 at once, then complete.
        /// </summary>
        public static void InstantiateLoop(int count, Action<int> each, Action complete = null)
        {
            for (int i = 0; i < count; i++)
            {
                each(i);
            }
            if (complete != null)
            {
                complete();
            }
        }

        /// <summary>
        /// Coroutine form of InstantiateLoop: waits delay seconds after each call, so the pieces
        /// appear one after another.
        /// </summary>
        public static IEnumerator DelayInstantiateLoop(int count, float delay, Action<int> each, Action complete = null)
        {
            for (int i = 0; i < count; i++)
            {
                each(i);
                yield return new WaitForSeconds(delay);
            }
            if (complete != null)
            {
                complete();
            }
        }

        /// <summary>
        /// Snaps a position to the nearest grid cell, e.g. (2.6, 0.1, -0.4) gives (3, 0, 0).
        /// </summary>
        public static Vector3 FilterPositionToVoxel(Vector3 v)
        {
            return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
        }

        /// <summary>
        /// Brings the angle one turn towards the range -360..360, then clamps it. With 0 and 360 as
        /// limits, 450 gives 90 and 360 stays 360.
        /// </summary>
        public static float ClampAngle(float angle, float min, float max)
        {
            if (angle < -360f)
            {
                angle += 360f;
            }
            if (angle > 360f)
            {
                angle -= 360f;
            }
            return Mathf.Clamp(angle, min, max);
        }

        /// <summary>
        /// Turns an euler angle of 0..360 into its signed form -180..180, e.g. 350 gives -10.
        /// </summary>
        public static float CheckAngle(float value)
        {
            float angle = value % 360f;
            if (angle > 180f)
            {
                angle -= 360f;
            }
            else if (angle < -180f)
            {
                angle += 360f;
            }
            return angle;
        }

        /// <summary>
        /// Switches a standard-shader material between opaque, cut-out and the two blended modes,
        /// the way the material inspector does: blend factors, depth writes, keywords and queue.
        /// </summary>
        public static void SetMaterialRenderingMode(Material material, RenderingMode renderingMode)
        {
            // Blend factor values of the engine's BlendMode: Zero 0, One 1, SrcAlpha 5,
            // OneMinusSrcAlpha 10. Shader integer properties are stored as floats.
            const int Zero = 0;
            const int One = 1;
            const int SrcAlpha = 5;
            const int OneMinusSrcAlpha = 10;

            material.SetFloat("_Mode", (float)renderingMode);
            switch (renderingMode)
            {
                case RenderingMode.Opaque:
                    material.SetFloat("_SrcBlend", One);
                    material.SetFloat("_DstBlend", Zero);
                    material.SetFloat("_ZWrite", 1);
                    material.DisableKeyword("_ALPHATEST_ON");
                    material.DisableKeyword("_ALPHABLEND_ON");
                    material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                    material.renderQueue = -1;
                    break;
                case RenderingMode.Cutout:
                    material.SetFloat("_SrcBlend", One);
                    material.SetFloat("_DstBlend", Zero);
                    material.SetFloat("_ZWrite", 1);
                    material.EnableKeyword("_ALPHATEST_ON");
                    material.DisableKeyword("_ALPHABLEND_ON");
                    material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                    material.renderQueue = 2450;
                    break;
                case RenderingMode.Fade:
                    material.SetFloat("_SrcBlend", SrcAlpha);
                    material.SetFloat("_DstBlend", OneMinusSrcAlpha);
                    material.SetFloat("_ZWrite", 0);
                    material.DisableKeyword("_ALPHATEST_ON");
                    material.EnableKeyword("_ALPHABLEND_ON");
                    material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                    material.renderQueue = 3000;
                    break;
                case RenderingMode.Transparent:
                    material.SetFloat("_SrcBlend", One);
                    material.SetFloat("_DstBlend", OneMinusSrcAlpha);
                    material.SetFloat("_ZWrite", 0);
                    material.DisableKeyword("_ALPHATEST_ON");
                    material.DisableKeyword("_ALPHABLEND_ON");
                    material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                    material.renderQueue = 3000;
                    break;
            }
        }
    }
}
