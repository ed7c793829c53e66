// Stand-in for Unity's object model and player loop: objects, components, transforms, prefabs, coroutines, time, input, prefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// The tooltip text is dropped in this stub, whereas Unity's TooltipAttribute keeps it in its
    /// tooltip field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    public class Object
    {
        string ownName;
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : ownName; }
            set { if (this is Component c) c.gameObject.name = value; else ownName = value; }
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : IsNull(this) && o == null;
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// This stub gives only the name, whereas Unity adds the type in parentheses, as in "Cube
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, position, rotation);
        public static void Destroy(Object obj, float t = 0f) { if (obj) Engine.destroyQueue.Add((obj, Time.time + t)); }
        /// <summary>
        /// Unity keeps only root objects and warns when given a child. This stub instead walks up
        /// from a child and marks the whole root hierarchy as kept through scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            go.keep = true;
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool selfActive = true, isAsset, keep;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.Register(this);
            foreach (Type t in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
        }

        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        /// <summary>
        /// Deactivating sends no OnDisable here, unlike Unity; it only stops the coroutines of the
        /// hierarchy. Reactivating sends OnEnable through Engine.Activate, and Awake as well if it
        /// has not run yet.
        /// </summary>
        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            if (!was && activeInHierarchy) Engine.Activate(this);
            else if (was && !activeInHierarchy) Engine.StopRoutines(this);
        }

        public T GetComponent<T>() { foreach (Component c in components) if (c is T t && !c.destroyed) return t; return default(T); }
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && !Engine.loading && !isAsset && activeInHierarchy) Engine.Wake(mb);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb && !isAsset) Engine.behaviours.Add(mb);
        }

        /// <summary>
        /// Only a whole name matches. Unity also takes a path such as "Parent/Child", which finds
        /// nothing here.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        /// <summary>
        /// A tag that is not defined gives null here, or an empty array from
        /// FindGameObjectsWithTag, whereas Unity throws a UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string t) => gameObject.CompareTag(t);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field in the stub, so switching it sends no OnEnable or OnDisable, as
        /// Unity's enabled property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awakened, started;

        /// <summary>
        /// Unity refuses to start a coroutine on an inactive object and logs an error. This stub
        /// runs it up to its first yield and then drops it at the next pass over the coroutines.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) =>
            Engine.StartRoutine(this, (IEnumerator)Engine.FindMessage(GetType(), methodName, 0).Invoke(this, null), methodName);
        public void StopCoroutine(string methodName) { foreach (Coroutine r in Engine.routines.Where(r => r.owner == this && r.methodName == methodName)) r.done = true; }
        public void StopCoroutine(IEnumerator routine) { foreach (Coroutine r in Engine.routines.Where(r => r.owner == this && r.body == routine)) r.done = true; }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() { foreach (Coroutine r in Engine.routines.Where(r => r.owner == this)) r.done = true; }
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos, localScl = Vector3.one;
        Quaternion localRot = Quaternion.identity;

        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 wp = position; Quaternion wr = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            // With worldPositionStays, Unity also changes the local scale to keep the world scale.
            // This stub keeps only the world position and rotation, so the world scale follows the
            // new parent.
            if (worldPositionStays) { position = wp; rotation = wr; }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 lossyScale => parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl);

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public void Rotate(Vector3 eulers) => localRot = localRot * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position, Vector3.up);

        internal void CopyFrom(Transform t) { localPos = t.localPos; localRot = t.localRot; localScl = t.localScl; }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// Here it is simply the x and y of localPosition. Unity measures anchoredPosition from the
        /// anchors, so there the two values differ in general.
        /// </summary>
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator body;
        internal string methodName;
        internal bool done, atEndOfFrame;
        internal float resumeAt;
        internal Coroutine waitingFor;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime => Engine.frameTime;
    }

    public static class Application
    {
        /// <summary>
        /// Setting this has no effect in this stub, because each Step advances Time.time by
        /// Engine.frameTime whatever this field holds.
        /// </summary>
        public static int targetFrameRate;
        /// <summary>
        /// Unlike a Unity player, this sends no OnApplicationQuit and ends nothing by itself. It
        /// only sets Engine.quitRequested, and Engine.Run checks that flag before each frame and
        /// stops.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit()"); Engine.quitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition;
        /// <summary>
        /// Keys come only from Engine.PressKey. A pressed key reads true until the end of the next
        /// Step, which clears every key.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Resources
    {
        /// <summary>
        /// This does nothing and returns nothing, whereas Unity returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public struct LayerMask
    {
        /// <summary>
        /// This table is fixed in code rather than read from the project's layer settings. A name
        /// that is not in it gives -1, as in Unity.
        /// </summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Radar", "Invisible" };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    // Saved in a file whose path is a setting (PLAYERPREFS_PATH or PlayerPrefs.path), so runs keep them.
    public static class PlayerPrefs
    {
        static string file = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "player.prefs";
        static Dictionary<string, string> values;

        public static string path { get { return file; } set { file = value; values = null; } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(file))
                    foreach (string[] p in File.ReadAllLines(file).Select(l => l.Split('\t')).Where(p => p.Length == 2))
                        values[Uri.UnescapeDataString(p[0])] = Uri.UnescapeDataString(p[1]);
                return values;
            }
        }

        static string Get(string key, char type) => Values.TryGetValue(key, out string v) && v.Length > 0 && v[0] == type ? v.Substring(1) : null;
        /// <summary>
        /// Each Set rewrites the whole file at once, one line per key: the escaped key, a tab, then
        /// the escaped value led by a type letter, so SetInt("score", 5) writes score, a tab and
        /// i5. A value read back with another type letter counts as missing and gives the default.
        /// Unity instead writes its prefs on PlayerPrefs.Save or at quit.
        /// </summary>
        static void Set(string key, char type, string value)
        {
            Values[key] = type + value;
            File.WriteAllLines(file, values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string s ? int.Parse(s) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, 'f') is string s ? float.Parse(s, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString());
        public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, 's', value);
    }

    /// <summary>
    /// The host's side of the engine: the scene's objects, the player loop with simulated time, prefabs and loading.
    /// The start and the tests drive it; the scripts never call it.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly List<Action> posted = new List<Action>();
        static readonly List<GameObject> loaded = new List<GameObject>();
        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();
        internal static bool loading;
        public static bool quitRequested;
        public static float frameTime = 0.02f;
        public static event Action frameEnded;

        public static IEnumerable<GameObject> SceneObjects => objects.Where(g => g.activeInHierarchy);

        /// <summary>Runs the action at the start of the next frame, as a message over the loopback arrives.</summary>
        public static void Post(Action action) => posted.Add(action);

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (loading) loaded.Add(go);
        }

        /// <summary>Objects made between BeginLoad and EndLoad are woken together, with Unity's loading defaults.</summary>
        public static void BeginLoad() { loading = true; loaded.Clear(); }
        public static void EndLoad()
        {
            loading = false;
            foreach (Component c in loaded.SelectMany(g => g.components)) ApplyLoadingDefaults(c);
            foreach (GameObject go in loaded.Where(g => !g.isAsset && g.transform.parent == null && g.activeInHierarchy).ToList()) Activate(go);
        }

        /// <summary>Makes the hierarchy an asset: out of the scene, not updated, not found; Instantiate copies it.</summary>
        public static GameObject MakePrefab(GameObject root)
        {
            foreach (GameObject go in Hierarchy(root))
            {
                go.isAsset = true;
                objects.Remove(go);
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>()) behaviours.Remove(mb);
            }
            return root;
        }

        static void ApplyLoadingDefaults(Component c)
        {
            foreach (FieldInfo f in SerializedFields(c.GetType()))
                if (f.FieldType == typeof(string) && f.GetValue(c) == null) f.SetValue(c, "");
        }

        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly) yield return f;
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject root) =>
            new[] { root }.Concat(root.transform.children.SelectMany(c => Hierarchy(c.gameObject)));

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(src, null, map);
            copy.name = src.name + "(Clone)";
            if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation.Value; }
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                foreach (FieldInfo f in SerializedFields(pair.Key.GetType()))
                    f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
            if (copy.activeSelf) Activate(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]) { tag = src.tag, layer = src.layer, selfActive = src.selfActive };
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.CopyFrom(src.transform);
            if (src.transform is RectTransform r) ((RectTransform)go.transform).sizeDelta = r.sizeDelta;
            map[src] = go; map[src.transform] = go.transform;
            foreach (Component c in src.components.Where(c => !(c is Transform)))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in src.transform.children) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        /// <summary>
        /// Only Object references, arrays and generic lists are remapped or copied. Any other
        /// reference value, such as an instance of a serializable class, is shared by the original
        /// and the copy, whereas Unity's Instantiate copies it deeply.
        /// </summary>
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (value is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        internal static void Activate(GameObject go)
        {
            foreach (GameObject g in Hierarchy(go).Where(g => g.activeInHierarchy).ToList())
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList()) Wake(mb);
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awakened) { mb.awakened = true; Send(mb, "Awake"); }
            if (mb.enabled && !mb.destroyed) Send(mb, "OnEnable");
        }

        internal static void StopRoutines(GameObject go)
        {
            var set = new HashSet<GameObject>(Hierarchy(go));
            foreach (Coroutine r in routines.Where(r => set.Contains(r.owner.gameObject))) r.done = true;
        }

        internal static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            if (messages.TryGetValue((type, name, argCount), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
            return messages[(type, name, argCount)] = m;
        }

        /// <summary>Calls the named message on the behaviour, whatever its access, as Unity does; an exception is logged.</summary>
        public static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = FindMessage(mb.GetType(), message, args.Length);
            if (m == null) return;
            try { m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.awakened && mb.gameObject.activeInHierarchy;

        /// <summary>Sends the message to every running behaviour, as for OnApplicationPause and OnApplicationQuit.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToList()) if (Live(mb)) Send(mb, message, args);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body, string methodName)
        {
            var r = new Coroutine { owner = owner, body = body, methodName = methodName };
            routines.Add(r);
            Advance(r);
            return r;
        }

        static void Advance(Coroutine r)
        {
            try
            {
                if (!r.body.MoveNext()) { r.done = true; return; }
            }
            catch (Exception e) { Debug.LogException(e); r.done = true; return; }
            // Only WaitForEndOfFrame, WaitForSeconds and Coroutine are understood. Any other
            // yielded value, including an IEnumerator that Unity would run as a nested coroutine,
            // is treated like null and resumes at the next pass over the coroutines after Update.
            object y = r.body.Current;
            r.atEndOfFrame = y is WaitForEndOfFrame;
            r.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : 0;
            r.waitingFor = y as Coroutine;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Coroutine r in routines.ToList())
            {
                if (r.done || r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) { r.done = true; continue; }
                if (r.atEndOfFrame != endOfFrame || r.resumeAt > Time.time + 1e-4f || (r.waitingFor != null && !r.waitingFor.done)) continue;
                Advance(r);
            }
            routines.RemoveAll(r => r.done);
        }

        /// <summary>One frame: posted messages, a pending scene load, Start, FixedUpdate and physics, Update, coroutines, LateUpdate, end of frame, destruction.</summary>
        public static void Step()
        {
            Time.time += frameTime;
            foreach (Action a in posted.ToList()) { posted.Remove(a); a(); }
            SceneManagement.SceneManager.LoadPending();
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (Live(mb) && !mb.started) { mb.started = true; Send(mb, "Start"); }
            // Here FixedUpdate runs exactly once per Step, with physics simulated for a whole
            // frameTime. Unity runs it zero or more times per frame, by its own fixed time step.
            Broadcast("FixedUpdate");
            Physics2D.Simulate(frameTime);
            Broadcast("Update");
            RunRoutines(false);
            Broadcast("LateUpdate");
            frameEnded?.Invoke();
            RunRoutines(true);
            foreach (var d in destroyQueue.Where(d => d.at <= Time.time + 1e-4f).ToList()) { destroyQueue.Remove(d); DestroyNow(d.obj); }
            Input.keysDown.Clear();
        }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f && !quitRequested; t += frameTime) Step();
        }

        public static void PressKey(KeyCode key) => Input.keysDown.Add(key);

        /// <summary>
        /// No OnDisable or OnDestroy is sent here, unlike Unity. Destroying a Transform destroys
        /// its whole GameObject in this stub, whereas Unity refuses and logs an error.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Component c && !(c is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour mb) behaviours.Remove(mb);
                return;
            }
            GameObject root = obj as GameObject ?? ((Component)obj).gameObject;
            if (root.transform.parent != null && !root.transform.parent.destroyed) root.transform.parent.children.Remove(root.transform);
            foreach (GameObject go in Hierarchy(root).ToList())
            {
                go.destroyed = true;
                objects.Remove(go);
                foreach (Component comp in go.components)
                {
                    comp.destroyed = true;
                    if (comp is MonoBehaviour mb) behaviours.Remove(mb);
                }
            }
            routines.RemoveAll(r => r.owner.destroyed);
        }

        /// <summary>A scene load: every object not kept by DontDestroyOnLoad goes.</summary>
        internal static void ClearScene()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.keep).ToList()) DestroyNow(go);
            destroyQueue.RemoveAll(d => d.obj.destroyed);
        }

        /// <summary>Back to an empty world, for a test of its own.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            routines.Clear(); destroyQueue.Clear(); posted.Clear();
            quitRequested = false;
            Networking.NetworkServer.Shutdown();
            Networking.NetworkClient.active = false;
            SceneManagement.SceneManager.Reset();
        }
    }
}
