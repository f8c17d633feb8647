// Stand-in for the Unity engine's scene manager. Scenes are not written: loading a scene ends the
// objects not kept by DontDestroyOnLoad and creates the scene's root controllers from the table
// that the player fills (scene name -> controller types); an additive load keeps what is there, and
// unloading a scene ends the root controllers it made. A load takes effect at the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get { return name != null; } }
        public string path { get { return name == null ? null : "Assets/Scenes/" + name + ".unity"; } }
        public bool IsValid() { return name != null; }
        public GameObject[] GetRootGameObjects() { return Engine.RootObjects().ToArray(); }
        public override string ToString() { return name; }
    }

    public static class SceneManager
    {
        /// The player's table: for each scene, the types of the root controllers its scene file holds.
        public static readonly Dictionary<string, Type[]> Scenes = new Dictionary<string, Type[]>();
        /// What a scene holds beyond its root controllers (objects with inspector settings), made
        /// before them when the scene loads.
        public static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        /// The scenes' build order, for loads by index.
        public static readonly List<string> BuildOrder = new List<string>();

        static Scene active_ = new Scene { name = "Loading", buildIndex = 0 };
        static readonly List<KeyValuePair<string, AsyncOperation>> pending_ = new List<KeyValuePair<string, AsyncOperation>>();
        static readonly Dictionary<AsyncOperation, LoadSceneMode> modes_ = new Dictionary<AsyncOperation, LoadSceneMode>();
        static readonly Dictionary<string, List<GameObject>> roots_ = new Dictionary<string, List<GameObject>>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        /// <summary>
        /// Always 1, even after additive loads, where Unity counts every loaded scene.
        /// </summary>
        public static int sceneCount { get { return 1; } }
        public static int sceneCountInBuildSettings { get { return BuildOrder.Count; } }
        public static Scene GetActiveScene() { return active_; }
        /// <summary>
        /// Ignores the index and gives the active scene.
        /// </summary>
        public static Scene GetSceneAt(int index) { return active_; }
        /// <summary>
        /// Finds only the active scene; a scene loaded additively gives an invalid default Scene
        /// here, unlike Unity.
        /// </summary>
        public static Scene GetSceneByName(string name) { return name == active_.name ? active_ : default(Scene); }
        /// <summary>
        /// Never changes the active scene. It reports true only when the given scene is already
        /// active, where Unity makes any loaded scene the active one.
        /// </summary>
        public static bool SetActiveScene(Scene scene) { return scene.name == active_.name; }

        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
        public static void LoadScene(int sceneBuildIndex) { LoadSceneAsync(sceneBuildIndex); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(BuildOrder[sceneBuildIndex]); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Scenes.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation { progress = 0.9f };
            pending_.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            modes_[op] = mode;
            if (pending_.Count == 1) Engine.RunOnMainThread(Process);
            return op;
        }
        internal static void Reset()
        {
            pending_.Clear();
            modes_.Clear();
            roots_.Clear();
            active_ = new Scene { name = "Loading", buildIndex = 0 };
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            if (roots_.TryGetValue(sceneName, out List<GameObject> roots))
            {
                roots_.Remove(sceneName);
                foreach (GameObject go in roots) Object.Destroy(go);
                sceneUnloaded?.Invoke(new Scene { name = sceneName, buildIndex = Math.Max(0, BuildOrder.IndexOf(sceneName)) });
            }
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadSceneAsync(scene.name); }

        static void Process()
        {
            while (pending_.Count > 0)
            {
                var next = pending_[0];
                if (!next.Value.allowSceneActivation) { Engine.RunOnMainThread(Process); return; }
                pending_.RemoveAt(0);
                LoadSceneMode mode = modes_[next.Value];
                modes_.Remove(next.Value);
                if (mode == LoadSceneMode.Additive) LoadAdditive(next.Key);
                else Load(next.Key);
                next.Value.Complete();
            }
        }

        static void Load(string sceneName)
        {
            Scene old = active_;
            Engine.UnloadScene();
            roots_.Clear();
            sceneUnloaded?.Invoke(old);
            active_ = new Scene { name = sceneName, buildIndex = Math.Max(0, BuildOrder.IndexOf(sceneName)) };
            Time.timeSinceLevelLoad = 0f;
            if (Builders.TryGetValue(sceneName, out Action build)) build();
            CreateRoots(sceneName);
            activeSceneChanged?.Invoke(old, active_);
            sceneLoaded?.Invoke(active_, LoadSceneMode.Single);
        }

        static void LoadAdditive(string sceneName)
        {
            CreateRoots(sceneName);
            sceneLoaded?.Invoke(new Scene { name = sceneName, buildIndex = Math.Max(0, BuildOrder.IndexOf(sceneName)) }, LoadSceneMode.Additive);
        }

        static void CreateRoots(string sceneName)
        {
            var roots = new List<GameObject>();
            roots_[sceneName] = roots;
            foreach (Type type in Scenes[sceneName])
            {
                var go = new GameObject(type.Name);
                roots.Add(go);
                go.AddComponent(type);
            }
        }
    }
}
