// Stand-in for UnityEngine (Unity's engine, not rebuilt here): Unity's part of running the scripts. PlayerLoop
// (scene loading, the frame: FixedUpdate and physics, Start, Update, Invoke, coroutines, LateUpdate, culling,
// end of frame; lifecycle messages by name), the yield instructions, Time and Debug.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Console = System.Console;
using Type = System.Type;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public Coroutine handle;
            public object wait;
            public float until;
            public int frame;
        }

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float time, rate;
        }

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Routine> s_routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly HashSet<Renderer> s_seen = new HashSet<Renderer>();
        static bool s_loading;
        static float s_fixedTime;

        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            gameObjects.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            s_routines.Clear();
            s_seen.Clear();
            s_loading = false;
            s_fixedTime = 0f;
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            LayerMask.Reset();
            PlayerPrefs.Reload();
            EventSystems.EventSystem.current = null;
            AudioListener.pause = false;
        }

        public static void BeginLoad() => s_loading = true;

        public static void EndLoad(GameObject first)
        {
            s_loading = false;
            var order = first.GetComponents<MonoBehaviour>().Concat(behaviours).Distinct().ToArray();
            foreach (MonoBehaviour mb in order)
                if (mb && !mb.awoken && mb.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Message(mb, "Awake");
            if (mb && mb.enabled && mb.gameObject.activeInHierarchy) Message(mb, "OnEnable");
        }

        internal static void Created(MonoBehaviour mb)
        {
            behaviours.Add(mb);
            if (!s_loading && mb.gameObject.activeInHierarchy) Wake(mb);
        }

        // Runs Awake/OnEnable or OnDisable down the hierarchy where the active state changed.
        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now == was || s_loading) return;
            if (!now)
                foreach (Transform child in go.transform.children.ToArray())
                    if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, true);
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (go.activeInHierarchy != now) return;
                if (!mb) continue;
                if (now && !mb.awoken) Wake(mb);
                else if (now && mb.enabled) Message(mb, "OnEnable");
                else if (!now && mb.awoken)
                {
                    StopCoroutines(mb);
                    if (mb.enabled) Message(mb, "OnDisable");
                }
            }
            if (now)
                foreach (Transform child in go.transform.children.ToArray())
                    if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, false);
        }

        static MethodInfo Find(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return s_methods[(type, name)] = m;
        }

        internal static void Message(MonoBehaviour mb, string name) => Call(mb, name, null);

        // Calls the named method (no parameter, or one taking arg); an exception is printed, as Unity logs it.
        internal static void Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null) return;
            object result = null;
            try
            {
                result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
            // Here any called method that returns an IEnumerator starts as a coroutine, while
            // Unity refuses this for Awake and Update.
            if (result is IEnumerator routine && mb) StartCoroutine(mb, routine);
        }

        // As Unity's console shows it: the exception and the scripts' part of its stack.
        static void Report(System.Exception e)
        {
            Console.Out.WriteLine("[Exception] " + string.Join("\n", e.ToString().Split('\n')
                .Where(l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_") && !l.Contains("UnityEngine.PlayerLoop."))));
        }

        public static void Broadcast(string method, object arg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb && mb.isActiveAndEnabled) Call(mb, method, arg);
        }

        public static void Frame()
        {
            Time.Advance();
            Each(mb => !mb.started, mb => { mb.started = true; Message(mb, "Start"); });
            s_fixedTime += Time.deltaTime;
            while (s_fixedTime >= Time.fixedDeltaTime)
            {
                s_fixedTime -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Each(mb => mb.started, mb => Message(mb, "FixedUpdate"));
                Physics.Step(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            Each(mb => mb.started, mb => Message(mb, "Update"));
            RunInvokes();
            RunRoutines(false);
            Each(mb => mb.started, mb => Message(mb, "LateUpdate"));
            Cull();
            UI.Graphic.UpdateFades();
            UI.GridLayoutGroup.LayoutAll();
            RunRoutines(true);
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            Input.EndFrame();
        }

        static void Each(System.Func<MonoBehaviour, bool> when, System.Action<MonoBehaviour> run)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb && mb.awoken && mb.isActiveAndEnabled && when(mb)) run(mb);
        }

        // The camera's culling: every renderer on an active object counts as seen. Its object's scripts get
        // OnBecameVisible when it comes into sight and OnBecameInvisible when its object goes inactive.
        static void Cull()
        {
            var changed = new List<(GameObject, bool)>();
            foreach (GameObject go in gameObjects)
                foreach (Component c in go.components)
                {
                    // Renderer.enabled is never consulted, so a disabled renderer still counts as
                    // visible here, unlike Unity, where disabling it sends OnBecameInvisible.
                    if (!(c is Renderer r) || go.activeInHierarchy == s_seen.Contains(r)) continue;
                    if (go.activeInHierarchy) s_seen.Add(r); else s_seen.Remove(r);
                    changed.Add((go, go.activeInHierarchy));
                }
            foreach ((GameObject go, bool seen) in changed)
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                    Message(mb, seen ? "OnBecameVisible" : "OnBecameInvisible");
        }

        /// <summary>
        /// A Transform passed on its own is skipped silently here, while Unity logs an error and
        /// keeps the component.
        /// </summary>
        static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) { go.SetActive(false); }
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.transform.SetParent(null, false);
                gameObjects.Remove(go);
                go.destroyed = true;
            }
            else if (o is Component c && !(c is Transform)) DestroyComponent(c);
            else if (!(o is Component)) o.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken && mb.isActiveAndEnabled) Message(mb, "OnDisable");
                if (mb.awoken) Message(mb, "OnDestroy");
                StopCoroutines(mb);
                invokes.RemoveAll(i => i.owner == mb);
                behaviours.Remove(mb);
            }
            if (!(c is Transform)) c.gameObject.components.Remove(c);
            c.destroyed = true;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            invokes.Add(new Invocation { owner = mb, method = method, time = Time.time + time, rate = rate });
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.OrderBy(x => x.time).ToArray())
            {
                if (i.time > Time.time || !invokes.Contains(i)) continue;
                if (!i.owner) { invokes.Remove(i); continue; }
                if (i.rate > 0f) i.time += i.rate;
                else invokes.Remove(i);
                Call(i.owner, i.method, null);
            }
        }

        // As in Unity, a coroutine does not start on an inactive object (the console says so).
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (!mb.gameObject.activeInHierarchy)
            {
                Console.Out.WriteLine("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var r = new Routine { owner = mb, handle = new Coroutine() };
            r.stack.Push(routine);
            s_routines.Add(r);
            Step(r);
            return r.handle;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Routine r in s_routines.Where(x => x.owner == mb).ToArray()) End(r);
        }

        static void End(Routine r)
        {
            s_routines.Remove(r);
            r.handle.done = true;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Routine r in s_routines.ToArray())
            {
                if (!s_routines.Contains(r)) continue;
                if (!r.owner) { End(r); continue; }
                bool ready = r.wait is WaitForEndOfFrame ? endOfFrame
                    : endOfFrame ? false
                    : r.wait is WaitForSeconds ? Time.time >= r.until
                    : r.wait is WaitForSecondsRealtime ? Time.unscaledTime >= r.until
                    : r.wait is Coroutine c ? c.done
                    : r.frame < Time.frameCount;
                if (ready) Step(r);
            }
        }

        // Runs the routine to its next yield; a nested IEnumerator runs inside it.
        static void Step(Routine r)
        {
            while (r.stack.Count > 0 && s_routines.Contains(r))
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Report(e);
                    End(r);
                    return;
                }
                if (!more) { r.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { r.stack.Push(nested); continue; }
                if (y is Coroutine c && c.done) continue;
                r.wait = y;
                r.frame = Time.frameCount;
                if (y is WaitForSeconds w) r.until = Time.time + w.seconds;
                if (y is WaitForSecondsRealtime wr) r.until = Time.unscaledTime + wr.seconds;
                return;
            }
            End(r);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool done;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public static class Time
    {
        const float Frame = 1f / 60f;
        static float s_timeScale = 1f;
        internal static bool inFixedStep;
        static float s_deltaTime;

        public static float timeScale { get { return s_timeScale; } set { s_timeScale = value; } }
        public static float deltaTime => inFixedStep ? fixedDeltaTime : s_deltaTime;
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This stays at Unity's default of 0.02 and cannot be set here, unlike Unity, where
        /// fixedDeltaTime is writable.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        internal static float time { get; private set; }
        internal static float unscaledTime { get; private set; }
        internal static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            // Every frame lasts exactly 1/60 s here, however much real time passes, whereas Unity
            // measures the real frame time.
            unscaledDeltaTime = Frame;
            s_deltaTime = Frame * s_timeScale;
            time += s_deltaTime;
            unscaledTime += Frame;
        }

        internal static void Reset()
        {
            s_timeScale = 1f;
            s_deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
            frameCount = 0;
            inFixedStep = false;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message == null ? "Null" : message.ToString());
        /// <summary>
        /// This prints exactly as Log does, with no warning mark, while Unity logs the message as a
        /// warning.
        /// </summary>
        public static void LogWarning(object message) => Log(message);
    }
}
