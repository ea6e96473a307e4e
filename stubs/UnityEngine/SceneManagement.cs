// Stand-in for UnityEngine.SceneManagement and AsyncOperation (engine API, own code): scenes are builders the example registers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        internal SceneManagement.LoadSceneMode mode;
        internal bool immediate;

        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal int handle;

        public string name
        {
            get { return SceneManager.Data(handle)?.name; }
        }

        public int buildIndex
        {
            get { return SceneManager.Data(handle)?.buildIndex ?? -1; }
        }

        public bool isLoaded
        {
            get { return SceneManager.Data(handle)?.loaded ?? false; }
        }
    }

    public static class SceneManager
    {
        internal class SceneData
        {
            internal int handle;
            internal string name;
            internal int buildIndex;
            internal bool loaded;
        }

        static readonly List<KeyValuePair<string, Action>> builders = new List<KeyValuePair<string, Action>>();
        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly Queue<AsyncOperation> operations = new Queue<AsyncOperation>();
        static SceneData active;
        static int nextHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager()
        {
            ResetScenes();
        }

        internal static SceneData Data(int handle)
        {
            return scenes.Find(s => s.handle == handle);
        }

        public static void Register(string sceneName, Action build)
        {
            builders.RemoveAll(b => b.Key == sceneName);
            builders.Add(new KeyValuePair<string, Action>(sceneName, build));
        }

        public static Scene GetActiveScene()
        {
            return new Scene { handle = active.handle };
        }

        public static void LoadScene(string sceneName)
        {
            var op = Queue(sceneName, LoadSceneMode.Single);
            if (op != null)
            {
                op.immediate = true;
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Queue(sceneName, mode);
        }

        static AsyncOperation Queue(string sceneName, LoadSceneMode mode)
        {
            if (!builders.Any(b => b.Key == sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation { sceneName = sceneName, mode = mode };
            operations.Enqueue(op);
            return op;
        }

        internal static void Tick()
        {
            if (operations.Count == 0)
            {
                return;
            }
            var op = operations.Peek();
            if (!op.immediate && op.progress < 0.9f)
            {
                op.progress = Math.Min(0.9f, op.progress + 0.3f);
                return;
            }
            if (!op.allowSceneActivation)
            {
                return;
            }
            operations.Dequeue();
            Load(op.sceneName, op.mode);
            op.progress = 1f;
            op.isDone = true;
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            int index = builders.FindIndex(b => b.Key == sceneName);
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in Engine.objects.ToArray())
                {
                    if (!go.destroyed && go.transformValue.parentValue == null && !go.assetRoot && !go.dontDestroy)
                    {
                        Object.DestroyImmediate(go);
                    }
                }
                foreach (var s in scenes)
                {
                    s.loaded = false;
                }
                scenes.Clear();
            }
            var data = new SceneData { handle = ++nextHandle, name = sceneName, buildIndex = index, loaded = true };
            scenes.Add(data);
            if (mode == LoadSceneMode.Single)
            {
                active = data;
            }
            builders[index].Value();
            sceneLoaded?.Invoke(new Scene { handle = data.handle }, mode);
        }

        internal static void ResetScenes()
        {
            builders.Clear();
            scenes.Clear();
            operations.Clear();
            sceneLoaded = null;
            active = new SceneData { handle = ++nextHandle, name = "", buildIndex = -1, loaded = true };
            scenes.Add(active);
        }
    }
}
