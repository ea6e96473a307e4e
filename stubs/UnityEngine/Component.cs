// Stand-in for UnityEngine's Component and Behaviour (engine API, own code).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transformValue; }
        }

        public override string name
        {
            get { return owner != null ? owner.name : base.name; }
            set
            {
                if (owner != null)
                {
                    owner.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            return owner.GetComponentsInParent<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledValue = true;
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool running;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue != value)
                {
                    enabledValue = value;
                    Engine.Sync(this);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return running; }
        }

        internal virtual void EngineAwake()
        {
        }

        internal virtual void EngineEnable()
        {
        }

        internal virtual void EngineDisable()
        {
        }

        internal virtual void EngineDestroy()
        {
        }
    }
}
