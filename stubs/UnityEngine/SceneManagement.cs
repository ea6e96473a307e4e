// Stand-in for UnityEngine.SceneManagement and AsyncOperation (engine API, own code): scenes are builders the example registers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        internal bool immediate;

        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> builders = new List<KeyValuePair<string, Action>>();
        static readonly Queue<AsyncOperation> operations = new Queue<AsyncOperation>();
        static string activeScene = "";

        public static void Register(string sceneName, Action build)
        {
            builders.RemoveAll(b => b.Key == sceneName);
            builders.Add(new KeyValuePair<string, Action>(sceneName, build));
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = activeScene };
        }

        public static void LoadScene(string sceneName)
        {
            var op = Queue(sceneName);
            if (op != null)
            {
                op.immediate = true;
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Queue(sceneName);
        }

        static AsyncOperation Queue(string sceneName)
        {
            if (!builders.Any(b => b.Key == sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation { sceneName = sceneName };
            operations.Enqueue(op);
            return op;
        }

        /// <summary>
        /// Serves only the head of the queue: an async load reports progress 0.3, 0.6 and 0.9 on
        /// its first three ticks and loads on the fourth if activation is allowed, while
        /// LoadScene's immediate flag loads as soon as its operation is at the head; Unity's
        /// progress follows real loading instead.
        /// </summary>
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
            Load(op.sceneName);
            op.progress = 1f;
            op.isDone = true;
        }

        static void Load(string sceneName)
        {
            foreach (var go in Engine.objects.ToArray())
            {
                if (!go.destroyed && go.transformValue.parentValue == null && !go.assetRoot && !go.dontDestroy)
                {
                    Object.DestroyImmediate(go);
                }
            }
            activeScene = sceneName;
            builders.Find(b => b.Key == sceneName).Value();
        }

        internal static void ResetScenes()
        {
            builders.Clear();
            operations.Clear();
            activeScene = "";
        }
    }
}
