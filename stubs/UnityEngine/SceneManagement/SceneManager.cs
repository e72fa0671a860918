// Stand-in for UnityEngine.SceneManagement (engine stand-in; no Unity here). A scene is what the
// builder that the host registered under its name creates; async loads and unloads finish over frames,
// and a LoadScene call made during a frame loads at the start of the next one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        private static int nextHandle = 1;
        internal readonly string name;
        internal readonly int buildIndex;
        internal readonly int handle = nextHandle++;
        internal bool isLoaded;

        internal SceneData(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }
    }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name => data?.name;
        public bool isLoaded => data != null && data.isLoaded;
        public int buildIndex => data?.buildIndex ?? -1;
        public int handle => data?.handle ?? 0;
        /// <summary>
        /// The path is always made from the scene name under Assets/Scenes, whatever folder the
        /// scene asset would have in Unity.
        /// </summary>
        public string path => data == null ? "" : $"Assets/Scenes/{data.name}.unity";
        public bool IsValid() => data != null;

        public GameObject[] GetRootGameObjects()
        {
            SceneData d = data;
            return World.Current.AllObjects.Where(g => !g.isPrefab && g.transform.parent == null && g.sceneData == d).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object obj) => obj is Scene s && s.data == data;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        internal static readonly List<string> BuildOrder = new List<string>();
        private static readonly List<(AsyncOperation op, Action finish)> queue = new List<(AsyncOperation, Action)>();
        private static readonly List<Action> nextFrameLoads = new List<Action>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        private static World W => World.Current;

        public static int sceneCount => W.Scenes.Count;

        internal static void ResetState()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            queue.Clear();
            nextFrameLoads.Clear();
        }

        public static Scene GetActiveScene() => new Scene(W.ActiveScene);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || !W.Scenes.Contains(scene.data)) return false;
            Scene previous = GetActiveScene();
            W.ActiveScene = scene.data;
            if (previous != scene) activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        public static Scene GetSceneAt(int index) => new Scene(W.Scenes[index]);

        public static Scene GetSceneByName(string name) => new Scene(W.Scenes.FirstOrDefault(s => s.name == name));

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(int sceneBuildIndex) => LoadScene(BuildOrder[sceneBuildIndex], LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!Known(sceneName)) return;
            // As in Unity, a load asked for during a frame happens in the next one; the host's own
            // call between frames loads at once.
            if (W.InFrame) nextFrameLoads.Add(() => Load(sceneName, mode));
            else Load(sceneName, mode);
        }

        /// <summary>Runs the LoadScene calls of the previous frame, before this frame's Start and Update.</summary>
        internal static void RunNextFrameLoads()
        {
            List<Action> loads = nextFrameLoads.ToList();
            nextFrameLoads.Clear();
            foreach (Action load in loads) load();
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Known(sceneName)) return null;
            var op = new AsyncOperation();
            queue.Add((op, () => Load(sceneName, mode)));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded || W.Scenes.Count(s => s.isLoaded) < 2) return null;
            var op = new AsyncOperation();
            queue.Add((op, () => Unload(scene.data)));
            return op;
        }

        [Obsolete("Use UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName) => UnloadScene(GetSceneByName(sceneName));

        [Obsolete("Use UnloadSceneAsync.")]
        public static bool UnloadScene(Scene scene)
        {
            if (!scene.isLoaded || W.Scenes.Count(s => s.isLoaded) < 2) return false;
            Unload(scene.data);
            return true;
        }

        private static bool Known(string sceneName)
        {
            if (sceneName != null && Builders.ContainsKey(sceneName)) return true;
            Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        /// <summary>The head of the queue advances a step a frame; held activation blocks the rest, as in Unity.</summary>
        internal static void StepAsyncOperations()
        {
            if (queue.Count == 0) return;
            var (op, finish) = queue[0];
            if (op.progress < 0.9f)
            {
                // Progress climbs in fixed steps per frame, 0.3, 0.6 and 0.9, so an operation
                // finishes on its fourth step at the earliest, whereas Unity's progress follows
                // real loading.
                op.progress = Mathf.Min(0.9f, op.progress + 0.3f);
                return;
            }
            if (!op.allowSceneActivation) return;
            queue.RemoveAt(0);
            finish();
            op.Complete();
        }

        /// <summary>Single mode unloads the old scenes first, so the new scene's Awake finds them gone.</summary>
        private static void Load(string sceneName, LoadSceneMode mode)
        {
            var data = new SceneData(sceneName, BuildOrder.IndexOf(sceneName));
            SceneData previous = W.ActiveScene;
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in W.Scenes.ToList()) Unload(s);
            }
            W.Scenes.Add(data);
            if (mode == LoadSceneMode.Single) W.ActiveScene = data;
            Build(data, Builders[sceneName]);
            if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(new Scene(previous), new Scene(data));
            sceneLoaded?.Invoke(new Scene(data), mode);
        }

        /// <summary>Runs a builder with waking held back, then wakes everything it made, as a scene load does.</summary>
        internal static void Build(SceneData data, Action builder)
        {
            SceneData previousBuilding = W.BuildingScene;
            List<Component> previousWakes = W.DeferredWakes;
            W.BuildingScene = data;
            var wakes = new List<Component>();
            W.DeferredWakes = wakes;
            try
            {
                builder();
            }
            finally
            {
                W.BuildingScene = previousBuilding;
                W.DeferredWakes = previousWakes;
            }
            data.isLoaded = true;
            W.WakeAll(wakes);
        }

        private static void Unload(SceneData data)
        {
            if (!W.Scenes.Contains(data)) return;
            foreach (GameObject root in new Scene(data).GetRootGameObjects()) W.DestroyNow(root);
            W.Scenes.Remove(data);
            data.isLoaded = false;
            if (W.ActiveScene == data && W.Scenes.Count > 0) W.ActiveScene = W.Scenes[0];
            else if (W.ActiveScene == data) W.ActiveScene = null;
            sceneUnloaded?.Invoke(new Scene(data));
        }
    }
}
