// Stand-in for Unity's 2D physics: circle colliders, rigidbodies, overlap and ray queries, trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        static int count;
        internal readonly int id = ++count;
        public float radius = 0.5f;
        public bool isTrigger;

        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        internal Vector2 Center => transform.position;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag;
        public float mass = 1f;
        Vector2 force;

        public void AddForce(Vector2 f) => force += f;

        /// <summary>
        /// No gravity is applied. In Unity, a body with the default gravityScale of 1 falls.
        /// </summary>
        internal void Integrate(float dt)
        {
            velocity += force / mass * dt;
            force = Vector2.zero;
            velocity *= 1f / (1f + drag * dt);
            transform.position += (Vector3)(velocity * dt);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public Vector2 point;
        public Transform transform => collider.transform;
    }

    public static class Physics2D
    {
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static (int, int) Key(Collider2D a, Collider2D b) => a.id < b.id ? (a.id, b.id) : (b.id, a.id);

        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true)
        {
            if (ignore) ignored.Add(Key(a, b)); else ignored.Remove(Key(a, b));
        }

        /// <summary>
        /// Only the first Collider2D on each active object is found, while Unity queries every
        /// collider.
        /// </summary>
        static List<Collider2D> Colliders() =>
            Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Collider2D>()).Where(c => c != null && c.enabled).ToList();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) =>
            Colliders().Where(c => Vector2.Distance(c.Center, point) <= radius + c.WorldRadius).ToArray();

        /// <summary>Every collider the ray meets within distance, nearest first; one the ray starts in is hit at 0.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            Vector2 d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders())
            {
                Vector2 m = origin - c.Center;
                float b = m.x * d.x + m.y * d.y, cc = m.x * m.x + m.y * m.y - c.WorldRadius * c.WorldRadius;
                float disc = b * b - cc;
                if (disc < 0 || (cc > 0 && b > 0)) continue;
                float t = Mathf.Max(0, -b - (float)Math.Sqrt(disc));
                if (t <= distance) hits.Add(new RaycastHit2D { collider = c, distance = t, point = origin + d * t });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>One step: bodies move, solid colliders are pushed apart, and new trigger overlaps are sent to both objects.</summary>
        internal static void Simulate(float dt)
        {
            List<Collider2D> all = Colliders();
            foreach (Rigidbody2D rb in all.Select(c => c.GetComponent<Rigidbody2D>()).Where(r => r != null).ToList()) rb.Integrate(dt);
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (Collider2D a in all.Where(c => c.GetComponent<Rigidbody2D>() != null))
                foreach (Collider2D b in all)
                {
                    if (a.gameObject == b.gameObject || ignored.Contains(Key(a, b))) continue;
                    Vector2 delta = a.Center - b.Center;
                    float overlap = a.WorldRadius + b.WorldRadius - delta.magnitude;
                    if (overlap <= 0) continue;
                    if (a.isTrigger || b.isTrigger) now.Add(a.id < b.id ? (a, b) : (b, a));
                    else if (delta.magnitude > 1e-5f && a.WorldRadius > 0 && b.WorldRadius > 0)
                        a.transform.position += (Vector3)(delta.normalized * (b.GetComponent<Rigidbody2D>() != null ? overlap / 2 : overlap));
                }
            // Only OnTriggerEnter2D is sent. Unity also sends OnTriggerStay2D, OnTriggerExit2D and
            // collision messages for solid contacts.
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList())
            {
                SendTrigger(pair.Item1, pair.Item2);
                SendTrigger(pair.Item2, pair.Item1);
            }
            touching = now;
        }

        static void SendTrigger(Collider2D to, Collider2D other)
        {
            if (!to.gameObject) return;
            foreach (MonoBehaviour mb in to.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (mb.enabled && !mb.destroyed) Engine.Send(mb, "OnTriggerEnter2D", other);
        }
    }
}
