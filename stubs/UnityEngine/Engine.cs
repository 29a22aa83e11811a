// Stand-in for the engine's player loop: scenes, Awake/Start/Update/OnDestroy, coroutines, Invoke,
// tweens, animation events, deferred Destroy, input and the output a person would see or hear. The
// host (example/) registers the scene builders and drives frames through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Game time grows by this fixed step each frame, unlike Unity, where the step follows real
        /// time. Engine.Run(1) therefore runs Math.Round(1 / 0.02) = 50 frames.
        /// </summary>
        public const float DeltaTime = 0.02f;

        /// <summary>Where the lines a person would see or hear are written.</summary>
        public static TextWriter Out = Console.Out;
        public static int Errors { get; internal set; }
        public static bool QuitRequested { get; internal set; }
        public static string ActiveScene { get; private set; }
        public static double Time => frame * (double)DeltaTime;

        static long frame;
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static string pendingScene;
        static bool building;
        static readonly List<GameObject> created = new List<GameObject>();
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
        static readonly List<GameObject> toDestroy = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Timed> timed = new List<Timed>();
        internal static readonly List<DG.Tweening.Tweener> tweens = new List<DG.Tweening.Tweener>();

        internal static Vector3 mousePosition;
        internal static bool mouseDown, mouseUp;

        class Routine { public MonoBehaviour owner; public IEnumerator body; public long afterFrame; public double at; }
        class Timed { public double at; public Component target; public string method; public bool everyComponent; }

        public static void RegisterScene(string name, Action build) => sceneBuilders[name] = build;

        /// <summary>Forgets every object, scene and count: a fresh run (tests start each case with it).</summary>
        public static void Reset()
        {
            roots.Clear(); kept.Clear(); toDestroy.Clear(); routines.Clear(); timed.Clear(); tweens.Clear();
            created.Clear(); pendingScene = null; ActiveScene = null; Errors = 0; QuitRequested = false; frame = 0;
            mouseDown = mouseUp = false;
            // The scripts' singletons and statics: every static field of a behaviour that holds an engine object.
            foreach (var type in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "Stubs")).SelectMany(a => a.GetTypes()))
                if (typeof(Object).IsAssignableFrom(type) && !type.ContainsGenericParameters)
                    foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!field.IsLiteral && !field.IsInitOnly && typeof(Object).IsAssignableFrom(field.FieldType)) field.SetValue(null, null);
        }

        /// <summary>Destroys every root not kept and builds the named scene (the engine does this at the end of a frame).</summary>
        public static void LoadScene(string name)
        {
            foreach (var root in roots.ToList())
                if (!kept.Contains(root)) Kill(root);
            ActiveScene = name;
            building = true;
            try { sceneBuilders[name](); }
            finally { building = false; }
            var born = created.ToList();
            created.Clear();
            foreach (var go in born)
                if (go.live && !go.dead)
                    foreach (var c in go.components.OfType<MonoBehaviour>().ToList()) Call(c, "Awake");
        }

        internal static void RequestScene(string name) => pendingScene = name;

        public static void SetMouse(Vector3 position) => mousePosition = position;
        public static void Press() => mouseDown = true;
        public static void Release() => mouseUp = true;

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / DeltaTime) && !QuitRequested; i++) Frame();
        }

        public static void Frame()
        {
            frame++;
            var behaviours = Behaviours();
            foreach (var b in behaviours)
            {
                if (b.started || !b.isActiveAndEnabled || b.gameObject.pendingDestroy || b.dead) continue;
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in behaviours)
                if (b.started && b.isActiveAndEnabled && !b.dead) Call(b, "Update");

            foreach (var r in routines.ToList())
            {
                // Here a coroutine stops only when its owner is destroyed; in Unity, deactivating
                // the owner's GameObject stops it too.
                if (r.owner.dead) { routines.Remove(r); continue; }
                if (r.afterFrame >= frame || Time < r.at - 1e-6) continue;
                Step(r);
            }
            foreach (var t in timed.Where(t => Time >= t.at - 1e-6).ToList())
            {
                timed.Remove(t);
                if (t.target.dead) continue;
                if (!t.everyComponent) Call(t.target, t.method);
                else foreach (var c in t.target.gameObject.components.ToList()) Call(c, t.method);
            }
            foreach (var tween in tweens.ToList())
            {
                if (tween.target.dead) { tweens.Remove(tween); continue; }
                if (tween.Advance(Time)) { tweens.Remove(tween); Guard(() => tween.complete?.Invoke()); }
            }
            foreach (var go in toDestroy.ToList()) Kill(go);
            toDestroy.Clear();
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
            mouseDown = mouseUp = false;
        }

        /// <summary>Every MonoBehaviour of the live scene, in hierarchy order.</summary>
        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var root in roots.ToList()) Walk(root.transform, t => list.AddRange(t.gameObject.components.OfType<MonoBehaviour>()));
            return list;
        }

        static void Walk(Transform t, Action<Transform> visit)
        {
            visit(t);
            foreach (var child in t.children.ToList()) Walk(child, visit);
        }

        internal static GameObject Find(string name)
        {
            GameObject found = null;
            foreach (var root in roots) Search(root.transform, "", name, ref found);
            return found;
        }

        static void Search(Transform t, string prefix, string name, ref GameObject found)
        {
            if (found != null || !t.gameObject.active) return;
            var path = prefix + t.gameObject.name;
            if (path == name || path.EndsWith("/" + name)) { found = t.gameObject; return; }
            foreach (var child in t.children) Search(child, path + "/", name, ref found);
        }

        internal static void Created(GameObject go)
        {
            roots.Add(go);
            if (building) created.Add(go);
        }

        internal static void Root(GameObject go) { if (go.live && !roots.Contains(go)) roots.Add(go); }
        internal static void Unroot(GameObject go) => roots.Remove(go);

        /// <summary>Makes a prefab: the object leaves the scene and is only ever copied.</summary>
        public static GameObject Asset(GameObject go)
        {
            roots.Remove(go);
            Walk(go.transform, t => { t.gameObject.live = false; created.Remove(t.gameObject); });
            return go;
        }

        internal static void Added(Component component)
        {
            // Here Awake runs on AddComponent even under an inactive object, while Unity delays it
            // until the object becomes active.
            if (!building && component.gameObject.live && component is MonoBehaviour) Call(component, "Awake");
        }

        internal static void Destroy(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go == null || go.dead) return;
            go.pendingDestroy = true;
            if (!toDestroy.Contains(go)) toDestroy.Add(go);
        }

        static void Kill(GameObject go)
        {
            if (go.dead) return;
            Walk(go.transform, t =>
            {
                t.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(c => Call(c, "OnDestroy"));
                t.gameObject.dead = true;
                t.gameObject.components.ForEach(c => c.dead = true);
            });
            go.transform.parent?.children.Remove(go.transform);
            roots.Remove(go);
            kept.Remove(go);
        }

        internal static void Keep(Object obj)
        {
            var t = (obj as GameObject ?? ((Component)obj).gameObject).transform;
            while (t.parent != null) t = t.parent;
            kept.Add(t.gameObject);
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            var copy = CloneTree(original, map, pairs);
            copy.name = original.name + "(Clone)";
            copy.transform.parent = parent;
            // Every instance field is copied, private unserialized ones too. Lists and
            // dictionaries get new shallow copies, and references into the copied tree are
            // remapped through map. Unity's Instantiate copies only serialized fields.
            foreach (var (from, to) in pairs)
                for (var type = from.GetType(); type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        field.SetValue(to, CopyValue(field.GetValue(from), map));
            if (!building)
                Walk(copy.transform, t => t.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(c => Call(c, "Awake")));
            return copy;
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(original.name) { active = original.active };
            map[original] = copy;
            map[original.transform] = copy.transform;
            var from = (RectTransform)original.transform;
            var to = (RectTransform)copy.transform;
            to.anchoredPosition = from.anchoredPosition;
            to.sizeDelta = from.sizeDelta;
            foreach (var component in original.components.Skip(1))
            {
                var twin = (Component)Activator.CreateInstance(component.GetType(), true);
                twin.gameObject = copy;
                copy.components.Add(twin);
                map[component] = twin;
                pairs.Add((component, twin));
            }
            foreach (var child in original.transform.children)
                CloneTree(child.gameObject, map, pairs).transform.parent = copy.transform;
            return copy;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var twin)) return twin;
            if (value is IDictionary || value is IList && !(value is Array))
                return Activator.CreateInstance(value.GetType(), value);
            return value;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
            return new Coroutine();
        }

        static void Step(Routine r)
        {
            bool more = false;
            Guard(() => more = r.body.MoveNext());
            if (!more) { routines.Remove(r); return; }
            r.afterFrame = frame;
            // Any yielded value other than WaitForSeconds resumes on the next frame. A yielded
            // Coroutine is not waited on here, unlike in Unity, which waits for it to finish.
            r.at = r.body.Current is WaitForSeconds wait ? Time + wait.seconds : 0;
        }

        internal static void Invoke(Component target, string method, float seconds)
        {
            timed.Add(new Timed { at = Time + seconds, target = target, method = method });
        }

        /// <summary>An animation event: the named method is called on every component of the object after the delay.</summary>
        internal static void SendLater(Component target, string method, float seconds)
        {
            timed.Add(new Timed { at = Time + seconds, target = target, method = method, everyComponent = true });
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a parameterless method by name, private ones too; an exception is logged and the frame goes on.</summary>
        internal static void Call(object target, string name)
        {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var type = target.GetType(); type != null && method == null; type = type.BaseType)
                    method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            if (method != null) Guard(() => method.Invoke(target, null));
        }

        /// <summary>Runs an engine callback the way the engine does: an exception is logged as an error and play goes on.</summary>
        public static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                var at = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
                Debug.LogError(e.GetType().Name + ": " + e.Message + (at == null ? "" : " (" + at + ")"));
            }
        }

        internal static void Say(string line) => Out.WriteLine(line);
    }
}
