// Stand-in for UnityEngine's GameObject (engine API, own code): components, active state, prefab assets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform transformValue;
        [NonSerialized] internal bool activeValue = true;
        [NonSerialized] internal bool assetRoot;
        [NonSerialized] internal bool dontDestroy;
        [NonSerialized] internal bool dying;

        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public GameObject(string name) : this(name, false)
        {
        }

        GameObject(string name, bool asset)
        {
            this.name = name;
            assetRoot = asset;
            transformValue = new Transform();
            Attach(transformValue);
            Engine.objects.Add(this);
        }

        public static GameObject CreateAsset(string name)
        {
            return new GameObject(name, true);
        }

        public Transform transform
        {
            get { return transformValue; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transformValue; t != null; t = t.parentValue)
                {
                    if (!t.gameObject.activeValue)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        internal bool IsAsset
        {
            get { return transformValue.root.gameObject.assetRoot; }
        }

        internal bool IsLiveActive
        {
            get { return !destroyed && !dying && !IsAsset && activeInHierarchy; }
        }

        public void SetActive(bool value)
        {
            if (activeValue == value)
            {
                return;
            }
            activeValue = value;
            Engine.Refresh(this);
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            Engine.Register(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Types whose required components are being added: two scripts that require each other are both added once.
        static readonly HashSet<Type> requiring = new HashSet<Type>();

        internal Component AddComponent(Type type)
        {
            requiring.Add(type);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type named by each attribute is added; Unity's RequireComponent
                // can name up to three types and adds each of them.
                var t = req.m_Type0;
                if (t != null && !t.IsAbstract && !requiring.Contains(t) && GetComponent(t) == null)
                {
                    AddComponent(t);
                }
            }
            requiring.Remove(type);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transformValue is RectTransform))
                {
                    transformValue.ReplaceWith(new RectTransform());
                }
                return transformValue;
            }
            // A type is added even when one already exists, while Unity refuses a second copy of a
            // type marked DisallowMultipleComponent and returns null.
            var c = (Component)Engine.Create(type);
            Attach(c);
            Engine.Sync(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        internal Component GetComponent(Type type)
        {
            foreach (var c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        }

        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                yield break;
            }
            yield return this;
            foreach (var child in transformValue.children.ToArray())
            {
                foreach (var go in child.gameObject.Tree(includeInactive))
                {
                    yield return go;
                }
            }
        }

        internal IEnumerable<GameObject> Ancestors(bool includeInactive)
        {
            for (var t = transformValue; t != null; t = t.parentValue)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    yield return t.gameObject;
                }
            }
        }

        static T[] Collect<T>(IEnumerable<GameObject> objects)
        {
            return objects.SelectMany(go => go.GetComponents<T>()).ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return Collect<T>(Tree(includeInactive)).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Collect<T>(Tree(includeInactive));
        }

        public T GetComponentInParent<T>()
        {
            return Collect<T>(Ancestors(false)).FirstOrDefault();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            return Collect<T>(Ancestors(includeInactive));
        }
    }
}
