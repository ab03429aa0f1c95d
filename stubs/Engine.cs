// Stand-in for the Unity engine's player loop (the host, not rebuilt). The host program registers
// the scenes it can build and steps frames; this runs Start, trigger messages, Update, coroutines,
// Invoke and end-of-frame destruction in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        private static readonly List<GameObject> doomed = new List<GameObject>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        private static bool loading, inFrame;
        private static int frame;
        private static string pendingScene;

        internal static string activeScene = "";

        /// <summary>Exceptions thrown by scripts: Unity logs them and goes on, and so does this.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Registers how a scene is built, as the scene file would hold it.</summary>
        public static void AddScene(string name, Action build) => scenes[name] = build;

        public const float FrameTime = 1f / 60f;

        /// <summary>Runs frames for the given seconds at 60 frames a second.</summary>
        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
                Frame(FrameTime);
        }

        public static void Frame(float deltaTime)
        {
            inFrame = true;
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var b in Live())
                if (!b.started)
                {
                    b.started = true;
                    b.Message("Start");
                }
            Triggers();
            foreach (var b in Live())
                if (b.started)
                    b.Message("Update");
            Resume(r => r.wait is WaitForSeconds ? Time.time >= r.until : !(r.wait is WaitForEndOfFrame) && r.frame < frame);
            foreach (var i in invokes.ToArray())
                if (Time.time >= i.at && invokes.Remove(i) && i.owner)
                    i.owner.Message(i.method);
            Resume(r => r.wait is WaitForEndOfFrame);
            foreach (var go in doomed.ToArray())
                if (!go.destroyed)
                    Kill(go);
            doomed.Clear();
            Input.touch = null;
            inFrame = false;
            if (pendingScene != null)
                Load();
        }

        private static IEnumerable<MonoBehaviour> Live()
        {
            foreach (var b in objects.SelectMany(go => go.components).OfType<MonoBehaviour>().ToList())
                if (b.awoken && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
                    yield return b;
        }

        internal static Object Find(Type type) =>
            objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).FirstOrDefault(type.IsInstanceOfType);

        internal static void Wake(MonoBehaviour b)
        {
            if (loading)
                return;
            if (!b.awoken)
            {
                b.awoken = true;
                b.Message("Awake");
            }
            if (b.enabled)
                b.Message("OnEnable");
        }

        /// <summary>An object turned active or inactive in the hierarchy: OnEnable or OnDisable down
        /// its active children; turning inactive stops its coroutines.</summary>
        internal static void Activate(GameObject go, bool on)
        {
            if (loading)
                return;
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (on)
                    Wake(b);
                else if (b.awoken)
                {
                    routines.RemoveAll(r => r.owner == (object)b);
                    if (b.enabled)
                        b.Message("OnDisable");
                }
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    Activate(child.gameObject, on);
        }

        internal static GameObject Clone(GameObject original)
        {
            bool was = loading;
            loading = true;
            var go = Copy(original, null);
            loading = was;
            go.name = original.name + "(Clone)";
            if (go.activeSelf)
                Activate(go, true);
            return go;
        }

        private static GameObject Copy(GameObject original, Transform parent)
        {
            var go = new GameObject(original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                tag = original.tag,
                layer = original.layer,
                activeSelf = original.activeSelf,
            };
            go.transform.parent = parent;
            go.transform.localPosition = original.transform.localPosition;
            go.transform.rotation = original.transform.rotation;
            go.transform.localScale = original.transform.localScale;
            foreach (var c in original.components)
                if (!(c is Transform))
                    go.Attach(c.Copy());
            foreach (var child in original.transform.children)
                Copy(child.gameObject, go.transform);
            return go;
        }

        /// <summary>Unity destroys at the end of the frame.</summary>
        internal static void Destroy(GameObject go) => doomed.Add(go);

        private static void Kill(GameObject go)
        {
            if (go.activeInHierarchy)
                Activate(go, false);
            go.transform.parent = null;
            Forget(go);
        }

        private static void Forget(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (var c in go.components)
                c.destroyed = true;
            routines.RemoveAll(r => r.owner.destroyed);
            foreach (var child in go.transform.children)
                Forget(child.gameObject);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Coroutine { owner = owner, routine = routine };
            Step(r);
            return r;
        }

        private static void Resume(Func<Coroutine, bool> due)
        {
            foreach (var r in routines.ToArray())
                if (routines.Contains(r) && due(r))
                    Step(r);
        }

        private static void Step(Coroutine r)
        {
            routines.Remove(r);
            try
            {
                if (!r.routine.MoveNext())
                    return;
            }
            catch (Exception e)
            {
                Errors.Add(e);
                Debug.Log(e);
                return;
            }
            r.wait = r.routine.Current;
            r.until = Time.time + (r.wait is WaitForSeconds w ? w.seconds : 0f);
            r.frame = frame;
            if (!r.owner.destroyed && r.owner.gameObject.activeInHierarchy)
                routines.Add(r);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) => invokes.Add((owner, method, Time.time + delay));

        /// <summary>The physics stand-in: two active, enabled colliders closer than one unit (a cell is
        /// three) touch, and each side gets OnTriggerEnter once when they start touching.</summary>
        private static void Triggers()
        {
            var colliders = objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<Collider>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var pair = (colliders[i], colliders[j]);
                    // Only centre distance counts. Collider shape, size and isTrigger are ignored
                    // and no Rigidbody is needed, unlike Unity's physics.
                    if ((pair.Item1.transform.position - pair.Item2.transform.position).magnitude >= 1f)
                        continue;
                    now.Add(pair);
                    if (!touching.Contains(pair))
                    {
                        Send(pair.Item1, pair.Item2);
                        Send(pair.Item2, pair.Item1);
                    }
                }
            // Only OnTriggerEnter is sent. There is no OnTriggerExit when a pair parts and no
            // OnTriggerStay, unlike Unity.
            touching = now;
        }

        private static void Send(Collider to, Collider other)
        {
            foreach (var b in to.gameObject.components.OfType<MonoBehaviour>().ToArray())
                if (b.enabled && !b.destroyed)
                    b.Message("OnTriggerEnter", other);
        }

        internal static void LoadScene(string name)
        {
            pendingScene = name;
            // Outside a frame the scene loads at once, whereas Unity's LoadScene completes in the
            // next frame.
            if (!inFrame)
                Load();
        }

        /// <summary>Destroys the current objects, then builds the new scene and wakes it.</summary>
        private static void Load()
        {
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null)
                    Kill(go);
            routines.Clear();
            invokes.Clear();
            touching.Clear();
            activeScene = pendingScene;
            pendingScene = null;
            // An unregistered name leaves an empty scene after the old objects are gone, whereas
            // Unity logs an error and keeps the current scene.
            if (!scenes.TryGetValue(activeScene, out var build))
                return;
            loading = true;
            build();
            loading = false;
            foreach (var go in objects.ToArray())
                if (go.transform.parent == null && go.activeSelf)
                    Activate(go, true);
        }
    }
}
