// Stand-in for Unity's player loop (not Unity's code): scenes, frames, coroutines, input, time, the log.
// The Player registers the scenes, starts the first one and steps the frames; tests step them with set deltas.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        class Routine { public MonoBehaviour owner; public IEnumerator body; public int frame; public double scaledAt, realAt; }

        static readonly Dictionary<string, Action> scenes = new();
        static readonly List<GameObject> objects = new();
        static readonly List<Object> doomed = new();
        static List<Routine> routines = new();
        static List<GameObject> building;
        static string nextScene;
        static bool quitting;
        static int frame;
        internal static double realtime, scaledTime;
        internal static readonly HashSet<KeyCode> held = new(), down = new();
        static List<(KeyCode key, bool press)> keys = new(), nextKeys = new();

        public static bool Running { get; private set; }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Starts a fresh run, as a new player process does; the scene loads on the first frame.</summary>
        public static void Start(string scene)
        {
            if (Running) Quit();
            objects.Clear(); doomed.Clear(); routines.Clear(); held.Clear(); down.Clear(); keys.Clear(); nextKeys.Clear();
            frame = 0; realtime = scaledTime = 0; quitting = false;
            Time.timeScale = 1;
            SceneManager.Reset();
            FMOD.Studio.Playback.Reset();
            nextScene = scene;
            Running = true;
        }

        public static void Press(KeyCode key) => keys.Add((key, true));
        public static void Release(KeyCode key) => keys.Add((key, false));
        public static void Tap(KeyCode key) { keys.Add((key, true)); nextKeys.Add((key, false)); }

        /// <summary>Active scene and kept objects in creation order; prefabs are not among them.</summary>
        public static IEnumerable<GameObject> Live() => objects.ToList();

        public static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name) { prefab = true };
            objects.Remove(prefab);
            building?.Remove(prefab);
            return prefab;
        }

        public static void Step(float delta)
        {
            if (!Running) return;
            frame++;
            realtime += delta;
            Time.deltaTime = delta * Time.timeScale;
            scaledTime += Time.deltaTime;

            down.Clear();
            foreach (var (key, press) in keys)
                if (!press) held.Remove(key);
                else if (held.Add(key)) down.Add(key);
            (keys, nextKeys) = (nextKeys, new());

            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started).ToList())
                if (Runs(b)) { b.started = true; b.Call("Start"); }
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started).ToList())
                if (Runs(b)) b.Call("Update");
            foreach (Routine r in routines.ToList())
                if (r.frame < frame && r.scaledAt <= scaledTime && r.realAt <= realtime) Resume(r);

            DestroyDoomed();
            if (nextScene != null) Load();
            if (quitting) Quit();
        }

        static IEnumerable<MonoBehaviour> Behaviours() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>();
        static bool Runs(MonoBehaviour b) => b.enabled && b.awoken && !b.destroyed && b.gameObject.activeInHierarchy;

        internal static void Add(GameObject g)
        {
            objects.Add(g);
            building?.Add(g);
        }

        internal static IEnumerable<GameObject> Tree(GameObject g) => new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        internal static GameObject CloneTree(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            copy.transform.Attach(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (Component c in original.components)
            {
                var clone = (Component)c.Copy();
                clone.gameObject = copy;
                clone.Cloned();
                if (clone is MonoBehaviour b) b.awoken = b.started = false;
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform.children)
                CloneTree(child.gameObject, copy.transform);
            return copy;
        }

        /// <summary>Awake and OnEnable for each behaviour of an active object and its children, unless a scene is still being built.</summary>
        internal static void Wake(GameObject g)
        {
            if (building != null || g.prefab) return;
            foreach (GameObject o in Tree(g).Where(o => o.activeInHierarchy))
                foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToList())
                    Wake(b);
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (building != null || b.gameObject.prefab) return;
            if (!b.awoken) { b.awoken = true; b.Call("Awake"); }
            if (b.enabled) b.Call("OnEnable");
        }

        internal static void ActiveChanged(GameObject g, bool active)
        {
            if (active) { Wake(g); return; }
            if (g.prefab || building != null) return;
            List<GameObject> tree = Tree(g).ToList();
            foreach (GameObject o in tree.Where(o => o == g || o.activeSelf))
                foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>())
                    if (b.awoken && b.enabled) b.Call("OnDisable");
            routines.RemoveAll(r => tree.Contains(r.owner.gameObject));
        }

        internal static void Destroy(Object obj)
        {
            if (obj is not null && !doomed.Contains(obj)) doomed.Add(obj);
        }

        static void DestroyDoomed()
        {
            while (doomed.Count > 0)
            {
                Object obj = doomed[0];
                doomed.RemoveAt(0);
                if (obj is GameObject g) DestroyTree(g);
                else obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject g)
        {
            if (g.destroyed) return;
            List<GameObject> tree = Tree(g).ToList();
            foreach (MonoBehaviour b in tree.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList())
                if (b.awoken && b.enabled) b.Call("OnDisable");
            foreach (MonoBehaviour b in tree.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList())
                if (b.awoken) b.Call("OnDestroy");
            g.transform.Attach(null);
            foreach (GameObject o in tree)
            {
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
                objects.Remove(o);
            }
            routines.RemoveAll(r => r.owner.destroyed);
        }

        internal static void LoadScene(string name) => nextScene = name;

        static void Load()
        {
            string name = nextScene;
            nextScene = null;
            string registered = scenes.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
            if (registered == null)
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.kept).ToList())
                DestroyTree(g);
            var built = building = new List<GameObject>();
            scenes[registered]();
            building = null;
            foreach (GameObject g in built.Where(g => g.transform.parent == null))
                Wake(g);
            SceneManager.Loaded(registered);
            DestroyDoomed();
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body) => Resume(new Routine { owner = owner, body = body });

        static void Resume(Routine r)
        {
            routines.Remove(r);
            r.frame = frame;
            bool more;
            try { more = r.body.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); return; }
            if (!more) return;
            r.scaledAt = r.body.Current is WaitForSeconds w ? scaledTime + w.seconds : 0;
            r.realAt = r.body.Current is WaitForSecondsRealtime rt ? realtime + rt.seconds : 0;
            routines.Add(r);
        }

        /// <summary>OnApplicationQuit to every live behaviour, then every object is destroyed and the frames stop.</summary>
        internal static void RequestQuit() => quitting = true;

        internal static void Quit()
        {
            foreach (MonoBehaviour b in objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
                if (b.awoken) b.Call("OnApplicationQuit");
            foreach (GameObject g in objects.Where(g => g.transform.parent == null).ToList())
                DestroyTree(g);
            Running = quitting = false;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float realtimeSinceStartup => (float)Engine.realtime;
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.down.Contains(key);
        public static bool GetKey(KeyCode key) => Engine.held.Contains(key);
        public static bool anyKeyDown => Engine.down.Count > 0;
    }

    public static class Application
    {
        public static string dataPath { get; set; }
        public static void Quit() => Engine.RequestQuit();
    }

    public static class Debug
    {
        static readonly object gate = new();
        static void Write(string line) { lock (gate) Console.WriteLine(line); }
        public static void Log(object message) => Write(message?.ToString());
        public static void LogWarning(object message) => Write("[Warning] " + message);
        public static void LogError(object message) => Write("[Error] " + message);
    }

    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
        internal static void Loaded(string name) => sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);
        internal static void Reset() => sceneLoaded = null;
    }
}
