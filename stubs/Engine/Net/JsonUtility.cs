// Stand-in for the game engine's JsonUtility (UnityEngine): JSON of an object's serialized fields
// by the engine's rules — public and [SerializeField] fields of the object and of [Serializable]
// classes/structs in it, List<T> and T[], enums as integers, engine structs (Vector3, Color...) as
// objects of their fields; properties, dictionaries, engine object references are left out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;
        private static readonly Assembly engine = typeof(JsonUtility).Assembly;

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            JsonWriterOptions options = new JsonWriterOptions
            {
                Indented = prettyPrint,
                IndentSize = 4,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
                {
                    WriteObject(writer, obj, obj.GetType(), 0);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            object result = FromJson(json, typeof(T));
            return result == null ? default(T) : (T)result;
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            using (JsonDocument doc = Parse(json))
            {
                object target = Create(type);
                Populate(doc.RootElement, target, 0);
                return target;
            }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException(nameof(objectToOverwrite));
            }
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            using (JsonDocument doc = Parse(json))
            {
                Populate(doc.RootElement, objectToOverwrite, 0);
            }
        }

        private static JsonDocument Parse(string json)
        {
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json, new JsonDocumentOptions
                {
                    AllowTrailingCommas = true,
                    CommentHandling = JsonCommentHandling.Skip
                });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            if (doc.RootElement.ValueKind != JsonValueKind.Object)
            {
                doc.Dispose();
                throw new ArgumentException("JSON must represent an object type.");
            }
            return doc;
        }

        // ---- which fields and types take part ----

        /// <summary>Serialized fields, base classes first; the engine's own classes add none.</summary>
        private static List<FieldInfo> Fields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                if (t.Assembly == engine && !t.IsValueType)
                {
                    break;
                }
                chain.Insert(0, t);
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                bool engineStruct = t.Assembly == engine;
                // For the engine's own structs, only public fields are taken. So a Rect, whose
                // fields here are private, is written as {} and keeps its old value when read.
                // Unity writes a Rect's x, y, width and height.
                BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly
                    | (engineStruct ? 0 : BindingFlags.NonPublic);
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                    {
                        continue;
                    }
                    if (IsSerializable(f.FieldType))
                    {
                        fields.Add(f);
                    }
                }
            }
            return fields;
        }

        private static bool IsSimple(Type t)
        {
            return t.IsPrimitive || t == typeof(string) || t.IsEnum;
        }

        /// <summary>A [Serializable] class or struct of the game, or a struct of the engine (Vector3, Color...).</summary>
        private static bool IsComposite(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsArray || t.IsAbstract || t.IsInterface)
            {
                return false;
            }
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            if (t.IsValueType && t.Assembly == engine)
            {
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                return t.GetElementType();
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return t.GetGenericArguments()[0];
            }
            return null;
        }

        private static bool IsSerializable(Type t)
        {
            if (IsSimple(t) || IsComposite(t))
            {
                return true;
            }
            Type element = ElementType(t);
            return element != null && (IsSimple(element) || IsComposite(element));
        }

        private static object Create(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        // ---- writing ----

        private static void WriteObject(Utf8JsonWriter writer, object obj, Type type, int depth)
        {
            writer.WriteStartObject();
            if (depth <= MaxDepth)
            {
                // A null nested class is written as a new one, as the engine does.
                obj = obj ?? Create(type);
                foreach (FieldInfo f in Fields(type))
                {
                    writer.WritePropertyName(f.Name);
                    WriteValue(writer, f.GetValue(obj), f.FieldType, depth);
                }
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
        {
            if (value == null && type.IsValueType)
            {
                value = Activator.CreateInstance(type);
            }
            if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? "");
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type.IsEnum)
            {
                writer.WriteRawValue(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            else if (type == typeof(float) || type == typeof(double))
            {
                double d = type == typeof(float) ? (float)value : (double)value;
                if (double.IsNaN(d) || double.IsInfinity(d))
                {
                    writer.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    string s = type == typeof(float)
                        ? ((float)value).ToString("R", CultureInfo.InvariantCulture)
                        : d.ToString("R", CultureInfo.InvariantCulture);
                    if (s.IndexOfAny(new[] { '.', 'E', 'e' }) < 0)
                    {
                        s += ".0";
                    }
                    writer.WriteRawValue(s);
                }
            }
            else if (type == typeof(char))
            {
                writer.WriteNumberValue((int)(char)value);
            }
            else if (type.IsPrimitive)
            {
                writer.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (ElementType(type) != null)
            {
                Type element = ElementType(type);
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        WriteValue(writer, item, element, depth + 1);
                    }
                }
                writer.WriteEndArray();
            }
            else
            {
                WriteObject(writer, value, type, depth + 1);
            }
        }

        // ---- reading ----

        private static void Populate(JsonElement json, object target, int depth)
        {
            if (depth > MaxDepth)
            {
                return;
            }
            Dictionary<string, FieldInfo> byName = new Dictionary<string, FieldInfo>();
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                byName[f.Name] = f;
            }
            foreach (JsonProperty property in json.EnumerateObject())
            {
                FieldInfo field;
                if (!byName.TryGetValue(property.Name, out field))
                {
                    continue;
                }
                object current = field.GetValue(target);
                bool ok;
                object value = ReadValue(property.Value, field.FieldType, current, depth, out ok);
                if (ok)
                {
                    field.SetValue(target, value);
                }
            }
            FillNulls(target, depth);
        }

        /// <summary>The engine never leaves a serialized list or nested class null: empty ones are made.</summary>
        private static void FillNulls(object target, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.FieldType.IsValueType || f.FieldType == typeof(string) || f.GetValue(target) != null)
                {
                    continue;
                }
                Type element = ElementType(f.FieldType);
                if (element != null)
                {
                    f.SetValue(target, f.FieldType.IsArray ? Array.CreateInstance(element, 0) : Activator.CreateInstance(f.FieldType));
                }
                else if (depth < MaxDepth)
                {
                    object value = Create(f.FieldType);
                    FillNulls(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        /// <summary>Reads one value; ok is false when the JSON does not fit and the old value stays.</summary>
        private static object ReadValue(JsonElement json, Type type, object current, int depth, out bool ok)
        {
            ok = true;
            if (type == typeof(string))
            {
                if (json.ValueKind == JsonValueKind.String)
                {
                    return json.GetString();
                }
                if (json.ValueKind == JsonValueKind.Number || json.ValueKind == JsonValueKind.True || json.ValueKind == JsonValueKind.False)
                {
                    return json.GetRawText();
                }
                ok = false;
                return null;
            }
            if (type == typeof(bool))
            {
                if (json.ValueKind == JsonValueKind.True || json.ValueKind == JsonValueKind.False)
                {
                    return json.GetBoolean();
                }
                if (json.ValueKind == JsonValueKind.Number)
                {
                    return json.GetDouble() != 0;
                }
                ok = false;
                return null;
            }
            if (type.IsEnum || type.IsPrimitive)
            {
                return ReadNumber(json, type, out ok);
            }
            Type element = ElementType(type);
            if (element != null)
            {
                if (json.ValueKind != JsonValueKind.Array)
                {
                    ok = false;
                    return null;
                }
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonElement item in json.EnumerateArray())
                {
                    bool itemOk;
                    object value = ReadValue(item, element, null, depth + 1, out itemOk);
                    if (!itemOk)
                    {
                        value = element.IsValueType ? Activator.CreateInstance(element) : (IsComposite(element) ? Create(element) : null);
                    }
                    list.Add(value);
                }
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, list.Count);
                    list.CopyTo(array, 0);
                    return array;
                }
                return list;
            }
            if (json.ValueKind != JsonValueKind.Object)
            {
                ok = false;
                return null;
            }
            object target = current ?? Create(type);
            Populate(json, target, depth + 1);
            return target;
        }

        private static object ReadNumber(JsonElement json, Type type, out bool ok)
        {
            ok = true;
            Type numeric = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
            if (type.IsEnum && json.ValueKind == JsonValueKind.String)
            {
                object named;
                if (Enum.TryParse(type, json.GetString(), true, out named))
                {
                    return named;
                }
            }
            double d;
            if (json.ValueKind == JsonValueKind.Number)
            {
                long l;
                ulong u;
                if (numeric != typeof(float) && numeric != typeof(double) && numeric != typeof(decimal))
                {
                    object whole = null;
                    if (json.TryGetInt64(out l))
                    {
                        whole = l;
                    }
                    else if (json.TryGetUInt64(out u))
                    {
                        whole = u;
                    }
                    if (whole != null)
                    {
                        try
                        {
                            object n = numeric == typeof(char) ? (object)(char)Convert.ToInt32(whole) : Convert.ChangeType(whole, numeric, CultureInfo.InvariantCulture);
                            return type.IsEnum ? Enum.ToObject(type, n) : n;
                        }
                        catch (OverflowException)
                        {
                            ok = false;
                            return null;
                        }
                    }
                }
                d = json.GetDouble();
            }
            else if (json.ValueKind == JsonValueKind.String
                && double.TryParse(json.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
            }
            else
            {
                ok = false;
                return null;
            }
            try
            {
                object n;
                if (numeric == typeof(float))
                {
                    n = (float)d;
                }
                else if (numeric == typeof(double))
                {
                    n = d;
                }
                else if (numeric == typeof(char))
                {
                    n = (char)(int)Math.Truncate(d);
                }
                else
                {
                    n = Convert.ChangeType(Math.Truncate(d), numeric, CultureInfo.InvariantCulture);
                }
                return type.IsEnum ? Enum.ToObject(type, n) : n;
            }
            catch (OverflowException)
            {
                ok = false;
                return null;
            }
        }
    }
}
