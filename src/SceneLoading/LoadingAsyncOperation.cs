/*
 * Wraps a Unity AsyncOperation and passes its done state and progress through. Update does no work
 * and returns false; subclasses reach the operation through Operation.
 */
using UnityEngine;

namespace Assets.Scripts.SceneLoading
{
    public class LoadingAsyncOperation : LoadingOperationBase
    {
        readonly AsyncOperation m_operation;

        public LoadingAsyncOperation(AsyncOperation operation)
        {
            m_operation = operation;
        }

        public override bool IsDone()
        {
            return m_operation.isDone;
        }

        public override float Progress()
        {
            return m_operation.progress;
        }

        public override bool Update()
        {
            return false;
        }

        protected AsyncOperation Operation
        {
            get { return m_operation; }
        }
    }
}
