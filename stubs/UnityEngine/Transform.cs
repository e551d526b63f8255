// Engine stand-in (not Unity): Transform — local position/rotation/scale, parent and children, world-space conversions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp;
        internal Quaternion lr = new Quaternion(0, 0, 0, 1);
        internal Vector3 ls = new Vector3(1, 1, 1);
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
            get => par is null ? lr : Mul(par.rotation, lr);
            set => lr = Norm(par is null ? value : Mul(Inv(par.rotation), value));
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => par is null ? ls : Scale(par.lossyScale, ls);
        public Vector3 up => Rot(rotation, new Vector3(0, 1, 0));
        public Vector3 right => Rot(rotation, new Vector3(1, 0, 0));
        public Vector3 forward => Rot(rotation, new Vector3(0, 0, 1));

        public Transform parent { get => par; set => SetParentInternal(value, true); }
        public Transform root { get { var t = this; while (t.par is not null) t = t.par; return t; } }
        public int childCount => kids.Count;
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
                var ps = p is null ? new Vector3(1, 1, 1) : p.lossyScale;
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

        public void Rotate(Vector3 axis, float angle) => lr = Norm(Mul(lr, AngleAxis(angle, axis)));
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = AngleAxis(angle, axis);
            position = point + Rot(q, position - point);
            rotation = Mul(q, rotation);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = Rot(lr, Scale(ls, p)) + lp;
            return par is null ? local : par.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = (par is null ? p : par.InverseTransformPoint(p)) - lp;
            var v = Rot(Inv(lr), local);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }

        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

        // quaternion and vector helpers (kept here so the transform does not depend on optional math members)
        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static Quaternion Inv(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        static Quaternion Norm(Quaternion q)
        {
            float m = (float)System.Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return m < 1e-6f ? new Quaternion(0, 0, 0, 1) : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }
        static Quaternion Mul(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        static Vector3 Rot(Quaternion q, Vector3 v)
        {
            var r = Mul(Mul(q, new Quaternion(v.x, v.y, v.z, 0)), Inv(q));
            return new Vector3(r.x, r.y, r.z);
        }
        static Quaternion AngleAxis(float degrees, Vector3 axis)
        {
            float m = (float)System.Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            if (m < 1e-6f) return new Quaternion(0, 0, 0, 1);
            double h = degrees * System.Math.PI / 360.0;
            float s = (float)System.Math.Sin(h) / m;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)System.Math.Cos(h));
        }
    }
}
