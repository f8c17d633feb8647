// Stand-in for the Unity engine's Resources and JsonUtility. Resources.Load reads text and bytes
// from Assets/Resources/ beside the program, ScriptableObjects from JSON there, and gives art
// (sprites, textures, audio, fonts, prefabs) as blank placeholders. JsonUtility reads and writes
// the serialized fields (public or [SerializeField]) of plain classes, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        public static string RootPath { get { return Path.Combine(Application.dataPath, "Resources"); } }

        static string FindFile(string path)
        {
            string full = Path.Combine(RootPath, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(full);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"))
                ?? (File.Exists(full) ? full : null);
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            string file = FindFile(path);
            string name = Path.GetFileName(path);
            // An untyped load of an existing file always gives a TextAsset holding the file's
            // bytes, whatever the file contains, where Unity gives the asset the file was imported
            // as.
            if (type == typeof(TextAsset) || (type == typeof(Object) && file != null))
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = name };
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (file == null) return null;
                var so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                so.name = name;
                return so;
            }
            // Sprite, texture, audio, font, material and prefab loads give a new blank object even
            // when no file exists at the path, where Unity returns null for a missing asset.
            if (type == typeof(Sprite)) return Sprite.Placeholder(name);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(4, 4) { name = name };
            if (type == typeof(AudioClip)) return new AudioClip { name = name };
            if (type == typeof(Font)) return new Font(name);
            if (type == typeof(Material)) return new Material((Shader)null) { name = name };
            if (type == typeof(GameObject))
            {
                var go = new GameObject(name) { isPrefab_ = true, keep_ = true };
                go.activeSelf_ = false;
                return go;
            }
            return null;
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(RootPath, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta"))
                .Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).Where(o => o != null).ToArray();
        }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // Loads at once and completes before returning, where Unity spreads the load over
            // later frames.
            var request = new ResourceRequest { asset = Load(path, type) };
            request.Complete();
            return request;
        }
        /// <summary>
        /// Does nothing here, where Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return Write(obj).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            object obj = Activator.CreateInstance(type, true);
            Fill(JsonNode.Parse(json) as JsonObject, ref obj);
            return obj;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            object obj = objectToOverwrite;
            Fill(JsonNode.Parse(json) as JsonObject, ref obj);
        }

        /// <summary>
        /// Picks fields only by visibility and attribute. Unlike Unity, it does not require a
        /// nested field's class to be marked Serializable, so fields of unmarked classes are
        /// written and read too.
        /// </summary>
        static IEnumerable<FieldInfo> Serialized(Type type) { return Cloner.Fields(type).Where(f => !f.IsStatic && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly); }

        static void Fill(JsonObject node, ref object obj)
        {
            if (node == null) throw new ArgumentException("JSON parse error: the root is not an object.");
            foreach (FieldInfo f in Serialized(obj.GetType()))
                if (node.TryGetPropertyValue(f.Name, out JsonNode value))
                    f.SetValue(obj, Read(value, f.FieldType, f.GetValue(obj)));
        }

        static object Read(JsonNode node, Type type, object existing)
        {
            if (node == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
            if (type == typeof(bool)) return node.GetValueKind() == JsonValueKind.True || (node.GetValueKind() == JsonValueKind.Number && node.GetValue<double>() != 0);
            if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt64(node.GetValue<double>()));
            if (type.IsPrimitive) return Convert.ChangeType(node.GetValueKind() == JsonValueKind.String ? double.Parse(node.GetValue<string>(), CultureInfo.InvariantCulture) : node.GetValue<double>(), type, CultureInfo.InvariantCulture);
            if (type.IsArray)
            {
                var items = ((JsonArray)node).Select(n => Read(n, type.GetElementType(), null)).ToArray();
                Array a = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonNode n in (JsonArray)node) list.Add(Read(n, type.GetGenericArguments()[0], null));
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type)) return existing;
            object obj = existing ?? Activator.CreateInstance(type, true);
            Fill(node as JsonObject, ref obj);
            return obj;
        }

        static JsonNode Write(object value)
        {
            switch (value)
            {
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case Enum e: return JsonValue.Create(Convert.ToInt64(e));
                case float f: return JsonValue.Create(f);
                case double d: return JsonValue.Create(d);
                case Object o: return new JsonObject { ["instanceID"] = o.GetInstanceID() };
            }
            Type type = value.GetType();
            if (type.IsPrimitive) return JsonValue.Create(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
            if (value is IList list)
            {
                var array = new JsonArray();
                foreach (object item in list) array.Add(Write(item));
                return array;
            }
            var obj = new JsonObject();
            foreach (FieldInfo f in Serialized(type))
            {
                object v = f.GetValue(value);
                if (v is IDictionary || v is Delegate) continue;
                obj[f.Name] = v == null && f.FieldType == typeof(string) ? JsonValue.Create("") : Write(v);
            }
            return obj;
        }
    }
}
