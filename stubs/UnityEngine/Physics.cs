// Stand-in for the Unity engine (not rebuilt): physics (rigidbodies, ray casts, contacts, collision and trigger messages)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        Vector3 accel, dv, angAccel, dw;


        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: accel += force / mass; break;
                case ForceMode.Acceleration: accel += force; break;
                case ForceMode.Impulse: dv += force / mass; break;
                default: dv += force; break;
            }
        }

        // No inertia tensor: angular acceleration is torque / mass.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: angAccel += torque / mass; break;
                case ForceMode.Acceleration: angAccel += torque; break;
                case ForceMode.Impulse: dw += torque / mass; break;
                default: dw += torque; break;
            }
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.TransformDirection(torque), mode);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            return velocity + Vector3.Cross(angularVelocity, worldPoint - transform.position);
        }

        internal float inverseMass { get { return isKinematic || mass <= 0 ? 0f : 1f / mass; } }

        internal void Integrate(float dt)
        {
            velocity += (useGravity ? Physics.gravity : Vector3.zero) * dt + accel * dt + dv;
            velocity *= 1f / (1f + drag * dt);
            angularVelocity += angAccel * dt + dw;
            angularVelocity *= 1f / (1f + angularDrag * dt);
            if (angularVelocity.magnitude > 7f) angularVelocity = angularVelocity.normalized * 7f;
            accel = dv = angAccel = dw = Vector3.zero;
            Transform t = transform;
            t.position += velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 1e-6f) t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * t.rotation;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody;
        public Transform transform;
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider thisCollider;
        public Collider otherCollider;
    }

    public class Collision
    {
        public Collider collider;
        public Rigidbody rigidbody;
        public Transform transform;
        public GameObject gameObject;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts = new ContactPoint[0];
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        class Pair { public Collider a, b; public bool trigger; public int seen; }
        static readonly Dictionary<long, Pair> pairs = new Dictionary<long, Pair>();
        static int stepNo;

        internal static void ResetState()
        {
            pairs.Clear();
            gravity = new Vector3(0, -9.81f, 0);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity)
        {
            // Only box colliders can be hit and triggers are always skipped, unlike Unity, whose
            // ray casts test every collider shape and by default also hit triggers.
            return Cast(origin, direction, out hitInfo, distance, null);
        }

        // Nearest enabled, active, non-trigger box along the ray, skipping colliders on `ignore`.
        internal static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, Rigidbody ignore)
        {
            hit = new RaycastHit();
            if (direction.sqrMagnitude < 1e-12f) return false;
            Vector3 d = direction.normalized;
            BoxCollider best = null;
            foreach (BoxCollider c in Engine.ActiveComponents<BoxCollider>())
            {
                if (!c.enabled || c.isTrigger) continue;
                float t;
                Vector3 n;
                if (!c.Intersect(origin, d, out t, out n) || t > distance) continue;
                if (ignore != null && c.attachedRigidbody == ignore) continue;
                best = c;
                distance = t;
                hit.normal = n;
            }
            if (best == null) return false;
            hit.distance = distance;
            hit.point = origin + d * distance;
            hit.collider = best;
            hit.rigidbody = best.attachedRigidbody;
            hit.transform = hit.rigidbody != null ? hit.rigidbody.transform : best.transform;
            return true;
        }

        internal static void Simulate(float dt)
        {
            foreach (Rigidbody rb in Engine.ActiveComponents<Rigidbody>())
                if (!rb.isKinematic) rb.Integrate(dt);
            Wheels();
            Contacts();
        }

        // A body whose wheels touch ground is lifted so the lowest touching wheel sits at its rest
        // height, and loses its downward speed; with no wheel touching it just falls.
        static void Wheels()
        {
            Dictionary<Rigidbody, float> lift = new Dictionary<Rigidbody, float>();
            foreach (WheelCollider w in Engine.ActiveComponents<WheelCollider>())
            {
                Rigidbody rb = w.attachedRigidbody;
                WheelHit h;
                float d;
                if (rb == null || rb.isKinematic || !w.Cast(out h, out d)) continue;
                // Unlike Unity's WheelCollider, this applies no spring, damper or tire friction
                // force; the only response is the position correction and the cancelled downward
                // speed below.
                float need = w.restDistance - d, old;
                if (!lift.TryGetValue(rb, out old) || need > old) lift[rb] = need;
            }
            foreach (KeyValuePair<Rigidbody, float> kv in lift)
            {
                if (kv.Value <= 0) continue;
                kv.Key.transform.position += Vector3.up * kv.Value;
                Vector3 v = kv.Key.velocity;
                if (v.y < 0) kv.Key.velocity = new Vector3(v.x, 0, v.z);
            }
        }

        static void Contacts()
        {
            stepNo++;
            List<BoxCollider> cols = new List<BoxCollider>();
            // Only box colliders take part, and each is tested by its axis-aligned bounds, so a
            // rotated box collides as the larger box enclosing it, unlike Unity, which tests the
            // oriented shape of any collider type.
            foreach (BoxCollider c in Engine.ActiveComponents<BoxCollider>())
                if (c.enabled) cols.Add(c);
            int n = cols.Count;
            Bounds[] bb = new Bounds[n];
            Vector3[] mins = new Vector3[n], maxs = new Vector3[n];
            Rigidbody[] rbs = new Rigidbody[n];
            List<int> dyn = new List<int>();
            for (int i = 0; i < n; i++)
            {
                bb[i] = cols[i].bounds; mins[i] = bb[i].min; maxs[i] = bb[i].max;
                rbs[i] = cols[i].attachedRigidbody;
                if (rbs[i] != null) dyn.Add(i);
            }
            List<Action> events = new List<Action>();
            const float skin = 1e-4f;
            foreach (int i in dyn)
            {
                for (int j = 0; j < n; j++)
                {
                    Rigidbody ra = rbs[i], rb = rbs[j];
                    if (j == i || ReferenceEquals(ra, rb) || (object)rb != null && j < i) continue;
                    Vector3 amin = mins[i], amax = maxs[i], bmin = mins[j], bmax = maxs[j];
                    float ox = Math.Min(amax.x, bmax.x) - Math.Max(amin.x, bmin.x);
                    if (ox < -skin) continue;
                    float oy = Math.Min(amax.y, bmax.y) - Math.Max(amin.y, bmin.y);
                    float oz = Math.Min(amax.z, bmax.z) - Math.Max(amin.z, bmin.z);
                    if (oy < -skin || oz < -skin) continue;
                    Collider a = cols[i], b = cols[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && ra.isKinematic && ((object)rb == null || rb.isKinematic)) continue;
                    int ia = a.GetInstanceID(), ib = b.GetInstanceID();
                    long key = ia < ib ? ((long)ia << 32) ^ (uint)ib : ((long)ib << 32) ^ (uint)ia;
                    Pair p;
                    bool had = pairs.TryGetValue(key, out p);
                    if (!had) pairs[key] = p = new Pair { a = a, b = b, trigger = trigger };
                    p.seen = stepNo;
                    if (trigger)
                    {
                        // Trigger pairs get only enter and exit messages; Unity also sends
                        // OnTriggerStay on each physics step while they overlap.
                        if (!had) events.Add(delegate { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); });
                        continue;
                    }
                    // Contact normal along the axis of least overlap, pointing from b toward a.
                    Vector3 ca = bb[i].center, cb = bb[j].center, normal;
                    float depth;
                    if (ox <= oy && ox <= oz) { depth = ox; normal = new Vector3(ca.x >= cb.x ? 1 : -1, 0, 0); }
                    else if (oy <= oz) { depth = oy; normal = new Vector3(0, ca.y >= cb.y ? 1 : -1, 0); }
                    else { depth = oz; normal = new Vector3(0, 0, ca.z >= cb.z ? 1 : -1); }
                    Vector3 point = new Vector3(Math.Max(amin.x, bmin.x) + ox * 0.5f,
                        Math.Max(amin.y, bmin.y) + oy * 0.5f, Math.Max(amin.z, bmin.z) + oz * 0.5f);
                    Vector3 va = ra.velocity, vb = (object)rb != null ? rb.velocity : Vector3.zero;
                    float wa = ra.inverseMass, wb = (object)rb != null ? rb.inverseMass : 0f, w = wa + wb;
                    if (w > 0)
                    {
                        if (depth > 0)
                        {
                            if (wa > 0) ra.transform.position += normal * (depth * wa / w);
                            if (wb > 0) rb.transform.position -= normal * (depth * wb / w);
                        }
                        float closing = Vector3.Dot(va - vb, normal);
                        // Only the closing speed along the normal is removed, with no bounce and
                        // no friction on the sliding speed, unlike Unity, whose default physics
                        // material applies friction.
                        if (closing < 0)
                        {
                            if (wa > 0) ra.velocity += normal * (-closing * wa / w);
                            if (wb > 0) rb.velocity -= normal * (-closing * wb / w);
                        }
                        foreach (int k in dyn)
                            if (wa > 0 && ReferenceEquals(rbs[k], ra) || wb > 0 && ReferenceEquals(rbs[k], rb))
                            {
                                bb[k] = cols[k].bounds; mins[k] = bb[k].min; maxs[k] = bb[k].max;
                            }
                    }
                    string msg = had ? "OnCollisionStay" : "OnCollisionEnter";
                    Collision toA = Describe(b, a, vb - va, point, normal), toB = Describe(a, b, va - vb, point, -normal);
                    events.Add(delegate { Send(a, msg, toA); Send(b, msg, toB); });
                }
            }
            List<long> gone = new List<long>();
            foreach (KeyValuePair<long, Pair> kv in pairs)
            {
                if (kv.Value.seen == stepNo) continue;
                gone.Add(kv.Key);
                Pair p = kv.Value;
                if (p.trigger) events.Add(delegate { Send(p.a, "OnTriggerExit", p.b); Send(p.b, "OnTriggerExit", p.a); });
                else events.Add(delegate
                {
                    Send(p.a, "OnCollisionExit", Describe(p.b, p.a, Vel(p.b) - Vel(p.a), Vector3.zero, Vector3.zero));
                    Send(p.b, "OnCollisionExit", Describe(p.a, p.b, Vel(p.a) - Vel(p.b), Vector3.zero, Vector3.zero));
                });
            }
            foreach (long k in gone) pairs.Remove(k);
            foreach (Action e in events) e();
        }

        static Vector3 Vel(Collider c)
        {
            Rigidbody rb = c != null ? c.attachedRigidbody : null;
            return rb != null ? rb.velocity : Vector3.zero;
        }

        // The Collision a collider `self` receives about `other`; normal points toward self.
        // Exit messages (normal zero) carry no contact points.
        static Collision Describe(Collider other, Collider self, Vector3 relVel, Vector3 point, Vector3 normal)
        {
            Collision c = new Collision();
            c.collider = other;
            c.rigidbody = other != null ? other.attachedRigidbody : null;
            c.transform = c.rigidbody != null ? c.rigidbody.transform : other != null ? other.transform : null;
            c.gameObject = c.transform != null ? c.transform.gameObject : null;
            c.relativeVelocity = relVel;
            if (normal != Vector3.zero)
                c.contacts = new ContactPoint[] { new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other } };
            return c;
        }

        // To the collider's object and, when different, to its rigidbody's object; inactive objects get nothing.
        static void Send(Collider c, string method, object arg)
        {
            if (c == null || !c.gameObject.activeInHierarchy) return;
            GameObject go = c.gameObject;
            go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != go) rb.gameObject.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
