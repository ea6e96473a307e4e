// Stand-in for UnityEngine's MonoBehaviour, coroutines and yield instructions (engine API, own code).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        internal override void EngineAwake()
        {
            Messages.Send(this, "Awake");
        }

        internal override void EngineEnable()
        {
            Messages.Send(this, "OnEnable");
        }

        internal override void EngineDisable()
        {
            Messages.Send(this, "OnDisable");
        }

        internal override void EngineDestroy()
        {
            Messages.Send(this, "OnDestroy");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException(nameof(routine));
            }
            if (!gameObject.IsLiveActive)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            co.Advance();
            return co;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        double resumeAt;
        int waitFrame;
        internal int endOfFrameMark = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Finish()
        {
            done = true;
            stack.Clear();
            Engine.coroutines.Remove(this);
        }

        internal bool Ready
        {
            get
            {
                if (done || endOfFrameMark >= 0)
                {
                    return false;
                }
                if (wait is AsyncOperation op)
                {
                    return op.isDone;
                }
                if (wait is Coroutine other)
                {
                    return other.done;
                }
                if (wait is WaitForSeconds)
                {
                    return Time.frameCount > waitFrame && Time.timeValue + 1e-6 >= resumeAt;
                }
                return Time.frameCount > waitFrame;
            }
        }

        internal void Advance()
        {
            endOfFrameMark = -1;
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Finish();
                    }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                wait = y;
                waitFrame = Time.frameCount;
                if (y is WaitForSeconds w)
                {
                    resumeAt = Time.timeValue + w.seconds;
                }
                if (y is WaitForEndOfFrame)
                {
                    endOfFrameMark = Engine.endOfFrameCounter;
                }
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }
}
