// Stand-in for the game engine's prefab assets (UnityEngine): builds a non-live GameObject tree from
// a plain JSON view file (nodes of name, active, rect, tag, layer, components [{type, enabled, fields}],
// children). Field values: JSON values, {"ref": "path/in/view", "type": T} for objects of the view,
// {"resource": "Resources/path"} (or a plain string for an Object-typed field) for other assets. A
// Button's click calls, as the engine's prefab holds them: "onClick": {"m_PersistentCalls":
// [{"m_Target": {"ref": ..., "type": T}, "m_MethodName": "PublicMethodWithNoArguments"}]}.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    internal static class ViewLoader
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static bool IsView(string text)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text))
                {
                    JsonElement root = doc.RootElement;
                    JsonElement ignored;
                    return root.ValueKind == JsonValueKind.Object
                        && (root.TryGetProperty("components", out ignored) || root.TryGetProperty("children", out ignored));
                }
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>Builds the prefab; built(root) is called before fields are filled, so a view that
        /// refers to itself through "resource" gets the same object.</summary>
        internal static GameObject Build(string text, string defaultName, Action<GameObject> built)
        {
            using (JsonDocument doc = JsonDocument.Parse(text))
            {
                List<KeyValuePair<object, JsonElement>> pending = new List<KeyValuePair<object, JsonElement>>();
                GameObject root = BuildNode(doc.RootElement, defaultName, pending);
                built(root);
                foreach (KeyValuePair<object, JsonElement> p in pending)
                {
                    foreach (JsonProperty prop in p.Value.EnumerateObject())
                    {
                        SetMember(p.Key, prop.Name, prop.Value, root);
                    }
                }
                return root;
            }
        }

        private static GameObject BuildNode(JsonElement node, string defaultName, List<KeyValuePair<object, JsonElement>> pending)
        {
            string name = Str(node, "name") ?? defaultName ?? "GameObject";
            JsonElement v;
            bool rect = node.TryGetProperty("rect", out v) && v.ValueKind == JsonValueKind.True;
            GameObject go = new GameObject(name, true, rect);
            if (node.TryGetProperty("active", out v) && v.ValueKind == JsonValueKind.False)
            {
                go.SetActiveRaw(false);
            }
            go.tag = Str(node, "tag") ?? go.tag;
            if (node.TryGetProperty("layer", out v) && v.ValueKind == JsonValueKind.Number)
            {
                go.layer = v.GetInt32();
            }
            if (node.TryGetProperty("components", out v) && v.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement comp in v.EnumerateArray())
                {
                    string typeName = Str(comp, "type");
                    Type t = TypeFinder.Find(typeName, typeof(Component));
                    if (t == null || !typeof(Component).IsAssignableFrom(t))
                    {
                        Debug.LogError("View '" + name + "': unknown component type '" + typeName + "'.");
                        continue;
                    }
                    Component c = go.AddComponent(t);
                    JsonElement e;
                    if (comp.TryGetProperty("enabled", out e) && e.ValueKind == JsonValueKind.False && c is Behaviour)
                    {
                        ((Behaviour)c).m_Enabled = false;
                    }
                    if (comp.TryGetProperty("fields", out e) && e.ValueKind == JsonValueKind.Object)
                    {
                        pending.Add(new KeyValuePair<object, JsonElement>(c, e.Clone()));
                    }
                }
            }
            if (node.TryGetProperty("children", out v) && v.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement child in v.EnumerateArray())
                {
                    BuildNode(child, "GameObject", pending).transform.AttachParentRaw(go.transform);
                }
            }
            return go;
        }

        private static string Str(JsonElement node, string key)
        {
            JsonElement v;
            return node.ValueKind == JsonValueKind.Object && node.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        }

        /// <summary>Sets a field (any access level, on the class or a base) or else a writable property.</summary>
        private static void SetMember(object target, string name, JsonElement value, GameObject root)
        {
            // Any instance field is set here, whatever its access level, and failing that a
            // writable property. So a view can fill private fields without SerializeField,
            // readonly fields and properties, whereas Unity's serializer fills only public or
            // SerializeField fields that are not readonly, and never properties.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (f != null && !f.IsLiteral)
                {
                    f.SetValue(target, Convert(value, f.FieldType, root));
                    return;
                }
            }
            PropertyInfo p = target.GetType().GetProperty(name, Members);
            if (p != null && p.GetSetMethod(true) != null)
            {
                p.SetValue(target, Convert(value, p.PropertyType, root));
                return;
            }
            Debug.LogWarning("View field '" + name + "' not found on " + target.GetType().Name + ".");
        }

        private static object Convert(JsonElement e, Type t, GameObject root)
        {
            JsonElement v;
            if (e.ValueKind == JsonValueKind.Null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty("ref", out v))
            {
                return Ref(v.GetString() ?? "", Str(e, "type"), t, root);
            }
            if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty("resource", out v))
            {
                return Resources.Load(v.GetString(), typeof(Object).IsAssignableFrom(t) ? t : typeof(Object));
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return e.ValueKind == JsonValueKind.String ? Resources.Load(e.GetString(), t) : null;
            }
            if (t == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            }
            // A field of type object takes a string, a double, a bool or raw JSON text here,
            // whereas Unity's serializer does not serialize fields of type object at all.
            if (t == typeof(object))
            {
                switch (e.ValueKind)
                {
                    case JsonValueKind.String: return e.GetString();
                    case JsonValueKind.Number: return e.GetDouble();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    default: return e.GetRawText();
                }
            }
            // Nullable fields are filled through their underlying type here, whereas Unity's
            // serializer does not serialize Nullable<T> fields.
            Type nullable = Nullable.GetUnderlyingType(t);
            if (nullable != null)
            {
                return Convert(e, nullable, root);
            }
            if (t.IsEnum)
            {
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            }
            if (t == typeof(bool))
            {
                return e.ValueKind == JsonValueKind.String ? bool.Parse(e.GetString()) : e.GetBoolean();
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                object number = e.ValueKind == JsonValueKind.String ? (object)e.GetString() : e.GetDouble();
                return System.Convert.ChangeType(number, t, CultureInfo.InvariantCulture);
            }
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                List<object> items = Items(e, et, root);
                Array arr = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    arr.SetValue(items[i], i);
                }
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in Items(e, t.GetGenericArguments()[0], root))
                {
                    list.Add(item);
                }
                return list;
            }
            object instance = t.IsValueType || t.GetConstructor(Members, null, Type.EmptyTypes, null) == null
                ? (t.IsValueType ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t))
                : Activator.CreateInstance(t, true);
            if (e.ValueKind == JsonValueKind.Array)
            {
                // [x, y, z] for Vector3, [r, g, b, a] for Color, ...: instance fields in declaration order
                List<FieldInfo> fields = new List<FieldInfo>(t.GetFields(Members));
                fields.Sort((a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
                int i = 0;
                foreach (JsonElement item in e.EnumerateArray())
                {
                    if (i >= fields.Count)
                    {
                        break;
                    }
                    fields[i].SetValue(instance, Convert(item, fields[i].FieldType, root));
                    i++;
                }
                return instance;
            }
            if (e.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty prop in e.EnumerateObject())
                {
                    SetMember(instance, prop.Name, prop.Value, root);
                }
                return instance;
            }
            throw new FormatException("Cannot read view value " + e.GetRawText() + " as " + t.Name + ".");
        }

        private static List<object> Items(JsonElement e, Type elementType, GameObject root)
        {
            List<object> items = new List<object>();
            if (e.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement item in e.EnumerateArray())
                {
                    items.Add(Convert(item, elementType, root));
                }
            }
            return items;
        }

        private static object Ref(string path, string typeName, Type fieldType, GameObject root)
        {
            Transform tr = path.Length == 0 ? root.transform : root.transform.Find(path);
            if (tr == null)
            {
                Debug.LogError("View '" + root.name + "': no object at '" + path + "'.");
                return null;
            }
            GameObject go = tr.gameObject;
            Type want = typeName != null ? TypeFinder.Find(typeName, typeof(Component)) : fieldType;
            if (want == null)
            {
                Debug.LogError("View '" + root.name + "': unknown type '" + typeName + "'.");
                return null;
            }
            if (want.IsAssignableFrom(typeof(GameObject)))
            {
                return go;
            }
            Component c = go.GetComponent(want);
            if (c == null)
            {
                Debug.LogError("View '" + root.name + "': no " + want.Name + " at '" + path + "'.");
            }
            return c;
        }
    }
}
