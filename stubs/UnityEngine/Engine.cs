// Stand-in for the Unity engine: the engine loop (lifecycle messages, coroutines, invokes, destroy
// queue, bodies and contacts, mouse messages, scene loading) and the host-facing API
// UnityEngine.StandIn.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;

namespace UnityEngine.StandIn
{
    /// <summary>What the host and the tests drive the stand-in engine with.</summary>
    public static class Engine
    {
        /// <summary>SceneManager.LoadScene(name) runs build: it creates the scene's objects.</summary>
        public static void RegisterScene(string name, Action build) => Core.Scenes[name] = build;

        /// <summary>Same as SceneManager.LoadScene: at the end of the frame inside a frame, else at once.</summary>
        public static void LoadScene(string name) => SceneManagement.SceneManager.LoadScene(name);

        /// <summary>Destroys every object now (no callbacks), clears time, input and the quit flag.</summary>
        public static void Reset() => Core.Reset();

        /// <summary>Runs one frame of 0.02 s.</summary>
        public static void Frame() => Core.RunFrame();
        public static void Frames(int n) { for (int i = 0; i < n; i++) Core.RunFrame(); }
        /// <summary>Runs as many frames as the given game time takes.</summary>
        public static void Wait(float seconds) => Frames((int)Math.Ceiling(seconds / Core.Dt - 1e-4));

        public static bool QuitRequested { get; internal set; }

        public static void MouseMove(Vector3 screenPos) => Core.MousePosition = new Vector3(screenPos.x, screenPos.y, 0f);
        /// <summary>Presses button 0 (seen during the next frame); OnMouseDown / OnPointerDown go to
        /// the target, or with none to the object under the mouse, and OnMouseDrag each later frame
        /// while held.</summary>
        public static void MouseDown(GameObject target = null) => Core.MouseQueue.Enqueue((true, target));
        /// <summary>Releases button 0; OnMouseUp goes to the target, or to the pressed object when
        /// none is given; OnPointerUp too, and OnPointerClick when it is the pressed object.</summary>
        public static void MouseUp(GameObject target = null) => Core.MouseQueue.Enqueue((false, target));
        public static void KeyDown(KeyCode key) => Core.PendingKeys.Add(key);

        /// <summary>Like GameObject.Find ("a/b" paths), but also finds inactive objects.</summary>
        public static GameObject Find(string path) => Core.FindPath(path, true);

        /// <summary>The root GameObjects of the loaded scenes, DontDestroyOnLoad ones included.</summary>
        public static GameObject[] Roots => Core.Roots.ToArray();

        public static string PersistentDataPath { get => Application.persistentDataPath; set => Core.PersistentDataPath = value; }
        public static string DataPath { get => Application.dataPath; set => Core.DataPath = value; }

        /// <summary>A blank placeholder sprite of the given size in world units.</summary>
        public static Sprite CreateSprite(string name, Vector2 size) => new Sprite(name, size);
    }
}

namespace UnityEngine
{
    internal static class Core
    {
        internal const float Dt = 0.02f;
        internal enum Wait { None, Frame, Time, Fixed, EndOfFrame, Inner }

        internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float due)> s_PendingDestroy = new List<(Object, float)>();
        static Dictionary<(Component, Component), bool> s_Contacts = new Dictionary<(Component, Component), bool>();

        internal static int FrameCount;
        internal static float Time => (float)(FrameCount * 0.02);
        internal static string ActiveScene = "";
        internal static string PersistentDataPath, DataPath;
        static bool s_Building, s_InFrame, s_Loading;
        static string s_PendingScene;

        // Input
        internal static Vector3 MousePosition;
        internal static bool MouseHeld, MouseDownThisFrame, MouseUpThisFrame;
        internal static readonly Queue<(bool down, GameObject target)> MouseQueue = new Queue<(bool, GameObject)>();
        internal static readonly HashSet<KeyCode> PendingKeys = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        static (bool down, GameObject target)? s_MouseEvent;
        static GameObject s_PressTarget;

        sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public int Frame;
        }

        #region Reset and frame loop

        internal static void Reset()
        {
            foreach (var root in Roots.ToArray())
                foreach (var go in Subtree(root, true))
                {
                    go.m_Destroyed = true;
                    foreach (var c in go.m_Components) c.m_Destroyed = true;
                }
            Roots.Clear();
            s_Components.Clear();
            foreach (var co in s_Coroutines) co.m_Done = true;
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_PendingDestroy.Clear();
            s_Contacts.Clear();
            FrameCount = 0;
            ActiveScene = "";
            s_Building = s_InFrame = s_Loading = false;
            s_PendingScene = null;
            MousePosition = Vector3.zero;
            MouseHeld = MouseDownThisFrame = MouseUpThisFrame = false;
            MouseQueue.Clear();
            PendingKeys.Clear();
            KeysDown = new HashSet<KeyCode>();
            s_MouseEvent = null;
            s_PressTarget = null;
            StandIn.Engine.QuitRequested = false;
        }

        internal static void RunFrame()
        {
            if (s_InFrame) throw new InvalidOperationException("Engine.Frame was called inside a frame.");
            s_InFrame = true;
            try
            {
                FrameCount++;
                BeginInput();
                RunStarts();
                Broadcast(1); // FixedUpdate
                StepBodies();
                Contacts();
                ResumeCoroutines(Wait.Fixed);
                MouseMessages();
                Broadcast(2); // Update
                ResumeCoroutines(Wait.Frame);
                RunInvokes();
                Broadcast(3); // LateUpdate
                ResumeCoroutines(Wait.EndOfFrame);
                ProcessDestroys();
            }
            finally
            {
                s_InFrame = false;
            }
            if (s_PendingScene != null)
            {
                var name = s_PendingScene;
                s_PendingScene = null;
                LoadScene(name);
                ProcessDestroys();
            }
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var c in s_Components.ToArray())
                {
                    if (c.m_Started || !c.m_EnableCalled || c.m_Destroyed) continue;
                    c.m_Started = true;
                    any = true;
                    var start = FrameCall(c, 0);
                    if (start != null) Call(start, c, null);
                }
            }
        }

        static void Broadcast(int message)
        {
            foreach (var c in s_Components.ToArray())
            {
                var call = FrameCall(c, message);
                if (call != null && c.m_Started && c.m_EnableCalled && !c.m_Destroyed) Call(call, c, null);
            }
        }

        static void ProcessDestroys()
        {
            while (true)
            {
                var due = s_PendingDestroy.FindAll(e => e.due <= Time + 1e-4f);
                if (due.Count == 0) return;
                s_PendingDestroy.RemoveAll(e => e.due <= Time + 1e-4f);
                foreach (var e in due) DestroyNow(e.obj);
            }
        }

        #endregion

        #region Messages

        static readonly Dictionary<(Type, string, bool), MethodInfo> s_Methods = new Dictionary<(Type, string, bool), MethodInfo>();

        /// <summary>The method of that name, public or private, from the most derived type upward.</summary>
        internal static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            if (s_Methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(Component) && found == null; t = t.BaseType)
            {
                MethodInfo none = null, one = null;
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0 && none == null) none = m;
                    if (n == 1 && one == null) one = m;
                }
                found = withArg ? one ?? none : none;
            }
            s_Methods[key] = found;
            return found;
        }

        /// <summary>Calls a message method; an exception is logged, as Unity does, and the frame goes on.</summary>
        internal static void Send(Component c, string message, object arg = null)
        {
            var m = FindMethod(c.GetType(), message, arg != null);
            if (m == null) return;
            var ps = m.GetParameters();
            if (ps.Length == 1 && !ps[0].ParameterType.IsInstanceOfType(arg)) return;
            Call(CallOf(m), c, arg);
        }

        static void Call(Action<object, object> call, Component c, object arg)
        {
            try
            {
                call(c, arg);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static readonly Dictionary<MethodInfo, Action<object, object>> s_Calls = new Dictionary<MethodInfo, Action<object, object>>();

        // A compiled call (reflection's Invoke is too slow for every component every frame).
        static Action<object, object> CallOf(MethodInfo m)
        {
            if (s_Calls.TryGetValue(m, out var call)) return call;
            var target = Expression.Parameter(typeof(object));
            var arg = Expression.Parameter(typeof(object));
            var instance = Expression.Convert(target, m.DeclaringType);
            var ps = m.GetParameters();
            Expression body = ps.Length == 0 ? Expression.Call(instance, m) : Expression.Call(instance, m, Expression.Convert(arg, ps[0].ParameterType));
            call = Expression.Lambda<Action<object, object>>(body, target, arg).Compile();
            s_Calls[m] = call;
            return call;
        }

        static readonly string[] s_FrameMessages = { "Start", "FixedUpdate", "Update", "LateUpdate" };
        static readonly Dictionary<Type, Action<object, object>[]> s_FrameCalls = new Dictionary<Type, Action<object, object>[]>();

        static Action<object, object> FrameCall(Component c, int message)
        {
            var type = c.GetType();
            if (!s_FrameCalls.TryGetValue(type, out var calls))
            {
                calls = new Action<object, object>[s_FrameMessages.Length];
                for (int i = 0; i < calls.Length; i++)
                {
                    var m = FindMethod(type, s_FrameMessages[i], false);
                    if (m != null) calls[i] = CallOf(m);
                }
                s_FrameCalls[type] = calls;
            }
            return calls[message];
        }

        /// <summary>Sends a message to every component of the object.</summary>
        internal static void SendToObject(GameObject go, string message, object arg = null)
        {
            if (!Object.Alive(go)) return;
            foreach (var c in go.m_Components.ToArray())
                if (!c.m_Destroyed && c.m_Awoken) Send(c, message, arg);
        }

        #endregion

        #region Components and activation

        internal static T CreateComponent<T>(GameObject go) where T : Component => (T)CreateComponent(go, typeof(T));

        static Component CreateComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            s_Components.Add(c);
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asked for a type that can't be added: " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(go.m_Transform)) return go.m_Transform;
                return ReplaceTransform(go, type);
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && !req.IsAbstract && go.GetComponent(req) == null) AddComponent(go, req);
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
            {
                Debug.LogError("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added.");
                return null;
            }
            var c = CreateComponent(go, type);
            // In Unity, Awake and OnEnable run before AddComponent returns on an active object.
            // Here, while a scene builder runs, both wait until AwakePending runs after the
            // builder.
            if (!s_Building && go.activeInHierarchy)
            {
                Awake(c);
                if (go.activeInHierarchy) Enable(c);
            }
            return c;
        }

        static Transform ReplaceTransform(GameObject go, Type type)
        {
            var old = go.m_Transform;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.m_GameObject = go;
            t.m_Parent = old.m_Parent;
            t.m_Children.AddRange(old.m_Children);
            foreach (var child in t.m_Children) child.m_Parent = t;
            t.m_LocalPosition = old.m_LocalPosition;
            t.m_LocalRotation = old.m_LocalRotation;
            t.m_LocalScale = old.m_LocalScale;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = t;
            go.m_Components[go.m_Components.IndexOf(old)] = t;
            s_Components[s_Components.IndexOf(old)] = t;
            old.m_Destroyed = true;
            go.m_Transform = t;
            return t;
        }

        static void Awake(Component c)
        {
            if (c.m_Awoken || c.m_Destroyed) return;
            c.m_Awoken = true;
            Send(c, "Awake");
        }

        static void Enable(Component c)
        {
            if (!c.m_Awoken || c.m_EnableCalled || !c.EnabledFlag || c.m_Destroyed) return;
            c.m_EnableCalled = true;
            Send(c, "OnEnable");
        }

        static void Disable(Component c)
        {
            if (!c.m_EnableCalled) return;
            c.m_EnableCalled = false;
            Send(c, "OnDisable");
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.m_Enabled == value) return;
            b.m_Enabled = value;
            if (!b.m_Awoken || b.m_Destroyed || !b.m_GameObject.activeInHierarchy) return;
            if (value) Enable(b);
            else Disable(b);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.m_ActiveSelf == value) return;
            bool was = go.activeInHierarchy;
            go.m_ActiveSelf = value;
            HierarchyActivityChanged(go, was);
        }

        static void HierarchyActivityChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now) return;
            if (now) Activate(go);
            else Deactivate(go, true);
        }

        // Awake (first time) and OnEnable for the newly active part of the hierarchy; while a scene
        // builder runs, components not yet awake wait for the pass after it.
        static void Activate(GameObject go)
        {
            if (!go.m_ActiveSelf || go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed || (s_Building && !c.m_Awoken)) continue;
                if (!go.activeInHierarchy) return;
                Awake(c);
                if (go.activeInHierarchy) Enable(c);
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (go.activeInHierarchy) Activate(child.m_GameObject);
        }

        static void Deactivate(GameObject go, bool root)
        {
            if (!root && !go.m_ActiveSelf) return;
            foreach (var c in go.m_Components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
            }
            foreach (var child in go.m_Transform.m_Children.ToArray()) Deactivate(child.m_GameObject, false);
        }

        /// <summary>Awake and OnEnable, in creation order, for every active component not yet awake.</summary>
        static void AwakePending()
        {
            foreach (var c in s_Components.ToArray())
            {
                if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) continue;
                Awake(c);
                if (c.m_GameObject.activeInHierarchy) Enable(c);
            }
        }

        internal static void SetParent(Transform t, Transform parent, bool worldPositionStays)
        {
            if (parent == t.m_Parent) return;
            for (var p = parent; p != null; p = p.m_Parent)
                if (p == t)
                {
                    Debug.LogError("Can't make " + t.name + " a child of its own descendant.");
                    return;
                }
            var go = t.m_GameObject;
            bool was = go.activeInHierarchy;
            Vector3 pos = t.position, scale = t.lossyScale;
            Quaternion rot = t.rotation;
            Attach(t, parent);
            if (worldPositionStays)
            {
                t.position = pos;
                t.rotation = rot;
                var ps = parent == null ? Vector3.one : parent.lossyScale;
                t.m_LocalScale = new Vector3(Transform.Div(scale.x, ps.x), Transform.Div(scale.y, ps.y), Transform.Div(scale.z, ps.z));
            }
            HierarchyActivityChanged(go, was);
        }

        static void Attach(Transform t, Transform parent)
        {
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else Roots.Remove(t.m_GameObject);
            t.m_Parent = parent;
            if (parent != null) parent.m_Children.Add(t);
            else if (!t.m_GameObject.m_Destroyed) Roots.Add(t.m_GameObject);
        }

        #endregion

        #region Hierarchy queries

        /// <summary>The object and its descendants, depth first (inactive branches only if asked).</summary>
        internal static IEnumerable<GameObject> Subtree(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            var stack = new Stack<Transform>();
            stack.Push(go.m_Transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (!includeInactive && !t.m_GameObject.m_ActiveSelf) continue;
                yield return t.m_GameObject;
                for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
            }
        }

        /// <summary>All objects of the loaded scenes, depth first from each root.</summary>
        internal static IEnumerable<GameObject> Hierarchy(bool includeInactive)
        {
            foreach (var root in Roots.ToArray())
                foreach (var go in Subtree(root, includeInactive))
                    yield return go;
        }

        internal static GameObject FindPath(string path, bool includeInactive)
        {
            if (string.IsNullOrEmpty(path)) return null;
            bool rooted = path.StartsWith("/");
            var parts = path.Trim('/').Split('/');
            foreach (var go in Hierarchy(includeInactive))
            {
                var t = go.m_Transform;
                bool match = true;
                for (int i = parts.Length - 1; i >= 0 && match; i--)
                {
                    if (t == null || t.m_GameObject.name != parts[i]) match = false;
                    else t = t.m_Parent;
                }
                if (match && (!rooted || t == null)) return go;
            }
            return null;
        }

        #endregion

        #region Destroy

        internal static void Destroy(Object obj, float delay)
        {
            if (!Object.Alive(obj)) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
                return;
            }
            s_PendingDestroy.Add((obj, Time + Math.Max(0f, delay)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the Transform component is not permitted.");
            else if (obj is Component c) DestroyComponent(c);
            else obj.m_Destroyed = true;
        }

        static readonly HashSet<Object> s_Destroying = new HashSet<Object>();

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed || !s_Destroying.Add(go)) return;
            try
            {
                var all = new List<GameObject>(Subtree(go, true));
                foreach (var g in all)
                    foreach (var c in g.m_Components.ToArray())
                    {
                        Disable(c);
                        if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
                    }
                foreach (var g in all)
                    foreach (var c in g.m_Components.ToArray())
                        if (c.m_Awoken && !c.m_Destroyed) Send(c, "OnDestroy");
                if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
                else Roots.Remove(go);
                go.m_Transform.m_Parent = null;
                foreach (var g in all)
                {
                    g.m_Destroyed = true;
                    foreach (var c in g.m_Components) Forget(c);
                }
            }
            finally
            {
                s_Destroying.Remove(go);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed || !s_Destroying.Add(c)) return;
            try
            {
                Disable(c);
                if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
                if (c.m_Awoken) Send(c, "OnDestroy");
                c.m_GameObject.m_Components.Remove(c);
                Forget(c);
            }
            finally
            {
                s_Destroying.Remove(c);
            }
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            s_Components.Remove(c);
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, co => true);
                s_Invokes.RemoveAll(e => ReferenceEquals(e.Owner, mb));
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Any object marks the root of its tree here, so the whole hierarchy survives a scene
            // load. Unity applies DontDestroyOnLoad only to root objects and just logs a warning
            // for others.
            if (Object.Alive(go)) go.m_Transform.root.m_GameObject.m_DontDestroy = true;
        }

        #endregion

        #region Instantiate

        static readonly Assembly s_EngineAssembly = typeof(Core).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var type = original.GetType();
                var asset = (Object)(type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type));
                CopyFields(original, asset, new Dictionary<object, object>(), typeof(Object));
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var clone = CloneTree(source, map, pairs);
            clone.name = source.name + "(Clone)";
            foreach (var (from, to) in pairs)
            {
                CopyFields(from, to, map, typeof(Component));
                if (from is Behaviour fb) ((Behaviour)to).m_Enabled = fb.m_Enabled;
            }
            var t = clone.m_Transform;
            if (parent != null)
            {
                Attach(t, parent);
                if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
                else if (worldSpace) { t.position = source.m_Transform.position; t.rotation = source.m_Transform.rotation; }
            }
            else
            {
                t.m_LocalPosition = position ?? source.m_Transform.position;
                t.m_LocalRotation = rotation ?? source.m_Transform.rotation;
            }
            if (clone.activeInHierarchy) Activate(clone);
            return original is Component ? (Object)map[original] : clone;
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.m_ActiveSelf = source.m_ActiveSelf;
            var st = source.m_Transform;
            if (st.GetType() != typeof(Transform)) ReplaceTransform(go, st.GetType());
            var t = go.m_Transform;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            map[source] = go;
            map[st] = t;
            foreach (var c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = CreateComponent(go, c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in st.m_Children)
                Attach(CloneTree(child.m_GameObject, map, pairs).m_Transform, t);
            return go;
        }

        // Every instance field of the class chain below `stop`; the engine's own bookkeeping fields
        // ([NonSerialized] in this assembly) and delegates are left as the new object has them.
        static void CopyFields(object from, object to, Dictionary<object, object> map, Type stop)
        {
            for (var type = from.GetType(); type != null && type != stop && type != typeof(Behaviour)
                 && type != typeof(MonoBehaviour) && type != typeof(Transform); type = type.BaseType)
            {
                bool engine = type.Assembly == s_EngineAssembly;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engine && f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    // Every field is copied here, including private ones without [SerializeField]
                    // and fields of types Unity doesn't serialize. Unity's Instantiate copies only
                    // serialized fields and leaves the rest at the values the new object starts
                    // with.
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        // References into the copied hierarchy are remapped; lists and arrays get their own copy
        // (with remapped elements); other values and references are kept.
        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array array when array.Rank == 1:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return copy;
            }
            var type = value.GetType();
            if (type.IsGenericType)
            {
                var def = type.GetGenericTypeDefinition();
                if (def == typeof(List<>))
                {
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var item in (IList)value) list.Add(CopyValue(item, map));
                    return list;
                }
                if (def == typeof(Dictionary<,>) || def == typeof(HashSet<>) || def == typeof(Queue<>))
                    return Activator.CreateInstance(type, value);
            }
            return value;
        }

        #endregion

        #region Coroutines and invokes

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.m_GameObject.activeInHierarchy || owner.m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_Method = method };
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            if (co.m_Done) return;
            co.m_Wait = Wait.None;
            bool more;
            try
            {
                more = co.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (co.m_Done) return;
            if (!more)
            {
                co.m_Done = true;
                s_Coroutines.Remove(co);
                foreach (var waiter in co.m_Waiters.ToArray())
                    if (!waiter.m_Done && waiter.m_Wait == Wait.Inner) Step(waiter);
                return;
            }
            co.m_ResumeFrame = FrameCount + 1;
            switch (co.m_Routine.Current)
            {
                case WaitForSeconds w:
                    co.m_Wait = Wait.Time;
                    co.m_ResumeTime = Time + w.m_Seconds;
                    break;
                case WaitForFixedUpdate _:
                    co.m_Wait = Wait.Fixed;
                    break;
                case WaitForEndOfFrame _:
                    co.m_Wait = Wait.EndOfFrame;
                    break;
                case Coroutine inner:
                    WaitOn(co, inner);
                    break;
                case IEnumerator nested:
                    WaitOn(co, StartCoroutine(co.m_Owner, nested, null));
                    break;
                default:
                    co.m_Wait = Wait.Frame;
                    break;
            }
        }

        static void WaitOn(Coroutine co, Coroutine inner)
        {
            if (inner == null || inner.m_Done) co.m_Wait = Wait.Frame;
            else
            {
                co.m_Wait = Wait.Inner;
                inner.m_Waiters.Add(co);
            }
        }

        static void ResumeCoroutines(Wait phase)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                bool due;
                switch (co.m_Wait)
                {
                    case Wait.Frame: due = phase == Wait.Frame && co.m_ResumeFrame <= FrameCount; break;
                    case Wait.Time: due = phase == Wait.Frame && co.m_ResumeFrame <= FrameCount && Time + 1e-4f >= co.m_ResumeTime; break;
                    default: due = co.m_Wait == phase; break;
                }
                if (due) Step(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var co in s_Coroutines.ToArray())
                if (co.m_Owner == (object)owner && match(co))
                {
                    co.m_Done = true;
                    s_Coroutines.Remove(co);
                }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time) =>
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time + time, Frame = FrameCount });

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            s_Invokes.RemoveAll(e => e.Owner == (object)owner && (method == null || e.Method == method));

        static void RunInvokes()
        {
            foreach (var e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e) || e.Frame >= FrameCount || Time + 1e-4f < e.Due) continue;
                s_Invokes.Remove(e);
                if (FindMethod(e.Owner.GetType(), e.Method, false) == null)
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                else Send(e.Owner, e.Method);
            }
        }

        #endregion

        #region Bodies and contacts

        static void StepBodies()
        {
            foreach (var c in s_Components.ToArray())
            {
                if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) continue;
                if (c is Rigidbody2D rb2) rb2.Step(Dt);
                else if (c is Rigidbody rb) rb.Step(Dt);
            }
        }

        static void Contacts()
        {
            var c2 = new List<Collider2D>();
            var c3 = new List<Collider>();
            foreach (var c in s_Components)
            {
                if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) continue;
                if (c is Collider2D a && a.enabled) c2.Add(a);
                else if (c is Collider b && b.enabled) c3.Add(b);
            }
            var now = new Dictionary<(Component, Component), bool>();
            for (int i = 0; i < c2.Count; i++)
                for (int j = i + 1; j < c2.Count; j++)
                {
                    Collider2D a = c2[i], b = c2[j];
                    if (a.m_GameObject == b.m_GameObject) continue;
                    var rb = a.attachedRigidbody;
                    if (rb != null && rb == b.attachedRigidbody) continue;
                    Bounds ba = a.bounds, bb = b.bounds;
                    // A contact here is an overlap of the two bounding boxes, so colliders whose
                    // real shapes don't touch can still count. A pair is also tested when neither
                    // collider has a Rigidbody. Unity tests the actual shapes and sends collision
                    // and trigger messages only when at least one of the pair has a Rigidbody.
                    if (ba.min.x < bb.max.x && bb.min.x < ba.max.x && ba.min.y < bb.max.y && bb.min.y < ba.max.y)
                        now[(a, b)] = a.isTrigger || b.isTrigger;
                }
            for (int i = 0; i < c3.Count; i++)
                for (int j = i + 1; j < c3.Count; j++)
                {
                    Collider a = c3[i], b = c3[j];
                    if (a.m_GameObject == b.m_GameObject) continue;
                    var rb = a.attachedRigidbody;
                    if (rb != null && rb == b.attachedRigidbody) continue;
                    Bounds ba = a.bounds, bb = b.bounds;
                    if (ba.min.x < bb.max.x && bb.min.x < ba.max.x && ba.min.y < bb.max.y && bb.min.y < ba.max.y
                        && ba.min.z < bb.max.z && bb.min.z < ba.max.z)
                        now[(a, b)] = a.isTrigger || b.isTrigger;
                }
            // This pass moves no body and changes no velocity: overlapping solid colliders only
            // receive OnCollision messages. Unity's physics also keeps such colliders from passing
            // through each other.
            var before = s_Contacts;
            s_Contacts = now;
            foreach (var pair in now)
            {
                string stage = before.ContainsKey(pair.Key) ? "Stay" : "Enter";
                ContactMessage(pair.Key.Item1, pair.Key.Item2, pair.Value, stage);
                ContactMessage(pair.Key.Item2, pair.Key.Item1, pair.Value, stage);
            }
            foreach (var pair in before)
            {
                if (now.ContainsKey(pair.Key)) continue;
                ContactMessage(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit");
                ContactMessage(pair.Key.Item2, pair.Key.Item1, pair.Value, "Exit");
            }
        }

        static void ContactMessage(Component self, Component other, bool trigger, string stage)
        {
            if (self.m_Destroyed || !Object.Alive(self.m_GameObject)) return;
            bool is2D = self is Collider2D;
            var message = (trigger ? "OnTrigger" : "OnCollision") + stage + (is2D ? "2D" : "");
            bool handled = false;
            foreach (var c in self.m_GameObject.m_Components)
                handled |= FindMethod(c.GetType(), message, true) != null;
            if (!handled) return;
            object arg = trigger ? other
                : is2D ? new Collision2D((Collider2D)self, (Collider2D)other) : (object)new Collision((Collider)other);
            SendToObject(self.m_GameObject, message, arg);
        }

        #endregion

        #region Input and mouse messages

        static void BeginInput()
        {
            MouseDownThisFrame = MouseUpThisFrame = false;
            s_MouseEvent = null;
            if (MouseQueue.Count > 0)
            {
                var e = MouseQueue.Dequeue();
                s_MouseEvent = e;
                if (e.down) { MouseDownThisFrame = true; MouseHeld = true; }
                else { MouseUpThisFrame = true; MouseHeld = false; }
            }
            KeysDown = new HashSet<KeyCode>(PendingKeys);
            PendingKeys.Clear();
        }

        static void MouseMessages()
        {
            if (s_MouseEvent.HasValue)
            {
                var (down, target) = s_MouseEvent.Value;
                if (down)
                {
                    s_PressTarget = target = target ?? ObjectUnderMouse();
                    if (!Object.Alive(target) || !target.activeInHierarchy) return;
                    SendToObject(target, "OnMouseDown");
                    // Pointer handlers get the event straight from the object found by the
                    // collider test, or the one the host gave, with no EventSystem or raycaster
                    // involved. In Unity these events come from an EventSystem raycast, which for
                    // UI hits graphics rather than colliders.
                    PointerEvent<IPointerDownHandler>(target, h => h.OnPointerDown(NewPointerData()));
                }
                else
                {
                    var pressed = s_PressTarget;
                    s_PressTarget = null;
                    var upTarget = target ?? pressed;
                    if (!Object.Alive(upTarget) || !upTarget.activeInHierarchy) return;
                    // Only OnMouseDown, OnMouseUp and OnMouseDrag are ever sent here. Unity also
                    // sends OnMouseUpAsButton, OnMouseEnter, OnMouseOver and OnMouseExit.
                    SendToObject(upTarget, "OnMouseUp");
                    PointerEvent<IPointerUpHandler>(upTarget, h => h.OnPointerUp(NewPointerData()));
                    if (upTarget == pressed) PointerEvent<IPointerClickHandler>(upTarget, h => h.OnPointerClick(NewPointerData()));
                }
            }
            else if (MouseHeld && Object.Alive(s_PressTarget) && s_PressTarget.activeInHierarchy)
                SendToObject(s_PressTarget, "OnMouseDrag");
        }

        // As Unity's mouse events: the object whose enabled collider (2D or 3D, triggers too) the
        // main camera's ray through the mouse meets first; null when it meets none.
        static GameObject ObjectUnderMouse()
        {
            var camera = Camera.main;
            if (camera == null) return null;
            Vector3 origin = camera.ScreenToWorldPoint(MousePosition), direction = camera.transform.forward;
            GameObject nearest = null;
            float best = float.PositiveInfinity;
            foreach (var c in s_Components)
            {
                if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) continue;
                Bounds b;
                // Colliders are tested by their bounding boxes, so a point inside the box but
                // outside a round or slanted collider still picks it. No layer is skipped, whereas
                // Unity's mouse events ignore objects on the Ignore Raycast layer.
                if (c is Collider2D a && a.enabled) b = a.bounds;
                else if (c is Collider d && d.enabled) b = d.bounds;
                else continue;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                if (Slab(b.min.x, b.max.x, origin.x, direction.x, ref near, ref far) &&
                    Slab(b.min.y, b.max.y, origin.y, direction.y, ref near, ref far) &&
                    Slab(b.min.z, b.max.z, origin.z, direction.z, ref near, ref far) &&
                    near >= 0f && near < best)
                {
                    best = near;
                    nearest = c.m_GameObject;
                }
            }
            return nearest;
        }

        // Narrows [near, far] to the part of the ray origin + t direction within [min, max] on one
        // axis; false when nothing is left.
        static bool Slab(float min, float max, float origin, float direction, ref float near, ref float far)
        {
            if (Math.Abs(direction) < 1e-6f) return origin >= min && origin <= max;
            float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }

        /// <summary>
        /// The event data has no EventSystem, and only the button and position are set. Fields such
        /// as pointerPress or pressPosition, which Unity's input module fills in, stay at their
        /// defaults.
        /// </summary>
        static PointerEventData NewPointerData() =>
            new PointerEventData(null) { button = PointerEventData.InputButton.Left, position = MousePosition };

        // Like Unity's ExecuteEvents: the first object from the target upward that has an active,
        // enabled handler gets the event.
        static void PointerEvent<T>(GameObject target, Action<T> call) where T : class
        {
            for (var t = target.m_Transform; t != null; t = t.m_Parent)
            {
                var handlers = new List<T>();
                foreach (var c in t.m_GameObject.m_Components)
                    if (c is T h && !c.m_Destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(h);
                if (handlers.Count == 0) continue;
                foreach (var h in handlers)
                {
                    try { call(h); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                return;
            }
        }

        #endregion

        #region Scenes

        internal static void RequestScene(string name)
        {
            if (!Scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (s_InFrame || s_Loading) s_PendingScene = name;
            else LoadScene(name);
        }

        // Destroys the scene's objects (all but DontDestroyOnLoad ones), runs the builder with Awake
        // and OnEnable held back, then runs them in creation order.
        static void LoadScene(string name)
        {
            s_Loading = true;
            try
            {
                foreach (var root in Roots.ToArray())
                    if (!root.m_DontDestroy) DestroyGameObject(root);
                s_PendingDestroy.RemoveAll(e => !Object.Alive(e.obj));
                ActiveScene = name;
                s_Building = true;
                try { Scenes[name](); }
                finally { s_Building = false; }
                AwakePending();
            }
            finally
            {
                s_Loading = false;
            }
            if (s_PendingScene != null && !s_InFrame)
            {
                var next = s_PendingScene;
                s_PendingScene = null;
                LoadScene(next);
            }
        }

        #endregion
    }
}
