// Stand-in for the Unity engine: JsonUtility, Resources, TextAsset, Application, Debug, Random, Input,
// Time, Screen and LayerMask, only what the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>Unity's serializer rules on Newtonsoft.Json: public fields and [SerializeField] private
    /// ones of [Serializable] classes (the root need not be), lists, arrays, enums as numbers, no
    /// properties; null strings, lists and objects are written as "", [] and default objects.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var token = Write(obj, obj.GetType(), 0);
            if (!(token is JObject)) return "{}";
            using var sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            using var writer = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 };
            token.WriteTo(writer);
            writer.Flush();
            return sw.ToString();
        }

        public static T FromJson<T>(string json)
        {
            var result = FromJson(json, typeof(T));
            return result == null ? default : (T)result;
        }

        /// <summary>Text that isn't a JSON object throws an ArgumentException.</summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            return Read(json, reader => Serializer.Deserialize(reader, type));
        }

        static object Read(string json, Func<JsonReader, object> read)
        {
            try
            {
                using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
                if (!reader.Read() || reader.TokenType != JsonToken.StartObject)
                    throw new ArgumentException("JSON must represent an object type.");
                var result = read(reader);
                while (reader.Read())
                    if (reader.TokenType != JsonToken.Comment)
                        throw new ArgumentException("JSON parse error: The document root must not be followed by other values.");
                return result;
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        static readonly Resolver ContractResolver = new Resolver();
        static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = ContractResolver,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            DateParseHandling = DateParseHandling.None,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        });

        static JToken Write(object value, Type type, int depth)
        {
            if (type == typeof(string)) return new JValue((string)value ?? "");
            if (type.IsEnum) return new JValue(Convert.ToInt64(value));
            if (type.IsPrimitive) return new JValue(value);
            var element = Resolver.ElementType(type);
            if (element != null)
            {
                var array = new JArray();
                if (value != null)
                    foreach (var item in (IEnumerable)value) array.Add(Write(item, element, depth + 1));
                return array;
            }
            var obj = new JObject();
            if (value == null)
            {
                if (depth > 10) return obj;
                value = Resolver.Create(type);
            }
            if (ContractResolver.ResolveContract(type) is JsonObjectContract contract)
                foreach (var p in contract.Properties)
                    obj[p.PropertyName] = Write(p.ValueProvider.GetValue(value), p.PropertyType, depth + 1);
            return obj;
        }

        sealed class Resolver : DefaultContractResolver
        {
            static readonly Assembly EngineAssembly = typeof(Resolver).Assembly;

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (!objectType.IsValueType && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                {
                    contract.OverrideCreator = null;
                    contract.CreatorParameters.Clear();
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                return contract;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var chain = new Stack<Type>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Push(t);
                var properties = new List<JsonProperty>();
                foreach (var t in chain)
                {
                    if (t.Assembly == EngineAssembly && !t.IsDefined(typeof(SerializableAttribute), false)) continue;
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                        if (!Serializable(f.FieldType)) continue;
                        var p = CreateProperty(f, memberSerialization);
                        p.PropertyName = f.Name;
                        p.Readable = p.Writable = true;
                        p.Ignored = false;
                        properties.Add(p);
                    }
                }
                return properties;
            }

            internal static Type ElementType(Type type)
            {
                if (type.IsArray && type.GetArrayRank() == 1) return type.GetElementType();
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return type.GetGenericArguments()[0];
                return null;
            }

            static bool Serializable(Type type)
            {
                if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
                var element = ElementType(type);
                if (element != null) return ElementType(element) == null && Serializable(element);
                if (type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type)) return false;
                if (typeof(Object).IsAssignableFrom(type) || typeof(IEnumerable).IsAssignableFrom(type)) return false;
                if (type.Assembly == typeof(object).Assembly) return false;
                return type.IsDefined(typeof(SerializableAttribute), false);
            }

            internal static object Create(Type type)
            {
                if (type.IsValueType) return Activator.CreateInstance(type);
                var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
            }
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        readonly string m_Text;

        internal TextAsset(string name, byte[] bytes, string text)
        {
            this.name = name;
            m_Bytes = bytes;
            m_Text = text;
        }

        public string text => m_Text;
        public byte[] bytes => m_Bytes;
        public override string ToString() => m_Text;
    }

    /// <summary>Reads TextAssets from Application.dataPath/Resources/&lt;path&gt;.&lt;any extension&gt;.</summary>
    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            // Only TextAssets load here. A requested type that TextAsset can't be assigned to
            // gives null, and files are read only from the one Resources folder under dataPath.
            // Unity loads any asset type from every Resources folder in the project.
            if (path == null || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            var dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
            var name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            var files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var file in files)
            {
                if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                if (!string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase)) continue;
                return new TextAsset(name, File.ReadAllBytes(file), File.ReadAllText(file));
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
    }

    public static class Application
    {
        /// <summary>Defaults to &lt;program dir&gt;/Assets; set with Engine.DataPath.</summary>
        public static string dataPath => Core.DataPath ?? Path.Combine(AppContext.BaseDirectory, "Assets");

        /// <summary>Defaults to a folder under the temp dir; set with Engine.PersistentDataPath.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Core.PersistentDataPath ?? Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Sets Engine.QuitRequested.</summary>
        public static void Quit() => StandIn.Engine.QuitRequested = true;
    }

    /// <summary>Writes to standard output (Console.Out at each call).</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(Text(message));
        /// <summary>
        /// The context object is ignored here, as in the other overloads that take one. Unity uses
        /// it to link the log entry to that object in the Editor.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + Text(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + Text(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Console.Out.WriteLine("Exception: " + exception);
        public static void LogException(Exception exception, Object context) => LogException(exception);

        static string Text(object message) => message == null ? "Null" : message.ToString();
    }

    public static class Random
    {
        static System.Random s_Random = new System.Random();

        /// <summary>
        /// This seeds System.Random, so a given seed yields other numbers than Unity's own
        /// generator gives for the same seed.
        /// </summary>
        public static void InitState(int seed) => s_Random = new System.Random(seed);
        public static float value => (float)s_Random.NextDouble();
        /// <summary>Between min and max, both included.</summary>
        public static float Range(float min, float max) => min + (float)s_Random.NextDouble() * (max - min);
        /// <summary>From min (included) to max (excluded).</summary>
        public static int Range(int min, int max) => max > min ? s_Random.Next(min, max) : max < min ? s_Random.Next(max + 1, min + 1) : min;
    }

    /// <summary>Set by the host (Engine.MouseMove/MouseDown/MouseUp/KeyDown); a press or release is
    /// seen during one frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition => Core.MousePosition;
        /// <summary>
        /// Any button other than 0 always gives false here. In Unity, buttons 1 and 2 report the
        /// right and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && Core.MouseDownThisFrame;
        public static bool GetMouseButtonUp(int button) => button == 0 && Core.MouseUpThisFrame;
        public static bool GetMouseButton(int button) => button == 0 && Core.MouseHeld;
        public static bool GetKeyDown(KeyCode key) => Core.KeysDown.Contains(key);
    }

    /// <summary>Fixed steps: one FixedUpdate per frame, deltaTime = fixedDeltaTime = 0.02 s.</summary>
    public static class Time
    {
        public static float time => Core.Time;
        public static float deltaTime => Core.Dt;
        public static float fixedDeltaTime => Core.Dt;
        public static int frameCount => Core.FrameCount;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920 here, whereas Unity reports the size of the current
        /// window or display.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public struct LayerMask
    {
        static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        public int value { get; set; }

        /// <summary>
        /// Only Unity's built-in layer names are listed. A project's own layer names give -1 here,
        /// while Unity returns the index set for them in the tag and layer settings.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(Names, layerName);
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2,
    }
}
