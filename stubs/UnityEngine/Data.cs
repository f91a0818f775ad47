// Stand-in for UnityEngine (Unity's engine, not rebuilt here): the data helpers the scripts use:
// JsonUtility (public and [SerializeField] instance fields, nested [Serializable] values, arrays, lists,
// enums as ints), PlayerPrefs (kept in PlayerPrefs.json under Application.persistentDataPath, written on
// Save), AnimationCurve (Hermite between keys, clamped outside) and Keyframe.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// One rule, SerializedFields, chooses the fields in both directions: JsonUtility writes them
    /// with a StringBuilder and reads them back through System.Text.Json's JsonDocument,
    /// PlayerPrefs keeps a lazily loaded dictionary of ints and strings, and AnimationCurve
    /// evaluates its time-sorted keys.
    /// </summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj.GetType(), obj, 0);
            return sb.ToString();
        }

        /// <summary>
        /// UnityEngine.Object types such as a MonoBehaviour are not refused here, while Unity's
        /// FromJson rejects them with an ArgumentException and points to FromJsonOverwrite.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                return (T)ReadObject(typeof(T), doc.RootElement, 0);
        }

        // Unity's serialization rule, which JsonUtility, Instantiate and the scene loader share: instance fields
        // that are public or [SerializeField], not readonly or [NonSerialized], of a type Unity serializes; base
        // class fields first.
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                chain.Insert(0, t);
            var fields = new List<FieldInfo>();
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                    BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) fields.Add(f);
            return fields;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) &&
                   (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializableType(f.FieldType);
        }

        // Plain values, engine objects, and [Serializable] classes and structs of the game's own (not .NET's, not
        // delegates), or an array or list of one of them.
        static bool IsSerializableType(Type t)
        {
            Type e = ElementType(t);
            if (e != null) return ElementType(e) == null && IsSerializableType(e);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) ||
                   (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericTypeDefinition &&
                    !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System"));
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static object NewInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                                                  null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        // Objects nest at most 10 deep, as in Unity (a null nested value is written as a default one).
        static void WriteObject(StringBuilder sb, Type type, object obj, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in SerializedFields(type))
            {
                // Fields holding engine objects, or arrays and lists of them, are left out of the
                // JSON here; Unity's ToJson writes such references as an instanceID.
                if (typeof(Object).IsAssignableFrom(ElementType(f.FieldType) ?? f.FieldType)) continue;
                if (depth >= 10 && !f.FieldType.IsPrimitive && !f.FieldType.IsEnum && f.FieldType != typeof(string)) continue;
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, f.Name);
                sb.Append(':');
                WriteValue(sb, f.FieldType, f.GetValue(obj), depth);
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, Type t, object v, int depth)
        {
            Type e = ElementType(t);
            if (t == typeof(string)) WriteString(sb, (string)v ?? "");
            else if (t == typeof(bool)) sb.Append((bool)v ? "true" : "false");
            else if (t.IsEnum) sb.Append(Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture));
            else if (t == typeof(float) || t == typeof(double))
            {
                string s = t == typeof(float) ? ((float)v).ToString("R", CultureInfo.InvariantCulture)
                                              : ((double)v).ToString("R", CultureInfo.InvariantCulture);
                sb.Append(s.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0 ? s + ".0" : s);
            }
            else if (t == typeof(char)) sb.Append(((int)(char)v).ToString(CultureInfo.InvariantCulture));
            else if (t.IsPrimitive) sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
            else if (e != null)
            {
                sb.Append('[');
                int i = 0;
                if (v != null)
                    foreach (object item in (IEnumerable)v)
                    {
                        if (i++ > 0) sb.Append(',');
                        WriteValue(sb, e, item, depth);
                    }
                sb.Append(']');
            }
            else WriteObject(sb, t, v ?? NewInstance(t), depth + 1);
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // Fields missing from the JSON keep their initial values; nested values and collections are never null.
        static object ReadObject(Type type, JsonElement json, int depth)
        {
            object obj = NewInstance(type);
            foreach (FieldInfo f in SerializedFields(type))
            {
                Type t = f.FieldType;
                bool nested = !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t);
                if (json.ValueKind == JsonValueKind.Object && json.TryGetProperty(f.Name, out JsonElement p) &&
                    p.ValueKind != JsonValueKind.Null)
                {
                    if (nested && depth >= 10) continue;
                    object v = ReadValue(t, p, depth);
                    if (v != null || !t.IsValueType) f.SetValue(obj, v);
                }
                else if (nested && !t.IsValueType && f.GetValue(obj) == null && depth < 10)
                    f.SetValue(obj, ElementType(t) != null ? ReadValue(t, default, depth) : ReadObject(t, default, depth + 1));
            }
            return obj;
        }

        static object ReadValue(Type t, JsonElement p, int depth)
        {
            Type e = ElementType(t);
            if (typeof(Object).IsAssignableFrom(t)) return null;
            if (t == typeof(string)) return p.ValueKind == JsonValueKind.String ? p.GetString() : "";
            if (t == typeof(bool)) return p.ValueKind == JsonValueKind.True;
            if (t.IsEnum) return Enum.ToObject(t, p.ValueKind == JsonValueKind.Number ? p.GetInt64() : 0L);
            if (t.IsPrimitive)
            {
                if (p.ValueKind != JsonValueKind.Number) return Activator.CreateInstance(t);
                if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(p.GetDouble(), t);
                return p.TryGetInt64(out long l) ? Convert.ChangeType(l, t) : Convert.ChangeType(Math.Truncate(p.GetDouble()), t);
            }
            if (e != null)
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
                if (p.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement item in p.EnumerateArray())
                        list.Add(ReadValue(e, item, depth) ?? (e.IsValueType ? Activator.CreateInstance(e) : null));
                if (!t.IsArray) return list;
                Array a = Array.CreateInstance(e, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            return ReadObject(t, p, depth + 1);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;
        static string s_path;

        // Host hook: drops the cache so the next use reads the file again (PlayerLoop.Reset calls it).
        public static void Reload()
        {
            s_values = null;
            s_path = null;
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, object>();
                s_path = Path.Combine(Application.persistentDataPath ?? "", "PlayerPrefs.json");
                if (File.Exists(s_path))
                {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(s_path)))
                        foreach (JsonProperty kind in doc.RootElement.EnumerateObject())
                            foreach (JsonProperty p in kind.Value.EnumerateObject())
                                s_values[p.Name] = kind.Name == "int" ? p.Value.GetInt32() : (object)p.Value.GetString();
                }
                return s_values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static void DeleteAll() { Values.Clear(); }

        /// <summary>
        /// Only this call writes the file; Unity also saves PlayerPrefs on its own when the
        /// application quits, so here anything set after the last Save, or dropped by Reload, is
        /// lost.
        /// </summary>
        public static void Save()
        {
            var values = Values;
            var kinds = new Dictionary<string, Dictionary<string, object>>
            {
                ["int"] = new Dictionary<string, object>(),
                ["string"] = new Dictionary<string, object>(),
            };
            foreach (var kv in values)
                kinds[kv.Value is int ? "int" : "string"][kv.Key] = kv.Value;
            string dir = Path.GetDirectoryName(Path.GetFullPath(s_path));
            Directory.CreateDirectory(dir);
            File.WriteAllText(s_path, JsonSerializer.Serialize(kinds, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    /// <summary>
    /// Keyframe has no weights or weightedMode here, so every curve is an unweighted Hermite, while
    /// Unity's Keyframe can carry weighted tangents.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Curve;

        public AnimationCurve() { m_Curve = new Keyframe[0]; }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // Like Unity, reading or writing the keys copies them; they are kept sorted by time.
        public Keyframe[] keys
        {
            get => (Keyframe[])(m_Curve ?? new Keyframe[0]).Clone();
            set
            {
                m_Curve = (Keyframe[])(value ?? new Keyframe[0]).Clone();
                Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        // Clamped before the first and after the last key; cubic Hermite with the keys' tangents between.
        public float Evaluate(float time)
        {
            Keyframe[] k = m_Curve;
            if (k == null || k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 0;
            while (time >= k[i + 1].time) i++;
            Keyframe a = k[i], b = k[i + 1];
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float dt = b.time - a.time;
            float s = (time - a.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent +
                   (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }
}
