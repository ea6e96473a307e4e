// Stand-in for the Unity player loop (engine runtime, own code): lifecycle messages, frame loop, destroys.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static float FrameTime = 1f / 30f;

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.Frame();
            }
        }

        public static void RunSeconds(float seconds)
        {
            Run((int)Math.Ceiling(seconds / FrameTime - 1e-4));
        }

        public static void Reset()
        {
            Engine.Reset();
        }
    }

    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string message)
        {
            if (!cache.TryGetValue((type, message), out var method))
            {
                const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                for (var t = type; method == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    // Only methods without parameters are found, so a message method that takes an
                    // argument is never called here, whereas Unity passes arguments to such
                    // messages.
                    method = t.GetMethod(message, flags, null, Type.EmptyTypes, null);
                }
                cache[(type, message)] = method;
            }
            return method;
        }

        internal static bool Has(Object target, string message)
        {
            return Find(target.GetType(), message) != null;
        }

        internal static object Send(Object target, string message)
        {
            var method = Find(target.GetType(), message);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }
    }

    static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        internal static int endOfFrameCounter;
        internal static int building;

        internal static object Create(Type type)
        {
            var obj = Activator.CreateInstance(type, true);
            if (obj is MonoBehaviour || obj is ScriptableObject)
            {
                Serializer.InitFields(obj, 0);
            }
            return obj;
        }

        internal static void Register(Component c)
        {
            if (c is Behaviour b)
            {
                behaviours.Add(b);
            }
        }

        internal static void Sync(Component c)
        {
            var b = c as Behaviour;
            if (b == null || building > 0 || b.destroyed)
            {
                return;
            }
            var go = b.gameObject;
            bool active = go.IsLiveActive;
            if (active && !b.awoken)
            {
                b.awoken = true;
                b.EngineAwake();
                active = !b.destroyed && go.IsLiveActive;
            }
            bool want = active && b.enabledValue;
            if (want && !b.running)
            {
                b.running = true;
                b.EngineEnable();
            }
            else if (!want && b.running)
            {
                b.running = false;
                b.EngineDisable();
                if (!active)
                {
                    StopCoroutines(b);
                }
            }
        }

        internal static void Refresh(GameObject root)
        {
            if (building > 0)
            {
                return;
            }
            foreach (var go in root.Tree(true).ToArray())
            {
                foreach (var c in go.components.ToArray())
                {
                    Sync(c);
                }
            }
        }

        static void StopCoroutines(Behaviour b)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.owner == b)
                {
                    co.Finish();
                }
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (var go in objects.ToArray())
            {
                if (!go.IsLiveActive)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (var c in go.components.ToArray())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeValue + Math.Max(0f, t)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyTree(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                var b = c as Behaviour;
                if (b != null && b.running)
                {
                    b.running = false;
                    b.EngineDisable();
                }
                if (b != null && b.awoken)
                {
                    b.EngineDestroy();
                }
                Discard(c);
            }
            else
            {
                if (obj is ScriptableObject)
                {
                    Messages.Send(obj, "OnDestroy");
                }
                obj.destroyed = true;
            }
        }

        static void Discard(Component c)
        {
            c.destroyed = true;
            c.owner.components.Remove(c);
            if (c is Behaviour b)
            {
                behaviours.Remove(b);
                StopCoroutines(b);
            }
        }

        static void DestroyTree(GameObject root)
        {
            var tree = root.Tree(true).ToArray();
            foreach (var go in tree)
            {
                go.dying = true;
            }
            foreach (var go in tree)
            {
                foreach (var c in go.components.ToArray())
                {
                    Sync(c);
                }
            }
            foreach (var go in tree)
            {
                foreach (var c in go.components.ToArray())
                {
                    if (c is Behaviour b && b.awoken && !b.destroyed)
                    {
                        b.EngineDestroy();
                    }
                }
            }
            var parent = root.transformValue.parentValue;
            if (parent != null)
            {
                parent.children.Remove(root.transformValue);
                root.transformValue.parentValue = null;
            }
            foreach (var go in tree)
            {
                foreach (var c in go.components.ToArray())
                {
                    Discard(c);
                }
                go.destroyed = true;
                objects.Remove(go);
            }
        }

        /// <summary>
        /// Each frame advances time by exactly FrameTime. It sends only Start, FixedUpdate, Update
        /// and LateUpdate, plus the Animator and coroutine steps. Unity's frame time follows the
        /// real clock, and Unity also sends physics, rendering and GUI messages.
        /// </summary>
        internal static void Frame()
        {
            Time.Advance(EngineLoop.FrameTime);
            Input.BeginFrame();
            SceneManagement.SceneManager.Tick();
            var list = behaviours.ToArray();
            foreach (var b in list)
            {
                if (b is MonoBehaviour mb && mb.running && !mb.started)
                {
                    mb.started = true;
                    if (Messages.Send(mb, "Start") is System.Collections.IEnumerator routine)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
            while (Time.fixedTimeValue + Time.fixedDeltaTime <= Time.timeValue + 1e-6 && Time.fixedDeltaTime > 0f)
            {
                Time.fixedTimeValue += Time.fixedDeltaTime;
                Call(behaviours.ToArray(), "FixedUpdate");
            }
            Call(behaviours.ToArray(), "Update");
            foreach (var b in behaviours.ToArray())
            {
                if (b is Animator a && a.running)
                {
                    a.Advance(Time.deltaTime);
                }
            }
            foreach (var co in coroutines.ToArray())
            {
                if (co.Ready && co.owner.gameObject.IsLiveActive)
                {
                    co.Advance();
                }
            }
            Call(behaviours.ToArray(), "LateUpdate");
            int mark = endOfFrameCounter++;
            foreach (var co in coroutines.ToArray())
            {
                if (!co.done && co.endOfFrameMark >= 0 && co.endOfFrameMark <= mark)
                {
                    co.Advance();
                }
            }
            double now = Time.timeValue + 1e-6;
            var due = pendingDestroys.Where(e => e.Value <= now).ToArray();
            pendingDestroys.RemoveAll(e => e.Value <= now);
            foreach (var entry in due)
            {
                if (entry.Key)
                {
                    DestroyNow(entry.Key);
                }
            }
        }

        static void Call(Behaviour[] list, string message)
        {
            foreach (var b in list)
            {
                if (b is MonoBehaviour mb && mb.started && mb.running && !mb.destroyed && Messages.Has(mb, message))
                {
                    Messages.Send(mb, message);
                }
            }
        }

        internal static void Reset()
        {
            foreach (var go in objects.ToArray())
            {
                if (!go.destroyed && go.transformValue.parentValue == null)
                {
                    DestroyTree(go);
                }
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            endOfFrameCounter = 0;
            building = 0;
            Time.ResetTime();
            Input.ResetInput();
            SceneManagement.SceneManager.ResetScenes();
        }
    }
}
