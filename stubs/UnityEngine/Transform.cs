// Stand-in for Unity (UnityEngine): written for this project; not Unity's code.
// Transform hierarchy (2-D affine maths: rotation about z, scale, z carried along), RectTransform,
// RectTransformUtility.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position, rotation and scale in a parent-child hierarchy.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lpos, lrot, lscale = Vector3.one;

        /// <summary>2-D affine map: x' = a x + b y + tx, y' = c x + d y + ty, z' = sz z + tz.</summary>
        internal struct M
        {
            public double a, b, c, d, tx, ty, sz, tz;
            public static M Identity => new M { a = 1, d = 1, sz = 1 };
            public Vector3 Apply(Vector3 p) => new Vector3((float)(a * p.x + b * p.y + tx), (float)(c * p.x + d * p.y + ty), (float)(sz * p.z + tz));
            public static M operator *(M m, M n) => new M
            {
                a = m.a * n.a + m.b * n.c, b = m.a * n.b + m.b * n.d, c = m.c * n.a + m.d * n.c, d = m.c * n.b + m.d * n.d,
                tx = m.a * n.tx + m.b * n.ty + m.tx, ty = m.c * n.tx + m.d * n.ty + m.ty, sz = m.sz * n.sz, tz = m.sz * n.tz + m.tz
            };
            public M Inverse()
            {
                double det = a * d - b * c; if (Math.Abs(det) < 1e-12) det = 1e-12;
                double ia = d / det, ib = -b / det, ic = -c / det, id = a / det, isz = Math.Abs(sz) < 1e-12 ? 0 : 1 / sz;
                return new M { a = ia, b = ib, c = ic, d = id, tx = -(ia * tx + ib * ty), ty = -(ic * tx + id * ty), sz = isz, tz = -isz * tz };
            }
        }
        internal M Local
        {
            get
            {
                double r = lrot.z * Math.PI / 180.0, co = Math.Cos(r), si = Math.Sin(r);
                return new M { a = co * lscale.x, b = -si * lscale.y, c = si * lscale.x, d = co * lscale.y, tx = lpos.x, ty = lpos.y, sz = lscale.z, tz = lpos.z };
            }
        }
        internal M World => parentTr == null ? Local : parentTr.World * Local;
        internal M ParentWorld => parentTr == null ? M.Identity : parentTr.World;

        public Transform parent { get => parentTr; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        public Vector3 localPosition { get => lpos; set => lpos = value; }
        public Vector3 position { get => ParentWorld.Apply(lpos); set => lpos = ParentWorld.Inverse().Apply(value); }
        public Vector3 localEulerAngles { get => Quaternion.Euler(lrot).eulerAngles; set => lrot = value; }
        public Vector3 eulerAngles { get => Quaternion.Euler(WorldEuler).eulerAngles; set => lrot = value - (parentTr == null ? Vector3.zero : parentTr.WorldEuler); }
        internal Vector3 WorldEuler => parentTr == null ? lrot : parentTr.WorldEuler + lrot;
        public Quaternion localRotation { get => Quaternion.Euler(lrot); set => lrot = value.e; }
        public Quaternion rotation { get => Quaternion.Euler(WorldEuler); set => eulerAngles = value.e; }
        public Vector3 localScale { get => lscale; set => lscale = value; }
        /// <summary>Product of the scales up the hierarchy (rotation ignored).</summary>
        public Vector3 lossyScale => parentTr == null ? lscale : Vector3.Scale(parentTr.lossyScale, lscale);

        public Vector3 InverseTransformPoint(Vector3 p) => World.Inverse().Apply(p);

        public void SetParent(Transform p) => SetParent(p, true);
        /// <summary>Re-parents, keeping world position, rotation and scale when worldPositionStays.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is null == false && p.destroyed) p = null;
            if (ReferenceEquals(p, parentTr)) return;
            Vector3 wp = position, we = WorldEuler, ws = lossyScale;
            parentTr?.children.Remove(this);
            parentTr = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                lrot = we - (p == null ? Vector3.zero : p.WorldEuler);
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                lscale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (go != null) Engine.Refresh(go);
        }
        static float Div(float a, float b) => Math.Abs(b) < 1e-12f ? a : a / b;

        /// <summary>Child by name or slash path (direct children at each step); null when missing.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.children) if (c.go.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentTr) if (ReferenceEquals(t, p)) return true; return false; }

        /// <summary>Replaces this transform with a RectTransform carrying the same state.</summary>
        internal RectTransform ToRect()
        {
            var r = new RectTransform { go = go, parentTr = parentTr, lpos = lpos, lrot = lrot, lscale = lscale, awoken = awoken };
            r.children.AddRange(children);
            foreach (Transform c in children) c.parentTr = r;
            if (parentTr != null) parentTr.children[parentTr.children.IndexOf(this)] = r;
            go.comps[go.comps.IndexOf(this)] = r;
            go.tr = r;
            return r;
        }
    }

    /// <summary>A transform with a size; its rect is centred on its position.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
        /// <summary>The local x and y position.</summary>
        public Vector2 anchoredPosition { get => new Vector2(lpos.x, lpos.y); set => lpos = new Vector3(value.x, value.y, lpos.z); }
    }

    /// <summary>Screen / rect conversions.</summary>
    public static class RectTransformUtility
    {
        /// <summary>Screen point to the rect's local plane through the camera (screen space when camera is null).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 w = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
            localPoint = rect.InverseTransformPoint(w);
            return true;
        }
        /// <summary>Screen point to a world point on the rect's plane (its z).</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
            worldPoint.z = rect.position.z;
            return true;
        }
    }
}
