// Stand-in for UnityEngine's RaycastHit (engine API, own code); Physics fills it.
namespace UnityEngine
{
    public struct RaycastHit
    {
        internal RaycastHit(Collider collider, Vector3 point, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.distance = distance;
        }

        public Collider collider { get; }
        public Vector3 point { get; }
        public float distance { get; }

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }
}
