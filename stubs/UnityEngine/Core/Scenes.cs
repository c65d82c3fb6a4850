// Unity engine stand-in: SceneManager; a scene is a root object carrying the class named like the scene.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<string> names = new List<string>();
        static Scene active;
        static string pending;

        public static Scene GetActiveScene() => active;

        // Loads at the end of the current frame (or click), or at the start of the next frame when called between frames.
        public static void LoadScene(string sceneName) => pending = sceneName;
        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex));

        static string NameOf(int index)
        {
            if (index >= 0 && index < names.Count) return names[index];
            Debug.LogError($"Scene with build index {index} is not known (scenes are loaded by class name)");
            return null;
        }

        internal static void RunPending()
        {
            if (pending == null) return;
            var n = pending;
            pending = null;
            Load(n);
        }

        internal static void Load(string name)
        {
            if (name == null) return;
            foreach (var g in Engine.roots.ToArray()) if (!g.keep) Object.Destroy(g);
            Life.Flush();
            if (!names.Contains(name)) names.Add(name);
            active = new Scene { name = name };
            var t = Engine.FindType(name);
            if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract)
            {
                Debug.Log($"Scene '{name}' has no class; it is an empty root object.");
                new GameObject(name);
                return;
            }
            // The scene's own objects, where a view describes them (Resources/Scenes/<name>), under the root.
            var view = Resources.Load("Scenes/" + name, typeof(GameObject)) as GameObject;
            var go = view != null ? (GameObject)Object.Instantiate(view) : new GameObject(name);
            go.name = name;
            if (go.GetComponent(t) == null) go.AddComponent(t);
        }

        internal static void Clear() { names.Clear(); active = default; pending = null; }
    }
}
