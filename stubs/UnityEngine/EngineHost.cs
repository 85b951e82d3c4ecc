// Stand-in for the Unity player's engine loop (not part of Unity's API): it keeps the live objects,
// runs the lifecycle messages, coroutines, destroys and scene loads frame by frame on simulated
// time, clones objects for Instantiate, and gives scene and prefab fields their blank placeholders.
// The player (player/) and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitFor;
        internal int yieldFrame;
        internal double resumeAt;
    }

    public static class EngineHost
    {
        public static string PersistentDataPath = "save";
        public static RuntimePlatform Platform = RuntimePlatform.Android;
        public static SystemLanguage Language = SystemLanguage.English;
        public static bool Offline;
        public static string StubServer;
        // The seed of UnityEngine.Random at boot; null draws a new one at each launch, as on a device.
        public static int? RandomSeed;

        public static bool QuitRequested;
        public static int ExceptionCount;
        public static readonly List<string> LogLines = new List<string>();
        public static Action<string> LogSink = line => Console.Error.WriteLine(line);

        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<string, Action> sceneDefinitions = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabDefinitions = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Stack<List<GameObject>> building = new Stack<List<GameObject>>();
        static readonly HashSet<GameObject> pendingInit = new HashSet<GameObject>();
        static readonly Dictionary<GameObject, int> placeholderDepth = new Dictionary<GameObject, int>();
        static int assetBuilding;
        static bool inFrame;
        static string pendingScene;
        static Scene activeScene = new Scene("Untitled");

        // ---- set-up -------------------------------------------------------------------------

        public static void Reset()
        {
            foreach (GameObject go in live) MarkDestroyed(go);
            live.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            sceneDefinitions.Clear();
            prefabDefinitions.Clear();
            prefabs.Clear();
            pendingInit.Clear();
            placeholderDepth.Clear();
            pendingScene = null;
            activeScene = new Scene("Untitled");
            Resources.Clear();
            Time.now = 0;
            Time.frames = 0;
            Time.timeScale = 1f;
            inFrame = false;
            Random.rng = RandomSeed.HasValue ? new System.Random(RandomSeed.Value) : new System.Random();
            Input.keyUp = KeyCode.None;
            Input.touched = false;
            QuitRequested = false;
            ExceptionCount = 0;
            LogLines.Clear();
            Social.Reset();
            System.IO.Directory.CreateDirectory(PersistentDataPath);
            PlayerPrefs.Load();
        }

        /// <summary>A hidden object kept for the whole run, from which a stand-in library does its work.</summary>
        public static T Hidden<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.hideFlags = HideFlags.HideAndDontSave;
            Object.DontDestroyOnLoad(go);
            return go.AddComponent<T>();
        }

        public static void RegisterScene(string name, Action definition) { sceneDefinitions[name] = definition; }

        public static void RegisterPrefab(string path, Func<GameObject> definition) { prefabDefinitions[path] = definition; }

        public static GameObject GetPrefab(string path)
        {
            GameObject prefab;
            if (prefabs.TryGetValue(path, out prefab)) return prefab;
            Func<GameObject> definition;
            if (!prefabDefinitions.TryGetValue(path, out definition)) return null;
            assetBuilding++;
            try { Deferred(() => prefab = definition(), true); }
            finally { assetBuilding--; }
            prefab.name = path.Substring(path.LastIndexOf('/') + 1);
            prefabs[path] = prefab;
            return prefab;
        }

        public static void LoadScene(string name) { pendingScene = name; }

        public static void BuildScene(string name)
        {
            Action definition;
            if (!sceneDefinitions.TryGetValue(name, out definition))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            activeScene = new Scene(name);
            Activate(Deferred(definition, true));
        }

        // ---- the frame ----------------------------------------------------------------------

        // Commands run between frames count as input to the next frame, as touches do in the engine.
        static int CurrentFrame { get { return inFrame ? Time.frames : Time.frames + 1; } }
        static double CurrentTime { get { return inFrame ? Time.now : Time.now + Time.deltaTime; } }

        /// <summary>
        /// Each frame sends only Start, Update and LateUpdate, with coroutines between the last
        /// two, then due destroys and a pending scene load; Unity's player loop also runs
        /// FixedUpdate, physics, OnGUI and rendering callbacks, none of which are called here.
        /// </summary>
        public static void Frame()
        {
            Time.frames++;
            Time.now += Time.deltaTime;
            inFrame = true;
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.destroyed || !b.awoken || b.started || !b.isActiveAndEnabled || !(b is MonoBehaviour)) continue;
                b.started = true;
                if (CallMessage(b, "Start") is IEnumerator routine) ((MonoBehaviour)b).StartCoroutine(routine);
            }
            foreach (Behaviour b in behaviours.ToArray())
                if (!b.destroyed && b.started && b.isActiveAndEnabled) CallMessage(b, "Update");
            RunCoroutines();
            foreach (Behaviour b in behaviours.ToArray())
                if (!b.destroyed && b.started && b.isActiveAndEnabled) CallMessage(b, "LateUpdate");
            var due = pendingDestroys.Where(p => p.Value <= Time.now + 1e-9).ToList();
            pendingDestroys.RemoveAll(due.Contains);
            foreach (var p in due) DestroyNow(p.Key);
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                foreach (GameObject root in live.Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToList())
                    DestroyNow(root);
                BuildScene(name);
            }
            behaviours.RemoveAll(b => b.destroyed);
            Input.keyUp = KeyCode.None;
            Input.touched = false;
            inFrame = false;
        }

        public static void PressKey(KeyCode key) { Input.keyUp = key; }

        public static void Touch() { Input.touched = true; }

        public static void SendToAll(string message, params object[] args)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (!b.destroyed && b.awoken && b.gameObject.activeInHierarchy) CallMessage(b, message, args);
        }

        public static void ApplicationQuit()
        {
            SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        // ---- objects ------------------------------------------------------------------------

        internal static void Register(GameObject go)
        {
            go.rootScene = activeScene;
            if (assetBuilding > 0) go.isAsset = true;
            else live.Add(go);
            if (building.Count > 0)
            {
                building.Peek().Add(go);
                if (!go.isAsset) pendingInit.Add(go);
            }
            else go.lastActive = true;
        }

        internal static void OnComponentAdded(Component c)
        {
            var b = c as Behaviour;
            GameObject go = c.gameObject;
            if (b == null || go.isAsset) return;
            behaviours.Add(b);
            if (pendingInit.Contains(go) || !go.activeInHierarchy) return;
            Awake(b);
            if (b.enabled) Enable(b);
        }

        static void Awake(Behaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            CallMessage(b, "Awake");
        }

        static void Enable(Behaviour b)
        {
            if (b.enabledCalled || b.destroyed) return;
            b.enabledCalled = true;
            CallMessage(b, "OnEnable");
        }

        static void Disable(Behaviour b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            CallMessage(b, "OnDisable");
        }

        internal static void RefreshActive(GameObject go)
        {
            if (go.isAsset || go.destroyed || pendingInit.Contains(go)) return;
            Apply(go.transform, go.activeInHierarchy);
        }

        static void Apply(Transform t, bool active)
        {
            GameObject go = t.gameObject;
            if (go.lastActive != active)
            {
                go.lastActive = active;
                foreach (Behaviour b in go.components.OfType<Behaviour>().ToArray())
                {
                    if (b.destroyed) continue;
                    if (active)
                    {
                        Awake(b);
                        if (b.enabled) Enable(b);
                    }
                    else
                    {
                        Disable(b);
                        if (b is MonoBehaviour mb) StopCoroutines(mb, null);
                    }
                }
            }
            foreach (Transform child in t.children.ToArray())
                Apply(child, active && child.gameObject.activeSelf);
        }

        internal static void RefreshEnabled(Behaviour b)
        {
            GameObject go = b.gameObject;
            if (go.isAsset || b.destroyed || pendingInit.Contains(go) || !b.awoken) return;
            if (b.enabled && go.activeInHierarchy) Enable(b);
            else Disable(b);
        }

        internal static IEnumerable<GameObject> LiveObjects() { return live.Where(g => !g.destroyed && !pendingInit.Contains(g)); }

        public static IEnumerable<GameObject> Roots() { return LiveObjects().Where(g => g.transform.parent == null).ToList(); }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in LiveObjects().Where(g => g.activeInHierarchy).ToList())
            {
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static Transform TransformOf(Object obj)
        {
            if (obj is GameObject go) return go.transform;
            if (obj is Component c) return c.transform;
            return null;
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, CurrentTime + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            // Unity refuses to destroy a Transform component and logs an error instead; here a
            // Transform brings down its whole GameObject tree, just as destroying the GameObject
            // does.
            if (obj is GameObject go) DestroyTree(go);
            else if (obj is Transform t) DestroyTree(t.gameObject);
            else if (obj is Component c)
            {
                if (c is Behaviour b && !c.gameObject.isAsset)
                {
                    Disable(b);
                    if (b.awoken) CallMessage(b, "OnDestroy");
                    if (b is MonoBehaviour mb) StopCoroutines(mb, null);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            var all = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
            if (!go.isAsset)
            {
                foreach (GameObject g in all)
                    foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray()) Disable(b);
                foreach (GameObject g in all)
                    foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray())
                        if (b.awoken) CallMessage(b, "OnDestroy");
            }
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            foreach (GameObject g in all) MarkDestroyed(g);
            live.RemoveAll(g => g.destroyed);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) StopCoroutines(mb, null);
            }
        }

        // ---- building, cloning and placeholders ---------------------------------------------

        static List<GameObject> Deferred(Action build, bool fill)
        {
            var list = new List<GameObject>();
            building.Push(list);
            try
            {
                build();
                if (fill) FillPlaceholders(list);
            }
            finally { building.Pop(); }
            return list;
        }

        static void Activate(List<GameObject> list)
        {
            var set = new HashSet<GameObject>(list);
            foreach (GameObject go in list) pendingInit.Remove(go);
            foreach (GameObject go in list)
                if (!go.isAsset && (go.transform.parent == null || !set.Contains(go.transform.parent.gameObject)))
                    RefreshActive(go);
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Unity can also instantiate assets that are neither GameObjects nor Components, such
            // as a ScriptableObject or a Material; here any such object throws
            // NotSupportedException.
            if (source == null) throw new NotSupportedException("Instantiate of " + original.GetType().Name);
            var map = new Dictionary<Object, Object>();
            GameObject root = null;
            int assets = assetBuilding;
            assetBuilding = 0;
            List<GameObject> list;
            try
            {
                list = Deferred(() =>
                {
                    root = CloneTree(source, map);
                    foreach (var pair in map.ToList())
                        if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                }, false);
            }
            finally { assetBuilding = assets; }
            root.name = source.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            Activate(list);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.activeSelfValue = source.activeSelfValue;
            go.tag = source.tag;
            go.hideFlags = source.hideFlags;
            map[source] = go;
            var st = (RectTransform)source.transform;
            var dt = (RectTransform)go.transform;
            // Only local position, scale, rotation and size delta are copied to the clone's
            // transform, whereas Unity's Instantiate copies every serialized transform property,
            // anchors and pivot included.
            dt.localPosition = st.localPosition;
            dt.localScale = st.localScale;
            dt.localEulerAngles = st.localEulerAngles;
            dt.sizeDelta = st.sizeDelta;
            map[st] = dt;
            foreach (Component c in source.components.ToArray())
            {
                if (c is Transform) continue;
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(go);
                OnComponentAdded(clone);
                map[c] = clone;
            }
            foreach (Transform child in st.children.ToArray())
                CloneTree(child.gameObject, map).transform.SetParent(dt, false);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (serializedFields.TryGetValue(type, out fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        list.Add(f);
            return serializedFields[type] = list.ToArray();
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                object value;
                if (TryCopy(f.GetValue(source), f.FieldType, map, out value)) f.SetValue(target, value);
            }
        }

        static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, out object result)
        {
            result = value;
            if (value == null) return true;
            if (value is Object o)
            {
                Object clone;
                if (map.TryGetValue(o, out clone)) result = clone;
                return true;
            }
            if (type.IsValueType || type == typeof(string)) return true;
            if (value is Events.UnityEventBase ev)
            {
                result = ev.CloneWith(x => x != null && map.TryGetValue(x, out Object c) ? c : x);
                return true;
            }
            if (value is Array array)
            {
                Type element = type.GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item;
                    if (TryCopy(array.GetValue(i), element, map, out item)) copy.SetValue(item, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object copied;
                    copy.Add(TryCopy(item, element, map, out copied) ? copied : null);
                }
                result = copy;
                return true;
            }
            if (type.GetCustomAttribute<SerializableAttribute>() != null && !type.IsGenericType && !type.IsInterface)
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                result = copy;
                return true;
            }
            return false;
        }

        static bool IsEngineType(Type t)
        {
            return t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);
        }

        /// <summary>
        /// Unity fills a script's object fields from the serialized scene or prefab; here each
        /// unset one gets a blank: a named Sprite, Font or AudioClip, a 2x2 Texture2D, or a new
        /// child object carrying the field's type. Children made this way are filled in turn, down
        /// to a depth of three. A GameObject field gets the child itself and a Transform field its
        /// transform. A field of abstract type, or of a type that is not a component, stays null.
        /// Arrays keep their length and only their empty slots are filled.
        /// </summary>
        static void FillPlaceholders(List<GameObject> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                GameObject go = list[i];
                int depth;
                placeholderDepth.TryGetValue(go, out depth);
                if (depth >= 3) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour) || IsEngineType(c.GetType())) continue;
                    for (Type t = c.GetType(); t != null && !IsEngineType(t); t = t.BaseType)
                        foreach (FieldInfo f in SerializedFields(t))
                            if (f.DeclaringType == t && f.GetCustomAttribute<HideInInspector>() == null)
                                FillField(c, f, depth + 1);
                }
            }
        }

        static void FillField(Component owner, FieldInfo f, int depth)
        {
            Type type = f.FieldType;
            if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType()))
            {
                var array = (Array)f.GetValue(owner);
                if (array == null) return;
                for (int i = 0; i < array.Length; i++)
                    if (!(Object)array.GetValue(i))
                        array.SetValue(Placeholder(owner, type.GetElementType(), f.Name + "[" + i + "]", depth), i);
            }
            else if (typeof(Object).IsAssignableFrom(type) && !(Object)f.GetValue(owner))
            {
                Object value = Placeholder(owner, type, f.Name, depth);
                if (value != null) f.SetValue(owner, value);
            }
        }

        static Object Placeholder(Component owner, Type type, string name, int depth)
        {
            if (type == typeof(Sprite) || type == typeof(Font) || type == typeof(AudioClip))
            {
                var asset = (Object)Activator.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(2, 2) { name = name };
            if (type != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)) return null;
            var child = new GameObject(name);
            child.transform.SetParent(owner.transform, false);
            placeholderDepth[child] = depth;
            if (type == typeof(GameObject)) return child;
            if (typeof(Transform).IsAssignableFrom(type)) return child.transform;
            return child.AddComponent(type);
        }

        // ---- messages and coroutines ----------------------------------------------------------

        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + "." + name + "/" + argCount;
            MethodInfo method;
            if (methods.TryGetValue(key, out method)) return method;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object) && method == null; t = t.BaseType)
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethod);
            return methods[key] = method;
        }

        public static bool HasMethod(object target, string name, int argCount) { return FindMethod(target.GetType(), name, argCount) != null; }

        public static object CallMessage(object target, string name, params object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), name, args.Length);
            if (method == null) return null;
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e) { HandleException(e.InnerException); }
            return null;
        }

        public static void HandleException(Exception e)
        {
            ExceptionCount++;
            WriteLog("Exception", e.GetType().Name + ": " + e.Message + " | " +
                string.Join(" | ", (e.StackTrace ?? string.Empty).Split('\n').Select(s => s.Trim()).Where(s => s.Length > 0).Take(4)));
        }

        internal static void WriteLog(string kind, object message)
        {
            string line = kind + ": " + (message == null ? "Null" : message.ToString()).Replace("\r", "").Replace("\n", "\\n");
            LogLines.Add(line);
            if (LogSink != null) LogSink(line);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == (object)owner && (routine == null || c.root == routine)) c.done = true;
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0)
                {
                    c.done = true;
                    return;
                }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    HandleException(e);
                    c.done = true;
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitFor = current;
                c.yieldFrame = CurrentFrame;
                if (current is WaitForSeconds wait) c.resumeAt = CurrentTime + wait.seconds;
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            if (Time.frames <= c.yieldFrame) return false;
            if (c.waitFor is WaitForSeconds) return Time.now + 1e-9 >= c.resumeAt;
            if (c.waitFor is Coroutine other) return other.done;
            if (c.waitFor is CustomYieldInstruction custom) return !custom.keepWaiting;
            return true;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                if (Ready(c)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- web requests -------------------------------------------------------------------

        public static string Redirect(string url)
        {
            // Unity sends a request to the URL it is given; here, once StubServer is set, the
            // scheme, host and port are swapped for it and the path and query kept, so a URL
            // ending in "/json/?a=1" goes to StubServer, less any trailing slash, followed by
            // "/json/?a=1".
            if (string.IsNullOrEmpty(StubServer)) return url;
            return StubServer.TrimEnd('/') + new Uri(url).PathAndQuery;
        }
    }
}
