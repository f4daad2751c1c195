// Stand-in for Unity (UnityEngine 2-D physics): written for this project; not Unity's code.
// Boxes are offset and size times lossy scale; point tests follow the z rotation, overlaps ignore it; no bodies move.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of 2-D colliders: an axis-aligned box in world space.</summary>
    public abstract class Collider2D : Behaviour
    {
        static int lastId;
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Collider2D, object> ids = new System.Runtime.CompilerServices.ConditionalWeakTable<Collider2D, object>();
        /// <summary>A number of this collider's own, taken on first use (Instantiate's field copy does not carry it).</summary>
        internal int pairId => (int)ids.GetValue(this, c => ++lastId);

        public bool isTrigger;
        public Vector2 offset;

        /// <summary>World box of the collider.</summary>
        internal abstract void GetBox(out Vector2 min, out Vector2 max);

        /// <summary>Enabled, alive and on an object active in the scene.</summary>
        internal bool Usable => !destroyed && enabled && go != null && go.activeInHierarchy;

        /// <summary>The Rigidbody2D on this object or its nearest ancestor.</summary>
        public Rigidbody2D attachedRigidbody => go.GetComponentInParent<Rigidbody2D>();

        /// <summary>Fills results with the enabled colliders overlapping this one; returns how many.</summary>
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            int n = 0;
            if (!Usable) return 0;
            foreach (Collider2D c in Physics2D.AllColliders())
            {
                if (n >= results.Length) break;
                if (!ReferenceEquals(c, this) && Physics2D.Overlap(this, c)) results[n++] = c;
            }
            return n;
        }

        internal bool Contains(Vector2 p)
        {
            GetBox(out Vector2 min, out Vector2 max);
            // A point is turned back by the object's z rotation about its pivot, so a turned box answers as in Unity.
            Vector3 o = transform.position;
            float a = -transform.eulerAngles.z * (float)Math.PI / 180f, dx = p.x - o.x, dy = p.y - o.y;
            p = new Vector2(o.x + dx * (float)Math.Cos(a) - dy * (float)Math.Sin(a), o.y + dx * (float)Math.Sin(a) + dy * (float)Math.Cos(a));
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
        }
    }

    /// <summary>A box collider: offset and size in local units.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override void GetBox(out Vector2 min, out Vector2 max)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale, p = t.position;
            Vector2 c = new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y);
            Vector2 h = new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
            min = c - h;
            max = c + h;
        }
    }

    /// <summary>Body types of a Rigidbody2D.</summary>
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    /// <summary>A 2-D body: it only marks its colliders for trigger messages (nothing is simulated).</summary>
    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; }
    }

    /// <summary>Filter for overlap queries (no filtering is done).</summary>
    public struct ContactFilter2D { }

    /// <summary>One hit of a 2-D ray query.</summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
    }

    /// <summary>2-D queries and the trigger step.</summary>
    public static class Physics2D
    {
        /// <summary>Every layer but "Ignore Raycast" (2).</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>First hit of RaycastAll, or an empty hit.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : default;
        }

        /// <summary>
        /// Zero direction: the colliders containing the origin, nearest the camera (lowest z) first.
        /// Otherwise the colliders the ray meets within distance, nearest first; point is where the
        /// ray enters (the origin when it starts inside).
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<(RaycastHit2D hit, float key)>();
            bool point = direction.x == 0f && direction.y == 0f;
            float len = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
            Vector2 dir = point ? Vector2.zero : new Vector2(direction.x / len, direction.y / len);
            foreach (Collider2D c in AllColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (point)
                {
                    if (c.Contains(origin)) hits.Add((new RaycastHit2D { collider = c, point = origin }, c.transform.position.z));
                    continue;
                }
                c.GetBox(out Vector2 min, out Vector2 max);
                if (!RayBox(origin, dir, min, max, out float t) || t > distance) continue;
                hits.Add((new RaycastHit2D { collider = c, point = origin + dir * t }, t));
            }
            // A stable sort keeps hierarchy order among equal keys.
            var sorted = new List<RaycastHit2D>();
            foreach (var h in System.Linq.Enumerable.OrderBy(hits, h => h.key)) sorted.Add(h.hit);
            return sorted.ToArray();
        }

        /// <summary>Slab test: entry distance t (0 when the origin is inside).</summary>
        static bool RayBox(Vector2 o, Vector2 d, Vector2 min, Vector2 max, out float t)
        {
            float tmin = 0f, tmax = float.PositiveInfinity;
            t = 0f;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y;
                float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                if (da == 0f) { if (oa < lo || oa > hi) return false; continue; }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            t = tmin;
            return true;
        }

        /// <summary>Usable colliders of the live objects, in the engine's object order.</summary>
        internal static List<Collider2D> AllColliders()
        {
            var l = new List<Collider2D>();
            foreach (GameObject g in Engine.AllObjects)
                if (g.activeInHierarchy)
                    foreach (Component c in g.comps) if (c is Collider2D col && col.Usable) l.Add(col);
            return l;
        }

        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            a.GetBox(out Vector2 amin, out Vector2 amax);
            b.GetBox(out Vector2 bmin, out Vector2 bmax);
            return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y;
        }

        /// <summary>Touching trigger pairs from the last step, by pair key.</summary>
        static readonly Dictionary<long, (Collider2D a, Collider2D b)> pairs = new Dictionary<long, (Collider2D, Collider2D)>();

        static long Key(Collider2D a, Collider2D b) =>
            a.pairId < b.pairId ? ((long)a.pairId << 32) | (uint)b.pairId : ((long)b.pairId << 32) | (uint)a.pairId;

        /// <summary>
        /// One physics step: pairs of overlapping usable colliders, one a trigger and one with a
        /// Rigidbody2D on itself or an ancestor (not the same body), get OnTriggerEnter2D when they start
        /// touching and OnTriggerExit2D when they stop or one of them goes away.
        /// </summary>
        internal static void Step()
        {
            List<Collider2D> cols = AllColliders();
            int n = cols.Count;
            var rbs = new Rigidbody2D[n];
            var min = new Vector2[n];
            var max = new Vector2[n];
            for (int i = 0; i < n; i++) { rbs[i] = cols[i].attachedRigidbody; cols[i].GetBox(out min[i], out max[i]); }
            var now = new Dictionary<long, (Collider2D a, Collider2D b)>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    if (rbs[i] is null && rbs[j] is null) continue;
                    if (ReferenceEquals(rbs[i], rbs[j])) continue;
                    if (!cols[i].isTrigger && !cols[j].isTrigger) continue;
                    if (min[i].x <= max[j].x && min[j].x <= max[i].x && min[i].y <= max[j].y && min[j].y <= max[i].y)
                        now[Key(cols[i], cols[j])] = (cols[i], cols[j]);
                }
            var exits = new List<(Collider2D, Collider2D)>();
            foreach (var kv in pairs) if (!now.ContainsKey(kv.Key)) exits.Add(kv.Value);
            var enters = new List<(Collider2D, Collider2D)>();
            foreach (var kv in now) if (!pairs.ContainsKey(kv.Key)) enters.Add(kv.Value);
            pairs.Clear();
            foreach (var kv in now) pairs[kv.Key] = kv.Value;
            foreach (var (a, b) in exits) SendPair(a, b, "OnTriggerExit2D");
            foreach (var (a, b) in enters) SendPair(a, b, "OnTriggerEnter2D");
        }

        /// <summary>A collider was disabled: its pairs end at once with OnTriggerExit2D.</summary>
        internal static void ColliderDisabled(Collider2D c)
        {
            var ended = new List<(Collider2D, Collider2D)>();
            var keys = new List<long>();
            foreach (var kv in pairs)
                if (ReferenceEquals(kv.Value.a, c) || ReferenceEquals(kv.Value.b, c)) { keys.Add(kv.Key); ended.Add(kv.Value); }
            foreach (long k in keys) pairs.Remove(k);
            foreach (var (a, b) in ended) SendPair(a, b, "OnTriggerExit2D");
        }

        /// <summary>Sends the message to both colliders' objects and to each one's rigidbody object.</summary>
        static void SendPair(Collider2D a, Collider2D b, string message)
        {
            GameObject ga = a.gameObject, gb = b.gameObject;
            GameObject ra = a.destroyed ? null : a.attachedRigidbody?.gameObject;
            GameObject rb = b.destroyed ? null : b.attachedRigidbody?.gameObject;
            if (ga != null) Engine.Send(ga, message, b);
            if (gb != null) Engine.Send(gb, message, a);
            if (ra != null && !ReferenceEquals(ra, ga)) Engine.Send(ra, message, b);
            if (rb != null && !ReferenceEquals(rb, gb)) Engine.Send(rb, message, a);
        }
    }
}
