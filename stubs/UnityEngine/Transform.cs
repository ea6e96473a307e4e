// Stand-in for UnityEngine's Transform and RectTransform (engine API, own code): hierarchy and TRS maths.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] internal Transform parentValue;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] internal Vector3 localPos;
        [NonSerialized] internal Quaternion localRot = Quaternion.identity;
        [NonSerialized] internal Vector3 localScl = Vector3.one;

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        internal Transform root
        {
            get { return parentValue == null ? this : parentValue.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.Find(c => c.gameObject.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentValue)
            {
                return;
            }
            for (var a = p; a != null; a = a.parentValue)
            {
                if (a == this)
                {
                    return;
                }
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (parentValue != null)
            {
                gameObject.assetRoot = root.gameObject.assetRoot;
                parentValue.children.Remove(this);
            }
            parentValue = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.Refresh(gameObject);
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        internal void ReplaceWith(Transform t)
        {
            var go = gameObject;
            t.localPos = localPos;
            t.localRot = localRot;
            t.localScl = localScl;
            t.parentValue = parentValue;
            if (parentValue != null)
            {
                parentValue.children[parentValue.children.IndexOf(this)] = t;
            }
            foreach (var c in children)
            {
                c.parentValue = t;
                t.children.Add(c);
            }
            children.Clear();
            parentValue = null;
            go.components[go.components.IndexOf(this)] = t;
            t.owner = go;
            go.transformValue = t;
            destroyed = true;
        }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPos : parentValue.TransformPoint(localPos); }
            set { localPos = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRot : parentValue.rotation * localRot; }
            set { localRot = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScl : Vector3.Scale(parentValue.lossyScale, localScl); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            for (var t = this; t != null; t = t.parentValue)
            {
                p = t.localPos + t.localRot * Vector3.Scale(t.localScl, p);
            }
            return p;
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentValue != null)
            {
                p = parentValue.InverseTransformPoint(p);
            }
            return Unscale(Quaternion.Inverse(localRot) * (p - localPos), localScl);
        }

        public Vector3 TransformVector(Vector3 v)
        {
            for (var t = this; t != null; t = t.parentValue)
            {
                v = t.localRot * Vector3.Scale(t.localScl, v);
            }
            return v;
        }

        public Vector3 InverseTransformVector(Vector3 v)
        {
            if (parentValue != null)
            {
                v = parentValue.InverseTransformVector(v);
            }
            return Unscale(Quaternion.Inverse(localRot) * v, localScl);
        }

        static Vector3 Unscale(Vector3 v, Vector3 s)
        {
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
    }

    public class RectTransform : Transform
    {
        [NonSerialized] internal Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        public Vector2 sizeDelta
        {
            get { return sizeDeltaValue; }
            set { sizeDeltaValue = value; }
        }

        /// <summary>
        /// Always centred as for a pivot of (0.5, 0.5), where Unity places the rect by the set
        /// pivot.
        /// </summary>
        public Rect rect
        {
            get { return new Rect(-0.5f * sizeDeltaValue.x, -0.5f * sizeDeltaValue.y, sizeDeltaValue.x, sizeDeltaValue.y); }
        }

        /// <summary>
        /// Simply the local x and y here, which matches Unity only when the anchors sit at the
        /// parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPos.x, localPos.y); }
            set { localPos = new Vector3(value.x, value.y, localPos.z); }
        }
    }
}
