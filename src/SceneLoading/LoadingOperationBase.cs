/*
 * Base for loading steps that can be handed to StartCoroutine. MoveNext returns false once IsDone
 * is true and Current is null, so the coroutine waits a frame at a time. MoveNext never calls
 * Update.
 */
using System;
using System.Collections;

namespace Assets.Scripts.SceneLoading
{
    public abstract class LoadingOperationBase : IEnumerator, IDisposable
    {
        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return !IsDone();
        }

        public virtual void Reset()
        {
            throw new NotImplementedException();
        }

        public abstract bool IsDone ();
        public abstract bool Update ();
        public abstract float Progress();

        public virtual void Dispose()
        {
        }
    }
}
