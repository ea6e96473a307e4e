/*
 * Concrete serializable subclasses of the generic UnityEvent, so Unity can serialize fields of
 * these types and show them in the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Utils
{
    [Serializable] public class UnityEventBool : UnityEvent<bool> {}
    [Serializable] public class UnityEventInt : UnityEvent<int> {}
    [Serializable] public class UnityEventFloat : UnityEvent<float> {}
    [Serializable] public class UnityEventString : UnityEvent<string> {}
    /// <summary>
    /// params lets callers pass arguments one by one; they arrive as a single array.
    /// </summary>
    [Serializable] public class UnityEventObjectsArray : UnityEvent<object[]> { public new void Invoke(params object[] args) { base.Invoke(args); } }
    [Serializable] public class UnityEventGameObject : UnityEvent<GameObject> {}
    [Serializable] public class UnityEventTransform : UnityEvent<Transform> {}
    [Serializable] public class UnityEventVector3 : UnityEvent<Vector3> {}
    [Serializable] public class UnityEventVector2 : UnityEvent<Vector2> {}
}
