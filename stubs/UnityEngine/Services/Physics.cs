// Stand-in for Unity's Physics, Collider, BoxCollider, Ray and RaycastHit (box raycasts and trigger enters only).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
    }

    public class Collider : Component
    {
        [SerializeField]
        private bool m_Enabled = true;
        [SerializeField]
        private bool m_IsTrigger;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        /// <summary>
        /// Base colliders never hit in this stub and only BoxCollider overrides this, while Unity
        /// ray casts every collider shape.
        /// </summary>
        internal virtual bool Raycast(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        internal virtual bool Bounds(out Vector3 min, out Vector3 max)
        {
            min = max = Vector3.zero;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField]
        private Vector3 m_Center;
        [SerializeField]
        private Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        // Slab test in the box's own space (rotation and scale undone), so rotated boxes are exact.
        internal override bool Raycast(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 s = transform.lossyScale;
            Vector3 o = Div(inv * (ray.origin - transform.position), s) - m_Center;
            Vector3 d = Div(inv * ray.direction, s);
            float[] ov = { o.x, o.y, o.z }, dv = { d.x, d.y, d.z }, hv = { m_Size.x / 2f, m_Size.y / 2f, m_Size.z / 2f };
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dv[i]) < 1E-12f)
                {
                    if (Math.Abs(ov[i]) > Math.Abs(hv[i]))
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-Math.Abs(hv[i]) - ov[i]) / dv[i], t2 = (Math.Abs(hv[i]) - ov[i]) / dv[i];
                float near = Math.Min(t1, t2);
                if (near > tMin)
                {
                    tMin = near;
                    axis = i;
                    sign = dv[i] > 0f ? -1f : 1f;
                }
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            // a ray that starts inside the box does not hit it (as in Unity)
            if (axis < 0 || tMin > tMax || tMin < 0f)
            {
                return false;
            }
            float[] n = new float[3], sv = { s.x, s.y, s.z };
            n[axis] = sign / sv[axis];
            distance = tMin;
            normal = (transform.rotation * new Vector3(n[0], n[1], n[2])).normalized;
            return true;
        }

        internal override bool Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(m_Center);
            Vector3 h = Vector3.Scale(m_Size, transform.lossyScale) / 2f;
            Quaternion r = transform.rotation;
            Vector3 ax = r * Vector3.right * h.x, ay = r * Vector3.up * h.y, az = r * Vector3.forward * h.z;
            Vector3 e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            min = c - e;
            max = c + e;
            return true;
        }

        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Live()
        {
            var list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled && c.gameObject.activeInHierarchy)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out float d, out Vector3 n)
                    && d <= maxDistance && (!found || d < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = c, distance = d, normal = n, point = ray.origin + ray.direction * d };
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        // After LateUpdate: OnTriggerEnter to both objects when a pair with a trigger starts to overlap.
        internal static void ProcessTriggers()
        {
            // Unlike Unity, neither collider needs a Rigidbody, and a pair that stops overlapping
            // gets no OnTriggerExit; no OnTriggerStay is ever sent.
            List<Collider> live = Live();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject || !Overlap(a, b))
                    {
                        continue;
                    }
                    now.Add((a, b));
                    now.Add((b, a));
                    if (!touching.Contains((a, b)))
                    {
                        Engine.Send(a.gameObject, "OnTriggerEnter", b);
                        Engine.Send(b.gameObject, "OnTriggerEnter", a);
                    }
                }
            }
            touching = now;
        }

        static bool Overlap(Collider a, Collider b)
        {
            // Axis-aligned world bounds are compared, so rotated boxes can count as overlapping
            // where Unity's exact shape test finds no contact.
            if (!a.Bounds(out Vector3 amin, out Vector3 amax) || !b.Bounds(out Vector3 bmin, out Vector3 bmax))
            {
                return false;
            }
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
        }
    }
}
