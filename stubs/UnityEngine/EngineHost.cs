// Stand-in for the Unity player loop (UnityEngine core), seen from the host: scenes, templates
// (prefabs), the frame loop with Unity's lifecycle rules, Instantiate cloning, deferred Destroy,
// coroutines, the SynchronizationContext of the game thread, input feeding, log and settings.
// The UI part (pointer, selection, typing) is in stubs/UnityEngine.UI/EngineHostUI.cs.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine.Events;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>
        /// A fixed screen size, where Unity reports the size of the actual window or display.
        /// </summary>
        internal const int ScreenWidth = 1920, ScreenHeight = 1080;
        /// <summary>
        /// Each Frame advances time by exactly this much, whatever real time passes, unlike Unity's
        /// measured deltaTime.
        /// </summary>
        internal const float FrameTime = 1f / 60f;
        internal static string s_Version = "1.0", s_CompanyName = "DefaultCompany", s_ProductName = "DefaultProduct";
        internal static readonly string[] s_LayerNames = new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" }
            .Concat(Enumerable.Repeat("", 26)).ToArray();
        internal static float s_Time;
        internal static int s_FrameCount;
        internal static bool s_InFixedStep;
        internal static string s_SceneName = "";
        internal static readonly List<string> s_GuiLines = new List<string>();
        internal static readonly List<string> s_GuiPresses = new List<string>();
        internal static List<Vector3> s_GLVertices = new List<Vector3>();

        private static readonly List<GameObject> s_All = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();
        private static readonly GameContext s_Context = new GameContext();
        private static readonly Dictionary<int, (string Name, Action Build)> s_Scenes = new Dictionary<int, (string, Action)>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> s_Fields = new ConcurrentDictionary<Type, FieldInfo[]>();
        private static readonly HashSet<Type> s_StopTypes = new HashSet<Type>
        {
            typeof(object), typeof(ValueType), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform)
        };

        private static string s_PersistentDataPath;
        private static GameObject s_Holder;
        private static GameObject s_MouseOver;
        private static bool s_Building;
        private static bool s_InEndOfFrame;
        private static double s_FixedAccumulator;
        private static int? s_PendingLoad;

        public static event Action OnUpdate;

        public static List<string> LogLines { get; } = new List<string>();
        public static IReadOnlyList<string> GuiLines => s_GuiLines;
        public static IReadOnlyList<Vector3> GLVertices => s_GLVertices;
        public static string Clipboard { get; set; } = "";

        public static string PersistentDataPath
        {
            // This is Unity's Linux layout, used on every platform here; on Windows Unity puts
            // persistentDataPath under AppData LocalLow instead.
            get => s_PersistentDataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d",
                s_CompanyName, s_ProductName);
            set => s_PersistentDataPath = value;
        }

        public static void Configure(string version, string companyName, string productName)
        {
            s_Version = version;
            s_CompanyName = companyName;
            s_ProductName = productName;
        }

        public static void SetLayerName(int layer, string name) => s_LayerNames[layer] = name ?? "";

        // ---- Scenes, templates, objects

        public static void RegisterScene(int buildIndex, string name, Action build) => s_Scenes[buildIndex] = (name, build);
        /// <summary>
        /// An unknown name turns into index -1, so the error names -1 rather than the scene name
        /// that Unity's message gives.
        /// </summary>
        public static void LoadScene(string name)
            => LoadScene(s_Scenes.Where(s => s.Value.Name == name).Select(s => s.Key).DefaultIfEmpty(-1).First());

        // Objects built while build() runs wake afterwards, object by object in creation order, so
        // the builder can wire serialized fields first.
        public static void LoadScene(int buildIndex)
        {
            Enter();
            if (!s_Scenes.TryGetValue(buildIndex, out (string Name, Action Build) scene))
            {
                Debug.LogError("Scene " + buildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Roots().FindAll(root => !root.m_KeepOnLoad).ForEach(DestroyNow);
            s_SceneName = scene.Name;
            s_Building = true;
            Try(scene.Build);
            s_Building = false;
            s_All.ToList().ForEach(WakeComponents);
        }

        internal static AsyncOperation RequestLoad(int buildIndex)
        {
            // Only the last request made before the next Frame is loaded, at the start of that
            // Frame; Unity's SceneManager.LoadScene also finishes in the next frame.
            s_PendingLoad = buildIndex;
            return new AsyncOperation();
        }

        public static GameObject CreatePrefab(string name)
        {
            if (s_Holder == null)
            {
                // Unity's prefabs are assets outside any scene. Here they are inactive objects
                // under one holder that survives scene loads and is left out of Roots, so
                // GameObjects and Find skip them.
                s_Holder = new GameObject("Templates") { m_ActiveSelf = false, m_KeepOnLoad = true };
            }
            var template = new GameObject(name);
            template.transform.SetParent(s_Holder.transform, false);
            return template;
        }

        public static IEnumerable<GameObject> GameObjects => Roots().SelectMany(root => root.Tree(true)).ToList();
        public static GameObject Find(string name) => GameObjects.FirstOrDefault(go => go.activeInHierarchy && go.name == name);

        internal static List<GameObject> Roots() => s_All.FindAll(g => g.transform.m_Parent == null && !ReferenceEquals(g, s_Holder));
        internal static void Register(GameObject go) => s_All.Add(go);

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go != null)
            {
                go.transform.root.m_GameObject.m_KeepOnLoad = true;
            }
        }

        // ---- Frame loop

        public static void Frame()
        {
            Enter();
            s_FrameCount++;
            if (s_PendingLoad is int index)
            {
                s_PendingLoad = null;
                LoadScene(index);
            }
            Input.BeginFrame();
            for (int n = s_Posted.Count; n > 0 && s_Posted.TryDequeue(out Action posted); n--)
            {
                Try(posted);
            }
            s_Behaviours.ToList().ForEach(Begin);
            s_FixedAccumulator += FrameTime;
            s_InFixedStep = true;
            while (s_FixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Phase("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            s_InFixedStep = false;
            MouseOver();
            Phase("Update");
            RunCoroutines(false);
            Array.ForEach(OnUpdate?.GetInvocationList() ?? new Delegate[0], handler => Try((Action)handler));
            Phase("LateUpdate");
            s_GuiLines.Clear();
            Phase("OnGUI");
            Phase("OnRenderObject");
            // Destruction waits until after OnGUI and OnRenderObject, whereas Unity destroys
            // objects after the update loop but before rendering.
            while (s_PendingDestroy.Count > 0)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                Array.ForEach(batch, DestroyNow);
            }
            RunCoroutines(true);
            s_Time += FrameTime;
        }

        // Destroys everything (templates too) and clears the per-run state; scenes and settings stay.
        public static void Reset()
        {
            Enter();
            s_All.FindAll(go => go.transform.m_Parent == null).ForEach(DestroyNow);
            s_All.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            while (s_Posted.TryDequeue(out _))
            {
            }
            s_Holder = s_MouseOver = null;
            s_PendingLoad = null;
            s_SceneName = "";
            s_GuiPresses.Clear();
            s_GuiLines.Clear();
            s_GLVertices = new List<Vector3>();
            Input.Clear();
            Physics.Clear();
            PlayerPrefs.Unload();
            lock (LogLines)
            {
                LogLines.Clear();
            }
            s_FixedAccumulator = s_Time = s_FrameCount = 0;
        }

        private static void Enter()
        {
            if (SynchronizationContext.Current != s_Context)
            {
                SynchronizationContext.SetSynchronizationContext(s_Context);
            }
        }

        private static void Try(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        // Start comes first, before the first per-frame message of a component.
        private static void Phase(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Running && Message(mb.GetType(), message) != null)
                {
                    Begin(mb);
                    if (mb.m_Running)
                    {
                        Send(mb, message);
                    }
                }
            }
        }

        private static void Begin(MonoBehaviour mb)
        {
            if (mb.m_Running && !mb.m_Started)
            {
                mb.m_Started = true;
                Send(mb, "Start");
            }
        }

        private static void MouseOver()
        {
            Camera camera = Camera.main;
            var hits = new RaycastHit[1];
            // One raycast from the main camera decides the object under the mouse, and only
            // OnMouseEnter and OnMouseExit are sent. Unity also sends OnMouseOver every frame,
            // plus OnMouseDown, OnMouseUp and OnMouseDrag for buttons.
            bool hit = camera != null && Physics.RaycastNonAlloc(camera.ScreenPointToRay(Input.mousePosition), hits) > 0;
            GameObject target = hit ? hits[0].collider.gameObject : null;
            if (!ReferenceEquals(target, s_MouseOver))
            {
                GameObject previous = s_MouseOver;
                s_MouseOver = target;
                if (previous != null)
                {
                    SendAll(previous, "OnMouseExit");
                }
                if (target != null)
                {
                    SendAll(target, "OnMouseEnter");
                }
            }
        }

        // ---- Messages and lifecycle

        // The most derived method of that name (private ones too) taking at most one parameter.
        private static MethodInfo Message(Type type, string name)
        {
            if (!s_Messages.TryGetValue((type, name), out MethodInfo found))
            {
                const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = Array.Find(t.GetMethods(flags), m => m.Name == name && !m.IsGenericMethod && m.GetParameters().Length <= 1);
                }
                s_Messages[(type, name)] = found;
            }
            return found;
        }

        internal static void Send(MonoBehaviour mb, string name, object argument = null)
        {
            MethodInfo method = Message(mb.GetType(), name);
            if (method != null)
            {
                Try(() =>
                {
                    // Every message whose method returns an IEnumerator runs as a coroutine here,
                    // Awake and Update included; Unity does that only for some messages, such as
                    // Start.
                    if (method.Invoke(mb, method.GetParameters().Length == 0 ? null : new[] { argument }) is IEnumerator routine)
                    {
                        StartCoroutine(mb, routine);
                    }
                });
            }
        }

        internal static void SendAll(GameObject go, string name, object argument = null)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (mb.m_Running)
                {
                    Send(mb, name, argument);
                }
            }
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                s_Behaviours.Add(mb);
                if (!s_Building && c.m_GameObject.activeInHierarchy)
                {
                    Wake(mb);
                }
            }
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Destroyed && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
            }
            Enable(mb);
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (mb.m_Enabled && mb.m_Awoken && !mb.m_Running && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_Running = true;
                Send(mb, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (mb.m_Running)
            {
                mb.m_Running = false;
                Send(mb, "OnDisable");
            }
        }

        // Components of one object in order; stops if one of them deactivates or destroys it.
        private static void WakeComponents(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                {
                    return;
                }
                Wake(mb);
            }
        }

        private static void WakeTree(GameObject go)
        {
            WakeComponents(go);
            go.transform.m_Children.FindAll(child => child.m_GameObject.activeInHierarchy).ForEach(child => WakeTree(child.m_GameObject));
        }

        // Deactivation stops the coroutines of the object's behaviours, as in Unity.
        private static void SleepTree(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                s_Coroutines.ForEach(co => co.m_Done |= ReferenceEquals(co.m_Owner, mb));
                Disable(mb);
            }
            go.transform.m_Children.FindAll(child => child.m_GameObject.m_ActiveSelf).ForEach(child => SleepTree(child.m_GameObject));
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now && !was && !s_Building)
            {
                WakeTree(go);
            }
            else if (was && !now)
            {
                SleepTree(go);
            }
        }

        // ---- Destroy: deferred to the end of the frame

        internal static void DestroyLater(Object obj)
        {
            if (!Object.IsNull(obj) && !s_PendingDestroy.Contains(obj))
            {
                s_PendingDestroy.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            // Destroying a Transform is skipped silently; Unity also refuses it but logs an error.
            if (Object.IsNull(obj) || obj is Transform)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    SleepTree(go);
                }
                DestroyTree(go);
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                return;
            }
            if (obj is Component c)
            {
                Teardown(c);
                c.m_GameObject.m_Components.Remove(c);
            }
            obj.m_Destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            Array.ForEach(go.m_Components.ToArray(), Teardown);
            go.transform.m_Children.ToList().ForEach(child => DestroyTree(child.m_GameObject));
            go.m_Destroyed = true;
            s_All.Remove(go);
        }

        private static void Teardown(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                if (mb.m_Awoken)
                {
                    Send(mb, "OnDestroy");
                }
                s_Behaviours.Remove(mb);
            }
            c.m_Destroyed = true;
        }

        // ---- Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        // Runs the coroutine to its next yield and notes what it waits for.
        private static void Step(Coroutine co)
        {
            try
            {
                if (co.m_Routine.MoveNext())
                {
                    co.m_Wait = co.m_Routine.Current;
                    co.m_ResumeFrame = s_FrameCount + (co.m_Wait is WaitForEndOfFrame && !s_InEndOfFrame ? 0 : 1);
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            co.m_Done = true;
        }

        // A coroutine resumes at the earliest in the frame after its yield, except that
        // WaitForEndOfFrame resumes at the end of the frame it was yielded in (before that end).
        // A destroyed owner stops its coroutines here (a deactivated one at once, in SleepTree).
        private static void RunCoroutines(bool endOfFrame)
        {
            s_InEndOfFrame = endOfFrame;
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                co.m_Done |= !co.m_Owner || !co.m_Owner.m_GameObject.activeInHierarchy;
                if (!co.m_Done && endOfFrame == co.m_Wait is WaitForEndOfFrame && co.m_ResumeFrame <= s_FrameCount)
                {
                    bool ready = false;
                    Try(() => ready = !(co.m_Wait is WaitUntil until) || until.m_Predicate());
                    if (ready)
                    {
                        Step(co);
                    }
                }
            }
            s_Coroutines.RemoveAll(co => co.m_Done);
            s_InEndOfFrame = false;
        }

        // ---- Instantiate: the whole hierarchy, with serialized fields copied and remapped

        // Without a parent the copy keeps the original's world place unless given one; under a
        // parent it keeps the local one.
        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(RefComparer.Instance);
            GameObject source = original as GameObject ?? ((Component)(Object)original).m_GameObject;
            GameObject copy = CopyTree(source, map);
            copy.m_Name = source.m_Name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Transform from)
                {
                    var to = (Transform)pair.Value;
                    to.localPosition = from.localPosition;
                    to.localRotation = from.localRotation;
                    to.localScale = from.localScale;
                }
                if (pair.Key is Behaviour behaviour)
                {
                    ((Behaviour)pair.Value).m_Enabled = behaviour.m_Enabled;
                }
                if (pair.Key is Component)
                {
                    CopyMembers(pair.Key, pair.Value, map, 0);
                }
            }
            Transform root = copy.transform;
            if (parent != null)
            {
                root.m_Parent = parent;
                parent.m_Children.Add(root);
            }
            if (position.HasValue || parent == null)
            {
                root.position = position ?? source.transform.position;
                root.rotation = rotation ?? source.transform.rotation;
            }
            s_Behaviours.AddRange(map.Values.OfType<MonoBehaviour>());
            if (!s_Building && copy.activeInHierarchy)
            {
                WakeTree(copy);
            }
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.m_Name, !(source.transform is RectTransform))
            {
                m_ActiveSelf = source.m_ActiveSelf,
                tag = source.tag,
                layer = source.layer
            };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.m_Components.Skip(1))
            {
                var component = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(component);
                map[c] = component;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                Transform childCopy = CopyTree(child.m_GameObject, map).transform;
                childCopy.m_Parent = copy.transform;
                copy.transform.m_Children.Add(childCopy);
            }
            return copy;
        }

        private static void CopyMembers(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo field in SerializedFields(from.GetType()))
            {
                field.SetValue(to, CopyValue(field.GetValue(from), map, depth));
            }
        }

        // References into the copied hierarchy point to the copies; the rest is copied by value.
        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out object mapped) ? mapped : o;
                case UnityEventBase e:
                    return e.Clone(target => target != null && map.TryGetValue(target, out object m) ? m : target);
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                    }
                    return arrayCopy;
                case IList list:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(CopyValue(item, map, depth));
                    }
                    return listCopy;
            }
            Type type = value.GetType();
            // Past eight levels of nested plain objects the value is shared instead of copied;
            // Unity's serializer stops at a depth of ten.
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType && type.Namespace == "UnityEngine" || depth > 8)
            {
                return value;
            }
            object copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
            CopyMembers(value, copy, map, depth + 1);
            return copy;
        }

        // Unity's serialized fields: public or [SerializeField], not static, readonly or
        // [NonSerialized], of a type Unity serializes, through the base classes.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            return s_Fields.GetOrAdd(type, key =>
            {
                var fields = new List<FieldInfo>();
                for (Type t = key; !s_StopTypes.Contains(t); t = t.BaseType)
                {
                    fields.AddRange(t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                            && IsSerializable(f.FieldType, false)));
                }
                return fields.ToArray();
            });
        }

        // Primitives, enums, strings, engine objects and structs, UnityEvents, [Serializable]
        // types, and arrays or lists of those.
        private static bool IsSerializable(Type t, bool element)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray || t.IsGenericType)
            {
                bool list = t.IsArray ? t.GetArrayRank() == 1 : t.GetGenericTypeDefinition() == typeof(List<>);
                return !element && list && IsSerializable(t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0], true);
            }
            return !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                && (t.IsValueType && t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false));
        }

        private sealed class RefComparer : IEqualityComparer<object>
        {
            public static readonly RefComparer Instance = new RefComparer();
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }

        // Continuations of awaits in the scripts come back here and run during the next Frame.
        private sealed class GameContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => s_Posted.Enqueue(() => d(state));
            /// <summary>
            /// Send runs the callback at once on the calling thread, even off the game thread,
            /// whereas Unity's context queues such a call for the main thread and waits for it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
        }

        // ---- Input, GUI, log

        public static void KeyDown(KeyCode key) => Input.Feed(key, true);
        public static void KeyUp(KeyCode key) => Input.Feed(key, false);
        public static void MouseButton(int button, bool down) => Input.Feed(KeyCode.Mouse0 + button, down);
        public static void MouseMove(Vector2 position) => Input.s_MousePosition = position;
        public static void Scroll(float dy) => Input.s_PendingScroll += dy;
        public static void PressGuiButton(string text) => s_GuiPresses.Add(text);

        public static void Focus(bool focused)
        {
            Enter();
            s_Behaviours.FindAll(mb => mb.m_Running).ForEach(mb => Send(mb, "OnApplicationFocus", focused));
        }

        internal static void Log(string level, object message)
        {
            string line = "[" + level + "] " + (message ?? "Null");
            lock (LogLines)
            {
                Console.WriteLine(line);
                LogLines.Add(line);
            }
        }
    }
}
