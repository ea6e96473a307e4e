// Blank placeholders for art: a prefab's fields that point at art or child objects get empty objects of their type.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
    public static class Blank
    {
        /// <summary>
        /// Gives every null serialized UnityEngine.Object field of the components under root an empty
        /// placeholder: a child object for GameObject and component fields, a new instance for
        /// sprites, clips, materials and other assets. Fields named "...OrNull" stay null.
        /// </summary>
        public static GameObject Fill(GameObject root)
        {
            foreach (var component in root.GetComponentsInChildren<Component>(true))
            {
                FillComponent(component);
            }
            return root;
        }

        public static void FillComponent(Component component)
        {
            foreach (var field in Serializer.Fields(component.GetType()).Where(f => typeof(Object).IsAssignableFrom(f.FieldType)))
            {
                if (field.GetValue(component) as Object != null || field.Name.EndsWith("OrNull", StringComparison.Ordinal))
                {
                    continue;
                }
                var value = Create(field.FieldType, component.transform, field.Name);
                if (value != null)
                {
                    field.SetValue(component, value);
                }
            }
        }

        public static Object Create(Type type, Transform parent, string name)
        {
            if (type == typeof(GameObject))
            {
                return Child(parent, name);
            }
            if (type == typeof(Transform))
            {
                return Child(parent, name).transform;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract)
                {
                    return null;
                }
                return Prefab.Add(Child(parent, name), type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                return (Object) typeof(ScriptableObject).GetMethod("CreateInstance").MakeGenericMethod(type).Invoke(null, null);
            }
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null)
            {
                var asset = (Object) Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            return null;
        }

        static GameObject Child(Transform parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent, false);
            return child;
        }
    }
}
