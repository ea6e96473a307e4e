/*
 * Three commands that wrap callbacks. The first two call an action, either plain or with a stored
 * argument, and complete synchronously; their guard on Completed makes a repeat Execute do
 * nothing. The third passes the action a completion callback and stays pending until the action
 * calls it, which allows asynchronous work.
 */
using UnityEngine.Events;

namespace Assets.Scripts.Utils.Executor.Commands
{
    public class CmdInvokeUnityAction : ICommand
    {
        private readonly UnityAction action;
        
        public CmdInvokeUnityAction(UnityAction action)
        {
            this.action = action;
        }
        
        public void Execute(Executor executor)
        {
            if (Completed)
            {
                return;
            }

            // Completed is set before the action runs. If the action re-enters the executor, this
            // command already counts as done and does not run twice.
            Completed = true;
            action.Invoke();
            executor.ValidateCompletion();
        }

        public bool Completed { get; private set; }
        
        public void Dispose()
        {
        }
    }

    public class CmdInvokeUnityAction<T> : ICommand
    {
        private readonly UnityAction<T> action;
        private readonly T context;

        public CmdInvokeUnityAction(UnityAction<T> action, T context)
        {
            this.action = action;
            this.context = context;
        }
        
        public void Execute(Executor executor)
        {
            if (Completed)
            {
                return;
            }

            Completed = true;
            action.Invoke(context);
            executor.ValidateCompletion();
        }

        public bool Completed { get; private set; }

        public void Dispose()
        {
        }
    }
    
    public class CmdInvokeUnityActionWithCallback<T> : ICommand
    {
        private readonly UnityAction<T, UnityAction> action;
        private readonly T context;

        private Executor executorOrNull;

        public CmdInvokeUnityActionWithCallback(UnityAction<T, UnityAction> action, T context)
        {
            this.action = action;
            this.context = context;
        }

        public void Execute(Executor executor)
        {
            executorOrNull = executor;
            // The action owns the callback. If it never calls MarkComplete, this command never
            // completes.
            action.Invoke(context, MarkComplete);
        }

        private void MarkComplete()
        {
            // Extra calls of the callback are ignored, so the executor is notified once.
            if (Completed)
            {   
                return;
            }

            Completed = true;

            if (!ReferenceEquals(executorOrNull, null))
            {
                executorOrNull.ValidateCompletion();
            }
        }

        public bool Completed { get; private set; }
        
        public void Dispose()
        {
        }
    }
}
