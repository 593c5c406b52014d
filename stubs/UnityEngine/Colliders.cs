// Stand-in for the Unity engine (not rebuilt): physics colliders (boxes and ray-cast wheels)
using System;

namespace UnityEngine
{
    /// <summary>
    /// Carries no settings here, unlike Unity's PhysicMaterial, which holds friction and
    /// bounciness.
    /// </summary>
    public class PhysicMaterial : Object { }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;

        /// <summary>
        /// Here a collider without its own override reports a zero-size box at its transform's
        /// position; Unity bounds the collider's real shape.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                Quaternion r = t.rotation;
                Vector3 s = t.lossyScale;
                Vector3 ex = r * new Vector3(s.x * size.x * 0.5f, 0, 0);
                Vector3 ey = r * new Vector3(0, s.y * size.y * 0.5f, 0);
                Vector3 ez = r * new Vector3(0, 0, s.z * size.z * 0.5f);
                Vector3 ext = new Vector3(Math.Abs(ex.x) + Math.Abs(ey.x) + Math.Abs(ez.x),
                    Math.Abs(ex.y) + Math.Abs(ey.y) + Math.Abs(ez.y), Math.Abs(ex.z) + Math.Abs(ey.z) + Math.Abs(ez.z));
                return new Bounds(t.TransformPoint(center), ext * 2f);
            }
        }

        // Slab test in the box's local space; t is the world distance along the unit direction d.
        // A ray starting inside the box does not hit it (as in Unity).
        internal bool Intersect(Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            Transform tr = transform;
            Vector3 lo = tr.InverseTransformPoint(o);
            Vector3 ld = tr.InverseTransformPoint(o + d) - lo;
            lo -= center;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0;
            t = 0;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float po = lo[i], pd = ld[i], h = Math.Abs(size[i]) * 0.5f;
                if (Math.Abs(pd) < 1e-9f)
                {
                    if (po < -h || po > h) return false;
                    continue;
                }
                float t1 = (-h - po) / pd, t2 = (h - po) / pd;
                if (t1 > t2) { float k = t1; t1 = t2; t2 = k; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = pd > 0 ? -1f : 1f; }
                if (t2 < tmax) tmax = t2;
                if (tmax < 0 || tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0) return false;
            t = tmin;
            Vector3 ln = axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign);
            normal = (tr.rotation * ln).normalized;
            return true;
        }
    }

    /// <summary>
    /// Lacks Unity's forwardDir, sidewaysDir, forwardSlip and sidewaysSlip.
    /// </summary>
    public struct WheelHit
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider collider;
        public float force;
    }

    // Not a box: it takes part neither in contacts nor in ray casts; it looks for ground by a ray
    // straight down from its centre over suspensionDistance + radius.
    public class WheelCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float suspensionDistance = 0.1f;

        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * (radius * 2f)); } }


        public bool GetGroundHit(out WheelHit hit)
        {
            float d;
            return Cast(out hit, out d);
        }

        internal float restDistance { get { return radius + suspensionDistance * 0.5f; } }

        internal bool Cast(out WheelHit hit, out float distance)
        {
            hit = new WheelHit();
            distance = 0;
            Rigidbody rb = attachedRigidbody;
            RaycastHit rh;
            float len = radius + suspensionDistance;
            if (!enabled || !Physics.Cast(transform.TransformPoint(center), Vector3.down, out rh, len + 0.001f, rb)) return false;
            distance = rh.distance;
            hit.point = rh.point;
            hit.normal = rh.normal;
            hit.collider = rh.collider;
            // Force is the body's weight (mass 1 without a Rigidbody) times a 0..1 compression
            // factor, not Unity's spring and damper. With the defaults, len is 0.6 and rest is
            // 0.55, so a hit at 0.55 gives full weight and one at 0.6 gives none.
            float load = len > restDistance ? (len - distance) / (len - restDistance) : 1f;
            hit.force = (rb != null ? rb.mass : 1f) * Physics.gravity.magnitude * Mathf.Clamp01(load);
            return true;
        }
    }
}
