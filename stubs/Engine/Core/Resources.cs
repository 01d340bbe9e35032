// Stand-in for the game engine's Resources (UnityEngine): loads from the shipped "Resources" folder
// (EngineSettings.DataPath/Resources) by path without extension: view files (.json) as prefab
// GameObjects (ViewLoader.cs), ScriptableObjects from JSON, audio and images as blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private static readonly string[] JsonExt = { ".json" };
        private static readonly string[] AudioExt = { ".wav", ".ogg", ".mp3" };
        private static readonly string[] ImageExt = { ".png", ".jpg", ".jpeg" };

        internal static string Folder
        {
            get { return Path.Combine(EngineSettings.DataPath, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            string file = FindFile(path, type);
            if (file == null)
            {
                return null;
            }
            string key = file + "|" + type.FullName;
            Object cached;
            if (cache.TryGetValue(key, out cached) && cached != null)
            {
                return cached;
            }
            Object result = LoadFile(file, type);
            if (result != null)
            {
                cache[key] = result;
            }
            return result;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        /// <summary>Loads at once; the request is done (with its asset) on the next frame.</summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            Object asset = Load(path, type);
            EngineLoop.AddFrameTask(() =>
            {
                request.asset = asset;
                request.Finish();
                return true;
            });
            return request;
        }

        internal static void ClearCache()
        {
            cache.Clear();
        }

        private static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            if (ext == ".json")
            {
                string text = File.ReadAllText(file);
                if (ViewLoader.IsView(text))
                {
                    if (!(type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type)))
                    {
                        return null;
                    }
                    string viewKey = file + "|view";
                    Object prefab;
                    if (!cache.TryGetValue(viewKey, out prefab) || prefab == null)
                    {
                        prefab = ViewLoader.Build(text, name, go => cache[viewKey] = go);
                    }
                    GameObject root = (GameObject)prefab;
                    return typeof(Component).IsAssignableFrom(type) ? root.GetComponent(type) : root;
                }
                if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(ScriptableObject))
                {
                    ScriptableObject so = ScriptableObject.CreateInstance(type);
                    JsonUtility.FromJsonOverwrite(text, so);
                    so.name = name;
                    return so;
                }
                return null;
            }
            if (Array.IndexOf(AudioExt, ext) >= 0 && type.IsAssignableFrom(typeof(AudioClip)))
            {
                AudioClip clip = new AudioClip();
                clip.name = name;
                return clip;
            }
            if (Array.IndexOf(ImageExt, ext) >= 0)
            {
                if (type == typeof(Sprite))
                {
                    Sprite sprite = new Sprite();
                    sprite.name = name;
                    return sprite;
                }
                if (type.IsAssignableFrom(typeof(Texture2D)))
                {
                    // This is always a 1 by 1 texture, whatever the image file holds. The
                    // Texture2D that Unity loads has the image's own width, height and pixels.
                    Texture2D texture = new Texture2D(1, 1);
                    texture.name = name;
                    return texture;
                }
            }
            return null;
        }

        /// <summary>The file "path.*" in the Resources folder (names matched ignoring case), the
        /// extension chosen by the asked type.</summary>
        private static string FindFile(string path, Type type)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string dir = Folder;
            string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                dir = MatchEntry(dir, parts[i], true);
                if (dir == null)
                {
                    return null;
                }
            }
            string stem = parts[parts.Length - 1];
            List<string[]> order = new List<string[]>();
            if (type == typeof(Sprite) || typeof(Texture2D).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(Texture2D)))
            {
                order.Add(ImageExt);
            }
            if (type.IsAssignableFrom(typeof(AudioClip)))
            {
                order.Add(AudioExt);
            }
            order.Insert(0, JsonExt);
            foreach (string[] exts in order)
            {
                foreach (string ext in exts)
                {
                    string found = MatchEntry(dir, stem + ext, false);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        private static string MatchEntry(string dir, string name, bool directory)
        {
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string exact = Path.Combine(dir, name);
            if (directory ? Directory.Exists(exact) : File.Exists(exact))
            {
                return exact;
            }
            IEnumerable<string> entries = directory ? Directory.EnumerateDirectories(dir) : Directory.EnumerateFiles(dir);
            foreach (string e in entries)
            {
                if (string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase))
                {
                    return e;
                }
            }
            return null;
        }
    }

    /// <summary>Finds a class by simple or full name in every loaded assembly (preferring subclasses of baseType).</summary>
    internal static class TypeFinder
    {
        private static readonly Dictionary<string, Type> cache = new Dictionary<string, Type>();

        internal static Type Find(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            string key = name + "|" + baseType.FullName;
            Type found;
            if (cache.TryGetValue(key, out found))
            {
                return found;
            }
            Type fallback = null;
            foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }
                foreach (Type t in types)
                {
                    if (t.FullName != name && t.Name != name)
                    {
                        continue;
                    }
                    if (baseType.IsAssignableFrom(t))
                    {
                        found = t;
                        break;
                    }
                    fallback = fallback ?? t;
                }
                if (found != null)
                {
                    break;
                }
            }
            found = found ?? fallback;
            if (found != null)
            {
                cache[key] = found;
            }
            return found;
        }
    }
}
