// Stand-in for the Unity engine's player loop: scene loading, the Awake/OnEnable/Start/Update/LateUpdate
// order, Invoke and coroutines on game time, 2D and 3D overlap messages, deferred Destroy, the main-thread
// queue and the input state. The host and the tests drive it through the few public calls of Engine.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Timer { public string method; public float due; public float rate; }

        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly List<GameObject> world = new List<GameObject>();
        /// <summary>Every component in creation order (orders only grow, so appending keeps it sorted).</summary>
        static readonly List<Component> tracked = new List<Component>();
        static readonly List<(Object obj, float due)> pendingDestroy = new List<(Object, float)>();
        static readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();
        static readonly HashSet<(Component, Component)> touching = new HashSet<(Component, Component)>();
        static long orderCounter;
        static bool loading, quitRequested;
        static int sceneToLoad = -1;

        internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> nextHeld = new HashSet<KeyCode>();
        internal static bool mouseHeld, mouseDown, mouseUp;
        static bool nextMouse;
        internal static Vector3 mousePosition;

        /// <summary>Runs once a frame after Update, for the tween and scheduler stand-ins.</summary>
        internal static event Action Tick;
        /// <summary>Raised when Engine.Start begins a new run, for stand-ins that keep state between frames.</summary>
        internal static event Action Started;

        /// <summary>Every line Debug printed since the engine started, and every exception a callback threw.</summary>
        public static readonly List<string> Log = new List<string>();
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool HasQuit { get; private set; }

        public static string DataFolder { get { return Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA") is string d && d != "" ? d : "data"); } }

        public static IEnumerable<GameObject> Objects { get { return world.Where(g => !g.destroyed && !g.isPrefab).ToList(); } }

        public static void RegisterScene(int index, Action build) { scenes[index] = build; }

        /// <summary>Starts afresh: destroys whatever is left, resets time and input, loads the scene.</summary>
        public static void Start(int scene = 0)
        {
            foreach (var go in world.ToList()) DestroyNow(go);
            world.Clear();
            tracked.Clear();
            pendingDestroy.Clear();
            touching.Clear();
            while (mainThread.TryDequeue(out _)) { }
            Time.Reset();
            keysHeld.Clear(); keysDown.Clear(); keysUp.Clear(); nextHeld.Clear();
            mouseHeld = mouseDown = mouseUp = nextMouse = false;
            Log.Clear(); Errors.Clear();
            HasQuit = quitRequested = false;
            sceneToLoad = -1;
            Started?.Invoke();
            Load(scene);
        }

        public static void SetKey(KeyCode key, bool down) { if (down) nextHeld.Add(key); else nextHeld.Remove(key); }
        public static void SetMouse(Vector3 position, bool buttonDown) { mousePosition = position; nextMouse = buttonDown; }
        public static void Post(Action action) { mainThread.Enqueue(action); }
        public static void Quit() { quitRequested = true; }

        /// <summary>Runs frames of 1/60 s of unscaled time for the given seconds.</summary>
        public static void Wait(float seconds)
        {
            int frames = (int)Math.Round(seconds * 60);
            for (int i = 0; i < frames && !HasQuit; i++) Step();
        }

        public static void Step()
        {
            if (HasQuit) return;
            Time.Advance();
            keysDown.Clear(); keysUp.Clear();
            foreach (var k in nextHeld) if (!keysHeld.Contains(k)) keysDown.Add(k);
            foreach (var k in keysHeld) if (!nextHeld.Contains(k)) keysUp.Add(k);
            keysHeld.Clear(); keysHeld.UnionWith(nextHeld);
            mouseDown = nextMouse && !mouseHeld; mouseUp = !nextMouse && mouseHeld; mouseHeld = nextMouse;

            while (mainThread.TryDequeue(out var action)) Safe(action);
            foreach (var b in Live<Behaviour>().Where(b => !b.started && b.awoken && b.isActiveAndEnabled))
            {
                if (!b.started && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }
            }
            foreach (var b in Live<Behaviour>().Where(b => b.started)) if (b.isActiveAndEnabled && !b.destroyed) Call(b, "Update");
            RunInvokes();
            foreach (var m in Live<MonoBehaviour>()) foreach (var c in m.coroutines.ToList()) if (!m.destroyed) StepCoroutine(m, c);
            Safe(() => Tick?.Invoke());
            // Physics runs once per frame, after Update, Invoke and coroutines, whereas Unity runs
            // it on a fixed timestep before Update.
            Physics();
            foreach (var b in Live<Behaviour>().Where(b => b.started)) if (b.isActiveAndEnabled && !b.destroyed) Call(b, "LateUpdate");
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            foreach (var p in pendingDestroy.Where(p => p.due <= Time.time).ToList())
            {
                pendingDestroy.Remove(p);
                DestroyNow(p.obj);
            }
            if (sceneToLoad >= 0)
            {
                int index = sceneToLoad;
                sceneToLoad = -1;
                foreach (var go in world.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) DestroyNow(go);
                Load(index);
            }
            if (quitRequested && !HasQuit)
            {
                foreach (var b in Live<MonoBehaviour>()) Call(b, "OnApplicationQuit");
                HasQuit = true;
            }
        }

        internal static void LoadScene(int index)
        {
            if (!scenes.ContainsKey(index)) throw new ArgumentException("Scene " + index + " couldn't be loaded because it has not been added to the build settings");
            sceneToLoad = index;
        }

        static void Load(int index)
        {
            loading = true;
            try { scenes[index](); }
            finally { loading = false; }
            var all = Live<Behaviour>().ToList();
            foreach (var b in all) if (!b.awoken && b.gameObject.activeInHierarchy) { b.awoken = true; Call(b, "Awake"); }
            foreach (var b in all) if (b.awoken && !b.onEnableCalled && b.isActiveAndEnabled && !b.destroyed) { b.onEnableCalled = true; Call(b, "OnEnable"); }
        }

        internal static void Track(Component c) { c.order = ++orderCounter; tracked.Add(c); }

        internal static void Register(GameObject go) { go.order = ++orderCounter; world.Add(go); }

        /// <summary>Keeps a GameObject and its children out of the world: a prefab, whose scripts never run.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            return go;
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (var c in go.transform.children.ToList())
                foreach (var g in Hierarchy(c.gameObject)) yield return g;
        }

        static bool InWorld(GameObject go) { return !go.destroyed && !go.transform.root.gameObject.isPrefab; }

        static IEnumerable<T> Live<T>() where T : Component
        {
            return tracked.OfType<T>().Where(c => !c.destroyed && InWorld(c.gameObject)).ToList();
        }

        internal static IEnumerable<Component> ActiveComponents(Type type)
        {
            return Live<Component>().Where(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy);
        }

        internal static void Added(Component c)
        {
            if (loading || !InWorld(c.gameObject) || !(c is Behaviour b) || !c.gameObject.activeInHierarchy) return;
            b.awoken = true;
            Call(b, "Awake");
            if (b.isActiveAndEnabled && !b.destroyed) { b.onEnableCalled = true; Call(b, "OnEnable"); }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (loading || !b.awoken || !InWorld(b.gameObject) || !b.gameObject.activeInHierarchy) return;
            if (b.enabled && !b.onEnableCalled) { b.onEnableCalled = true; Call(b, "OnEnable"); }
            else if (!b.enabled && b.onEnableCalled) { b.onEnableCalled = false; Call(b, "OnDisable"); }
        }

        internal static void ActivationChanged(GameObject root, List<bool> before)
        {
            if (loading || !InWorld(root)) return;
            var gos = Hierarchy(root).ToList();
            for (int i = 0; i < gos.Count && i < before.Count; i++)
            {
                var go = gos[i];
                if (go.activeInHierarchy == before[i]) continue;
                foreach (var b in go.components.OfType<Behaviour>().ToList())
                {
                    if (b.destroyed) continue;
                    if (go.activeInHierarchy)
                    {
                        if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
                        if (b.enabled && !b.onEnableCalled) { b.onEnableCalled = true; Call(b, "OnEnable"); }
                    }
                    else if (b.onEnableCalled)
                    {
                        b.onEnableCalled = false;
                        Call(b, "OnDisable");
                        if (b is MonoBehaviour m) m.coroutines.Clear();
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            pendingDestroy.Add((obj, Time.time + t));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var g in Hierarchy(go).Reverse().ToList()) foreach (var c in g.components.ToList()) DestroyNow(c);
                foreach (var g in Hierarchy(go).ToList()) { g.destroyed = true; world.Remove(g); }
                go.transform.SetParent(null, false);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.awoken)
                {
                    if (b.onEnableCalled) { b.onEnableCalled = false; Call(b, "OnDisable"); }
                    Call(b, "OnDestroy");
                }
                c.destroyed = true;
                if (c is MonoBehaviour m) { m.invokes.Clear(); m.coroutines.Clear(); }
                tracked.Remove(c);
                if (!(c is Transform)) c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void RunInvokes()
        {
            foreach (var m in Live<MonoBehaviour>())
                foreach (var t in m.invokes.ToList())
                {
                    if (m.destroyed || !m.invokes.Contains(t) || t.due > Time.time) continue;
                    if (t.rate > 0) t.due += t.rate; else m.invokes.Remove(t);
                    CallMethod(m, t.method, new object[0]);
                }
        }

        internal static void StepCoroutine(MonoBehaviour m, Coroutine c)
        {
            try
            {
                if (c.routine.Current is IEnumerator wait && wait.MoveNext()) return;
                if (!c.routine.MoveNext()) m.coroutines.Remove(c);
            }
            catch (Exception e) { m.coroutines.Remove(c); Report(e); }
        }

        static void Physics()
        {
            // No Rigidbody is needed here: any two enabled colliders of the same kind on different
            // GameObjects send messages when they overlap, whereas Unity sends them only when at
            // least one of the pair has a Rigidbody.
            var cols = Live<Component>().Where(c => (c is Collider2D || c is Collider) && ((Behaviour)c).isActiveAndEnabled).ToList();
            var now = new HashSet<(Component, Component)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var a = cols[i]; var b = cols[j];
                    if ((a is Collider2D) != (b is Collider2D) || a.gameObject == b.gameObject) continue;
                    if (Overlap(Box(a), Box(b))) now.Add((a, b));
                }
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList())
            {
                if (a.destroyed || b.destroyed || a.gameObject.destroyed || b.gameObject.destroyed) continue;
                // 2D pairs get only Enter messages and 3D pairs get only trigger messages, so
                // there are no Stay messages, no 3D OnCollisionEnter, and no OnTriggerExit2D or
                // OnCollisionExit2D, all of which Unity sends.
                if (a is Collider2D ca && b is Collider2D cb)
                {
                    if (ca.isTrigger || cb.isTrigger) { Send(a, "OnTriggerEnter2D", b); Send(b, "OnTriggerEnter2D", a); }
                    else { Send(a, "OnCollisionEnter2D", new Collision2D(cb)); Send(b, "OnCollisionEnter2D", new Collision2D(ca)); }
                }
                else if (((Collider)a).isTrigger || ((Collider)b).isTrigger) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
            }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)).ToList())
                if (a is Collider && !a.destroyed && !b.destroyed && (((Collider)a).isTrigger || ((Collider)b).isTrigger))
                { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Send(Component target, string method, object arg)
        {
            // Messages reach only the scripts on the collider's own GameObject, whereas Unity also
            // sends them to the GameObject of the Rigidbody the collider is attached to.
            foreach (var m in target.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (!m.destroyed) CallMethod(m, method, new[] { arg }, false);
        }

        internal static Rect Box(Component c)
        {
            // Rotation is not applied, and a BoxCollider is flattened to its x and y, so its depth
            // and any z positions play no part in overlaps, unlike Unity's shape tests.
            var size = c is BoxCollider2D b2 ? b2.size : c is PolygonCollider2D p ? p.size : (Vector2)((BoxCollider)c).size;
            var s = c.transform.lossyScale;
            var pos = c.transform.position;
            float w = Math.Abs(size.x * s.x), h = Math.Abs(size.y * s.y);
            return new Rect(pos.x - w / 2, pos.y - h / 2, w, h);
        }

        static bool Overlap(Rect a, Rect b)
        {
            const float e = 1e-4f;
            return a.xMin < b.xMax - e && b.xMin < a.xMax - e && a.yMin < b.yMax - e && b.yMin < a.yMax - e;
        }

        internal static Collider2D[] OverlapCircle(Vector2 point, float radius)
        {
            return Live<Collider2D>().Where(c => c.isActiveAndEnabled).Where(c =>
            {
                var r = Box(c);
                float dx = Math.Max(r.xMin - point.x, Math.Max(0, point.x - r.xMax));
                float dy = Math.Max(r.yMin - point.y, Math.Max(0, point.y - r.yMax));
                return dx * dx + dy * dy < radius * radius;
            }).ToArray();
        }

        static void Call(Behaviour b, string method) { if (b is MonoBehaviour m) CallMethod(m, method, new object[0], false); }

        /// <summary>Calls a method by name, whatever its visibility; missing trailing arguments take their defaults.</summary>
        internal static void CallMethod(MonoBehaviour target, string name, object[] args, bool warnMissing = true)
        {
            MethodInfo found = null;
            for (var t = target.GetType(); t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length >= args.Length
                        && mi.GetParameters().Skip(args.Length).All(p => p.HasDefaultValue));
            if (found == null) return;
            var full = args.Concat(found.GetParameters().Skip(args.Length).Select(p => p.DefaultValue)).ToArray();
            Safe(() => found.Invoke(target, full));
        }

        static void Safe(Action action)
        {
            try { action(); }
            catch (Exception e) { Report(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
        }

        static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        /// <summary>Unity's serializer: a null serialized List, array, UnityEvent or [Serializable] class field gets a new instance.</summary>
        internal static void FillSerialized(object o)
        {
            foreach (var f in SerializedFields(o.GetType()))
            {
                if (f.GetValue(o) != null) continue;
                var t = f.FieldType;
                if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
                else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract)
                    f.SetValue(o, Activator.CreateInstance(t, true));
            }
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            // Every instance field of a class declared in the same assembly as Engine counts as
            // serialized, including private ones without SerializeField, whereas Unity serializes
            // only public fields and fields marked SerializeField.
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)
                        || t.Assembly == typeof(Engine).Assembly))
                        yield return f;
        }

        /// <summary>Instantiate: a deep copy of a GameObject hierarchy; references into the original point at the copy.</summary>
        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object
        {
            var root = original as GameObject ?? (original as Component)?.gameObject;
            // Unity's Instantiate copies any Object, such as a ScriptableObject, but here only
            // GameObjects and components can be copied, and anything else throws.
            if (root == null) throw new ArgumentException("Instantiate copies GameObjects and components here");
            var map = new Dictionary<Object, Object>();
            var copies = new List<(Component from, Component to)>();
            GameObject Copy(GameObject src, Transform newParent)
            {
                bool wasLoading = loading;
                loading = true;
                var go = new GameObject(src == root ? src.name + "(Clone)" : src.name) { tag = src.tag };
                go.activeSelfValue = src.activeSelfValue;
                loading = wasLoading;
                map[src] = go;
                foreach (var c in src.components.Where(c => !c.destroyed))
                {
                    Component copy;
                    if (c is Transform)
                    {
                        if (c is RectTransform) go.AddComponent(typeof(RectTransform));
                        copy = go.transform;
                    }
                    else
                    {
                        copy = (Component)Activator.CreateInstance(c.GetType(), true);
                        copy.gameObject = go;
                        Track(copy);
                        go.components.Add(copy);
                    }
                    map[c] = copy;
                    copies.Add((c, copy));
                }
                go.transform.SetParent(newParent, false);
                foreach (var child in src.transform.children.ToList()) Copy(child.gameObject, go.transform);
                return go;
            }
            var clone = Copy(root, null);
            foreach (var (from, to) in copies)
            {
                foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, Remap(f.GetValue(from), map));
                if (from is Behaviour fb) ((Behaviour)to).SetEnabledSilently(fb.enabled);
                if (from is Transform ft) { var tt = (Transform)to; tt.localPosition = ft.localPosition; tt.rotation = ft.rotation; tt.localScale = ft.localScale; if (ft is RectTransform fr) ((RectTransform)tt).sizeDelta = fr.sizeDelta; }
            }
            clone.transform.SetParent(parent, false);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            if (!loading && InWorld(clone))
                foreach (var go in Hierarchy(clone).ToList())
                    foreach (var c in go.components.OfType<Behaviour>().ToList())
                        if (!c.destroyed && go.activeInHierarchy && !c.awoken) Added(c);
            return original is GameObject ? (T)(Object)clone : (T)(Object)map[original];
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (value is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // A [Serializable] plain class held in a field or list item, such as a
            // ReactiveProperty, comes back as the same instance, so the clone shares it with the
            // original, whereas Unity's Instantiate gives the copy its own deserialized instance.
            return value;
        }
    }
}
