// Engine stand-in (not Unity): Transform — local position/rotation/scale, parent and children, world-space conversions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;
        internal Transform par;
        internal readonly List<Transform> kids = new();

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = Norm(value); }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 position
        {
            get => par is null ? lp : par.TransformPoint(lp);
            set => lp = par is null ? value : par.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => par is null ? lr : par.rotation * lr;
            set => lr = Norm(par is null ? value : Quaternion.Inverse(par.rotation) * value);
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => par is null ? ls : Vector3.Scale(par.lossyScale, ls);
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Transform parent { get => par; set => SetParentInternal(value, true); }
        public Transform root { get { var t = this; while (t.par is not null) t = t.par; return t; } }
        public int childCount => kids.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) => kids[index];

        internal void SetParentInternal(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, par)) return;
            for (var t = p; t is not null; t = t.par)
                if (ReferenceEquals(t, this)) { Debug.LogError("Cannot make a transform a child of itself"); return; }
            Vector3 wp = position, wsc = lossyScale; Quaternion wr = rotation;
            GameObject.ChangeHierarchy(this, () =>
            {
                par?.kids.Remove(this);
                par = p;
                p?.kids.Add(this);
            });
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p is null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(wsc.x, ps.x), Div(wsc.y, ps.y), Div(wsc.z, ps.z));
            }
        }

        // "child" or "child/grandchild", relative to this transform
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var k in t.kids) if (k.go.name == part) { next = k; break; }
                if (next is null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);

        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t is not null; t = t.par) if (ReferenceEquals(t, parent)) return true;
            return false;
        }

        public void Rotate(Vector3 axis, float angle) => lr = Norm(lr * Quaternion.AngleAxis(angle, axis));
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = lr * Vector3.Scale(ls, p) + lp;
            return par is null ? local : par.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = (par is null ? p : par.InverseTransformPoint(p)) - lp;
            var v = Quaternion.Inverse(lr) * local;
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }

        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        static Quaternion Norm(Quaternion q)
        {
            float m = (float)System.Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return m < 1e-6f ? new Quaternion(0, 0, 0, 1) : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }
    }
}
