// Stand-in of the Unity engine, not the engine itself: the scene, objects and components, the frame
// loop (Engine.Step, called by the host), Invoke, coroutines, scene loading and the small services
// that the game's scripts call. Only the members that the scripts, the example and the tests use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Copies the object into the scene with each component's fields, as the engine copies a prefab.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Components are copied with MemberwiseClone, so list and other reference fields are
            // shared between prefab and copy, and child objects are not copied; Unity copies all
            // of these through its serializer.
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.components = original.components.Select(c => c.CopyTo(copy)).ToList();
            copy.transform.SetPositionAndRotation(position, rotation);
            return copy;
        }

        /// <summary>
        /// Only a GameObject can be destroyed here. It leaves the scene when Engine.Step next runs
        /// its timers, whereas Unity also destroys single components.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f) => Engine.Later(null, t, 0, () => Engine.Remove((GameObject)obj));
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal List<Component> components = new List<Component>();
        internal bool inScene;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform, where Unity gives a plain Transform to objects
            // that are not UI.
            AddComponent<RectTransform>();
            Engine.scene.Add(this);
            inScene = true;
        }

        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => inScene && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => activeSelf = value;
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            // The engine's serializer fills public list fields that are left null.
            foreach (var f in typeof(T).GetFields().Where(f => f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && f.GetValue(c) == null))
                f.SetValue(c, Activator.CreateInstance(f.FieldType));
            components.Add(c);
            return c;
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// A message that no script handles does nothing here; Unity's default logs an error when
        /// there is no receiver.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) Engine.Call(b, methodName);
        }
        public static GameObject Find(string name) => Engine.Active().FirstOrDefault(o => o.name == name);
        /// <summary>
        /// An unknown tag gives null here; Unity throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.Active().FirstOrDefault(o => o.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Active().Where(o => o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal Component CopyTo(GameObject owner)
        {
            var c = (Component)MemberwiseClone();
            c.gameObject = owner;
            return c;
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Transform parent { get; private set; }
        public Vector3 right => rotation * Vector3.right;
        public void SetParent(Transform p) => parent = p;
        // Moves in local space: the step is turned by the rotation.
        public void Translate(Vector3 translation) => position = position + rotation * translation;
        public void SetPositionAndRotation(Vector3 p, Quaternion r)
        {
            position = p;
            rotation = r;
        }
    }

    public class RectTransform : Transform { }

    public class MonoBehaviour : Component
    {
        internal bool started;
        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Later(this, time, repeatRate, () => Engine.Call(this, methodName));
        public void StartCoroutine(string methodName)
        {
            var r = new Engine.Routine { owner = this, name = methodName, it = (IEnumerator)Engine.Call(this, methodName) };
            if (r.it == null) return;
            Engine.routines.Add(r);
            Engine.Advance(r);
        }
        public void StopCoroutine(string methodName)
        {
            foreach (var r in Engine.routines.Where(r => r.owner == this && r.name == methodName).ToList())
            {
                r.stopped = true;
                Engine.routines.Remove(r);
            }
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>The host's side of the stand-in: the running scene and one frame at a time.</summary>
    public static class Engine
    {
        internal class Timer { public MonoBehaviour owner; public double due; public float rate; public Action act; }
        internal class Routine { public MonoBehaviour owner; public string name; public IEnumerator it; public double resume; public long frame; public bool stopped; }

        internal static List<GameObject> scene = new List<GameObject>();
        internal static List<Timer> timers = new List<Timer>();
        internal static List<Routine> routines = new List<Routine>();
        internal static double now;
        static long frame;
        static string loading;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Builds the named scene when a script loads it.</summary>
        public static Action<string> BuildScene;
        /// <summary>Set by Application.Quit: the host ends its loop.</summary>
        public static bool Quitting;
        public static IEnumerable<GameObject> Objects => scene;

        /// <summary>Makes an object that stays out of the scene, to be copied by Instantiate.</summary>
        public static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name);
            Remove(prefab);
            return prefab;
        }

        internal static IEnumerable<GameObject> Active() => scene.Where(o => o.activeInHierarchy).ToList();
        internal static void Remove(GameObject o)
        {
            scene.Remove(o);
            o.inScene = false;
        }
        internal static void Load(string name) => loading = name;

        internal static void Later(MonoBehaviour owner, float delay, float rate, Action act) =>
            timers.Add(new Timer { owner = owner, due = now + delay, rate = rate, act = act });

        // Calls a method by name, private too; a script's exception is written out and the game goes on.
        internal static object Call(MonoBehaviour b, string methodName)
        {
            var key = (b.GetType(), methodName);
            if (!methods.TryGetValue(key, out MethodInfo m))
                methods[key] = m = b.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m == null ? null : Guard(() => m.Invoke(b, null));
        }

        static object Guard(Func<object> f)
        {
            try { return f(); }
            catch (Exception e)
            {
                Console.Error.WriteLine((e is TargetInvocationException ? e.InnerException : e).ToString());
                return null;
            }
        }

        internal static void Advance(Routine r)
        {
            if (Guard(() => r.it.MoveNext()) is true && !r.stopped)
            {
                r.resume = now + (r.it.Current is WaitForSeconds w ? w.seconds : 0);
                r.frame = frame;
            }
            else routines.Remove(r);
        }

        /// <summary>Runs one frame of dt seconds; returns whether a new scene was loaded at its end.</summary>
        public static bool Step(float dt)
        {
            frame++;
            now += dt;
            Time.deltaTime = dt;
            List<MonoBehaviour> Behaviours() => Active().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            // Objects made by a Start start in the same frame, before any Update.
            List<MonoBehaviour> fresh;
            while ((fresh = Behaviours().Where(b => !b.started).ToList()).Count > 0)
            {
                foreach (var b in fresh)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (var b in Behaviours()) Call(b, "Update");
            foreach (var t in timers.Where(t => t.due <= now + 1e-6).OrderBy(t => t.due).ToList())
            {
                if (t.rate > 0) t.due += t.rate;
                else timers.Remove(t);
                if (t.owner == null || t.owner.gameObject.inScene) Guard(() => { t.act(); return null; });
            }
            foreach (var r in routines.Where(r => r.frame < frame && r.resume <= now + 1e-6).ToList())
            {
                if (!r.stopped && r.owner.gameObject.inScene) Advance(r);
            }
            if (loading == null) return false;
            foreach (var o in scene) o.inScene = false;
            scene.Clear();
            timers.Clear();
            routines.Clear();
            string name = loading;
            loading = null;
            BuildScene(name);
            return true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time => (float)Engine.now;
    }

    public static class Input
    {
        /// <summary>
        /// Settable so that the host can place the pointer; in Unity it is read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
    }

    public static class Application
    {
        /// <summary>
        /// Prints the address and opens nothing; Quit only raises the flag that ends the host's
        /// loop.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("Opening " + url);
        public static void Quit() => Engine.Quitting = true;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept in memory for this process and for ints only; Unity saves the values between runs.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInInspector : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        /// <summary>
        /// The mode is ignored, so Additive also replaces the scene, unlike in Unity.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.Load(sceneName);
    }
}
