// Stand-in for the Unity engine's player loop: lifecycle calls, frames, destruction and scene loading.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Component> Components = new List<Component>();

        internal static bool Loading;

        /// <summary>Runs one frame of the given length: Start where due, Update, OnGUI, then a pending load.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.BeginFrame();

            foreach (var c in Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.Started && Runs(mb))
                {
                    mb.Started = true;
                    Call(mb, "Start");
                }
            }

            // Only Start, Update and OnGUI run each frame here; Unity also calls FixedUpdate and
            // LateUpdate.
            foreach (var c in Components.ToArray())
                if (c is MonoBehaviour mb && mb.Started && Runs(mb)) Call(mb, "Update");

            GUI.Labels.Clear();
            // Called once a frame here; Unity calls OnGUI once per GUI event, usually several
            // times a frame.
            foreach (var c in Components.ToArray())
                if (c is MonoBehaviour mb && mb.Started && Runs(mb)) Call(mb, "OnGUI");

            if (Application.PendingLevel != null)
            {
                var level = Application.PendingLevel;
                Application.PendingLevel = null;
                SceneManager.LoadScene(level);
            }
        }

        private static bool Runs(MonoBehaviour mb)
        {
            return mb && mb.Awoken && mb.gameObject.activeInHierarchy;
        }

        internal static void Register(GameObject go)
        {
            Objects.Add(go);
        }

        internal static void Added(Component c)
        {
            Components.Add(c);
            if (!Loading && c.gameObject.activeInHierarchy) Wake(c);
        }

        private static void Wake(Component c)
        {
            if (c is MonoBehaviour mb && !mb.Awoken && mb)
            {
                mb.Awoken = true;
                Call(mb, "Awake");
            }
        }

        internal static void WakeTree(GameObject go)
        {
            if (Loading) return;
            foreach (var c in go.Components.ToArray()) Wake(c);
            foreach (var child in go.transform.Children.ToArray())
                if (child.gameObject.activeSelf) WakeTree(child.gameObject);
        }

        /// <summary>Runs a scene builder: objects and fields first, then Awake on every component of active objects in creation order.</summary>
        internal static void Build(Action builder)
        {
            Loading = true;
            try
            {
                builder();
            }
            finally
            {
                Loading = false;
            }

            foreach (var c in Components.ToArray())
                if (c && c.gameObject.activeInHierarchy) Wake(c);
        }

        internal static void DestroyAll()
        {
            foreach (var go in Objects.ToArray())
                if (ReferenceEquals(go.transform.parent, null)) DestroyNow(go);
        }

        /// <summary>Destroys a game object with its children and components.</summary>
        internal static void DestroyNow(Object o)
        {
            var go = o as GameObject;
            if (!go) return;
            foreach (var child in go.transform.Children.ToArray()) DestroyNow(child.gameObject);
            foreach (var c in go.Components.ToArray()) DestroyComponent(c);
            go.transform.parent = null;
            go.Destroyed = true;
            Objects.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && mb.Awoken) Call(mb, "OnDestroy");
            c.Destroyed = true;
            Components.Remove(c);
        }

        internal static T Find<T>() where T : Object
        {
            foreach (var c in Components)
                if (c is T t && c && c.gameObject.activeInHierarchy) return t;
            return null;
        }

        internal static T[] FindAll<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var c in Components)
                if (c is T t && c && c.gameObject.activeInHierarchy) found.Add(t);
            return found.ToArray();
        }

        /// <summary>Lifecycle methods are found by name, private ones too.</summary>
        private static void Call(MonoBehaviour mb, string method)
        {
            Action action;
            if (!mb.Calls.TryGetValue(method, out action))
            {
                MethodInfo m = null;
                for (var t = mb.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                action = m == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
                mb.Calls[method] = action;
            }

            if (action != null) Invoke(action);
        }

        /// <summary>An exception in a script is logged and the frame goes on, as in Unity.</summary>
        internal static void Invoke(Action action)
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
    }

    public static class Application
    {
        internal static string PendingLevel;

        public static int targetFrameRate = -1;

        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadLevel(string name)
        {
            PendingLevel = name;
        }

        /// <summary>Loads nothing: the scripts load scenes by name.</summary>
        public static void LoadLevel(int index)
        {
        }

        public static void OpenURL(string url)
        {
            // Only prints here; Unity hands the address to the system to open.
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class Time
    {
        /// <summary>
        /// Plain fields advanced by RunFrame here; in Unity they are read-only properties kept by
        /// the engine.
        /// </summary>
        public static float deltaTime;
        public static float time;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static Scene _active;

        /// <summary>The host's scene builder: creates the objects of the named scene; false when it cannot build it.</summary>
        public static Func<string, bool> SceneBuilder;

        public static Scene GetActiveScene()
        {
            return _active;
        }

        /// <summary>Destroys every object of the old scene, takes the new name and builds the new scene.</summary>
        public static void LoadScene(string sceneName)
        {
            // The old scene is torn down and the new one built at once, and every root object is
            // destroyed; Unity finishes LoadScene in the next frame and keeps objects marked
            // DontDestroyOnLoad.
            Engine.DestroyAll();
            GUI.Labels.Clear();
            _active = new Scene { name = sceneName };
            bool built = true;
            Engine.Build(() => built = SceneBuilder != null && SceneBuilder(sceneName));
            if (!built) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not built here.");
        }
    }
}
