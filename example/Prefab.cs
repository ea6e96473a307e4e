// Builds prefab assets in code, as Unity's editor would hold them: objects outside any scene, instantiated by the game.
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    public static class Prefab
    {
        /// <summary>AddComponent for a type known at run time.</summary>
        public static Component Add(GameObject go, Type type)
        {
            var add = typeof(GameObject).GetMethods().First(m => m.Name == "AddComponent" && m.IsGenericMethodDefinition);
            return (Component) add.MakeGenericMethod(type).Invoke(go, null);
        }

        public static GameObject Create(string name, params Type[] components)
        {
            var go = GameObject.CreateAsset(name);
            foreach (var type in components)
            {
                Add(go, type);
            }
            return go;
        }

        public static T Create<T>(string name) where T : Component
        {
            return Create(name, typeof(T)).GetComponent<T>();
        }

        public static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            foreach (var type in components)
            {
                Add(go, type);
            }
            return go;
        }

        public static T Child<T>(GameObject parent, string name) where T : Component
        {
            return Child(parent, name, typeof(T)).GetComponent<T>();
        }

        /// <summary>A button child named after what it does; tapping it runs onClick.</summary>
        public static Button Button(GameObject parent, string name, UnityAction onClick)
        {
            var button = Child<Button>(parent, name);
            button.onClick.AddListener(onClick);
            return button;
        }

        static readonly System.Collections.Generic.List<GameObject> pending = new System.Collections.Generic.List<GameObject>();

        /// <summary>
        /// A root object of the scene being built. It stays inactive, so its fields can be set before
        /// Awake as Unity's scene loading does, until Activate wakes all the scene's objects at once.
        /// </summary>
        public static GameObject SceneObject(string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            foreach (var type in components)
            {
                Add(go, type);
            }
            pending.Add(go);
            return go;
        }

        public static T SceneObject<T>(string name) where T : Component
        {
            return SceneObject(name, typeof(T)).GetComponent<T>();
        }

        /// <summary>Fills the scene objects' empty art fields with placeholders, then activates them in order.</summary>
        public static void Activate()
        {
            var objects = pending.ToArray();
            pending.Clear();
            foreach (var go in objects)
            {
                Blank.Fill(go);
            }
            foreach (var go in objects)
            {
                go.SetActive(true);
            }
        }

        /// <summary>Sets the fields a designer entered, given as json; no json leaves them as they are.</summary>
        public static void Populate(JToken json, object target)
        {
            if (json != null)
            {
                JsonConvert.PopulateObject(json.ToString(), target);
            }
        }

        public static AnimatorCondition If(string parameter)
        {
            return new AnimatorCondition(AnimatorConditionMode.If, parameter);
        }

        public static AnimatorCondition Not(string parameter)
        {
            return new AnimatorCondition(AnimatorConditionMode.IfNot, parameter);
        }

        /// <summary>Fills the art fields still empty with blank placeholders.</summary>
        public static T Done<T>(T component) where T : Component
        {
            Blank.Fill(component.gameObject);
            return component;
        }
    }
}
