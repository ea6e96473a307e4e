// Stand-in for Unity's serializer (engine runtime, own code): default values for serialized fields and Instantiate copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    // Public for the example, which builds prefabs and scene data in code as the serializer would give them.
    public static class Serializer
    {
        /// <summary>
        /// Nesting of plain classes and collections stops at 7 levels here; Unity's serializer
        /// allows 10 levels.
        /// </summary>
        internal const int MaxDepth = 7;
        const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        internal static readonly object Skip = new object();

        static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(object);
        }

        static bool IsEngineType(Type t)
        {
            var ns = t.Namespace ?? "";
            return ns == "UnityEngine" || ns.StartsWith("UnityEngine.") || ns == "TMPro";
        }

        public static FieldInfo[] Fields(Type type)
        {
            if (!fieldCache.TryGetValue(type, out var result))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                {
                    bool engine = IsEngineType(t);
                    foreach (var f in t.GetFields(Flags))
                    {
                        // Backing fields of auto-properties on own types are skipped here even
                        // with [field: SerializeField], which Unity does serialize.
                        if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || !engine && f.IsDefined(typeof(CompilerGeneratedAttribute)))
                        {
                            continue;
                        }
                        if ((f.IsPublic || engine || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                        {
                            list.Add(f);
                        }
                    }
                }
                result = fieldCache[type] = list.ToArray();
            }
            return result;
        }

        static bool IsOwn(Type t)
        {
            return !(t.Namespace ?? "").StartsWith("System");
        }

        static bool IsPlainClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
                && IsOwn(t) && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsElement(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsPlainClass(t)
                || (t.IsValueType && (IsEngineType(t) || IsOwn(t) && t.IsDefined(typeof(SerializableAttribute), false)))
                || typeof(UnityEventBase).IsAssignableFrom(t);
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsElement(t.GetGenericArguments()[0]);
            }
            return IsElement(t);
        }

        internal static object NewPlain(Type t)
        {
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return t.IsValueType ? Activator.CreateInstance(t) : ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        public static void InitFields(object obj, int depth = 0)
        {
            foreach (var f in Fields(obj.GetType()))
            {
                var value = f.GetValue(obj);
                var filled = Fill(value, f.FieldType, depth);
                if (!ReferenceEquals(filled, value) || f.FieldType.IsValueType)
                {
                    f.SetValue(obj, filled);
                }
            }
        }

        static object Fill(object value, Type t, int depth)
        {
            if (depth >= MaxDepth || typeof(Object).IsAssignableFrom(t) || t.IsPrimitive || t.IsEnum)
            {
                return value;
            }
            if (value == null)
            {
                if (t == typeof(string))
                {
                    return "";
                }
                if (t.IsArray)
                {
                    return Array.CreateInstance(t.GetElementType(), 0);
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || typeof(UnityEventBase).IsAssignableFrom(t))
                {
                    return Activator.CreateInstance(t, true);
                }
                if (IsPlainClass(t))
                {
                    value = NewPlain(t);
                }
            }
            if (value != null && !t.IsArray && (IsPlainClass(t) || t.IsValueType && !IsEngineType(t)))
            {
                InitFields(value, depth + 1);
            }
            else if (value is IList list && !(t.IsArray && t.GetElementType().IsValueType))
            {
                var elementType = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                if (IsPlainClass(elementType) || elementType == typeof(string))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        list[i] = Fill(list[i], elementType, depth + 1);
                    }
                }
            }
            return value;
        }
    }

    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject || original is Component)
            {
                var sourceRoot = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<object, object>();
                GameObject copyRoot;
                Engine.building++;
                try
                {
                    copyRoot = CopyTree(sourceRoot, map);
                    copyRoot.name = sourceRoot.name + "(Clone)";
                    foreach (var pair in map.ToArray())
                    {
                        if (pair.Key is Component c && !(c is Transform))
                        {
                            CopyFields(c, pair.Value, map);
                        }
                    }
                    var src = sourceRoot.transformValue;
                    var dst = copyRoot.transformValue;
                    if (parent != null)
                    {
                        dst.SetParent(parent, false);
                        if (worldPositionStays)
                        {
                            dst.position = src.position;
                            dst.rotation = src.rotation;
                        }
                    }
                    else
                    {
                        dst.localPos = src.position;
                        dst.localRot = src.rotation;
                    }
                    if (position.HasValue)
                    {
                        dst.position = position.Value;
                        dst.rotation = rotation.Value;
                    }
                }
                finally
                {
                    Engine.building--;
                }
                Engine.Refresh(copyRoot);
                return (Object)map[original];
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<object, object>());
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject)
            {
                Messages.Send(copy, "Awake");
                Messages.Send(copy, "OnEnable");
            }
            return copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name);
            go.activeValue = source.activeValue;
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            var st = source.transformValue;
            if (st is RectTransform srt)
            {
                // Of the RectTransform's own values only sizeDelta is carried over; Unity's copy
                // also keeps anchors and pivot.
                var rt = new RectTransform();
                go.transformValue.ReplaceWith(rt);
                rt.sizeDeltaValue = srt.sizeDeltaValue;
            }
            var tr = go.transformValue;
            tr.localPos = st.localPos;
            tr.localRot = st.localRot;
            tr.localScl = st.localScl;
            map[st] = tr;
            foreach (var c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    if (c is Behaviour b)
                    {
                        ((Behaviour)copy).enabledValue = b.enabledValue;
                    }
                    go.Attach(copy);
                    map[c] = copy;
                }
            }
            foreach (var child in st.children)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transformValue.parentValue = tr;
                tr.children.Add(childCopy.transformValue);
            }
            return go;
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (var f in Serializer.Fields(source.GetType()))
            {
                var value = Convert(f.GetValue(source), f.FieldType, map, 0);
                if (value != Serializer.Skip)
                {
                    f.SetValue(target, value);
                }
            }
            if (target is MonoBehaviour || target is ScriptableObject)
            {
                Serializer.InitFields(target, 0);
            }
        }

        static object Convert(object value, Type type, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string || type.IsPrimitive || type.IsEnum)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            }
            if (depth > Serializer.MaxDepth)
            {
                return Serializer.Skip;
            }
            if (value is UnityEventBase ev)
            {
                var copy = (UnityEventBase)Activator.CreateInstance(value.GetType(), true);
                foreach (var d in ev.listeners)
                {
                    copy.listeners.Add(d.Target is Object t && map.TryGetValue(t, out var mt)
                        ? Delegate.CreateDelegate(d.GetType(), mt, d.Method) : d);
                }
                return copy;
            }
            if (value is Array array)
            {
                var elementType = type.GetElementType() ?? value.GetType().GetElementType();
                var copy = Array.CreateInstance(elementType, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Convert(array.GetValue(i), elementType, map, depth + 1), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                var elementType = value.GetType().GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                {
                    copy.Add(Convert(item, elementType, map, depth + 1));
                }
                return copy;
            }
            var valueType = value.GetType();
            if (valueType.IsValueType && Serializer.Fields(valueType).All(f => f.FieldType.IsPrimitive || f.FieldType.IsEnum))
            {
                return value;
            }
            // The copy takes the value's runtime type, so a subclass held in a base-typed field
            // stays a subclass; Unity's serializer, without SerializeReference, rebuilds it as the
            // field's declared type.
            var clone = Serializer.NewPlain(valueType);
            foreach (var f in Serializer.Fields(value.GetType()))
            {
                var v = Convert(f.GetValue(value), f.FieldType, map, depth + 1);
                if (v != Serializer.Skip)
                {
                    f.SetValue(clone, v);
                }
            }
            return clone;
        }
    }
}
