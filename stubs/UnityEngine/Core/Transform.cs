// Unity engine stand-in: Transform (hierarchy, sibling order, local and world placement) and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform p;
        internal readonly List<Transform> kids = new List<Transform>();
        internal Vector3 lp, ls = Vector3.one, le;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => le; set => le = value; }
        public Quaternion localRotation { get => Quaternion.Euler(le); set => le = value.eulerAngles; }
        public Quaternion rotation
        {
            get => p == null ? localRotation : p.rotation * localRotation;
            set => localRotation = p == null ? value : Inv(p.rotation) * value;
        }
        public Vector3 eulerAngles { get => p == null ? le : rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// This stub multiplies the scales axis by axis up the hierarchy and ignores the parents'
        /// rotations; Unity's lossyScale also reflects those rotations when a parent's scale is
        /// non-uniform.
        /// </summary>
        public Vector3 lossyScale => p == null ? ls : Mul(p.lossyScale, ls);
        public Vector3 position { get => p == null ? lp : p.TransformPoint(lp); set => lp = p == null ? value : p.InverseTransformPoint(value); }
        public Vector3 TransformPoint(Vector3 v) => position + rotation * Mul(lossyScale, v);
        public Vector3 InverseTransformPoint(Vector3 w) => Div(Inv(rotation) * (w - position), lossyScale);
        public void LookAt(Vector3 worldPosition)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude < 1e-12f) return;
            float yaw = (float)Math.Atan2(d.x, d.z) * Mathf.Rad2Deg, pitch = -(float)Math.Atan2(d.y, Math.Sqrt(d.x * d.x + d.z * d.z)) * Mathf.Rad2Deg;
            rotation = Quaternion.Euler(pitch, yaw, 0);
        }

        static Quaternion Inv(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static float D(float a, float b) => b == 0 ? 0 : a / b;
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(D(a.x, b.x), D(a.y, b.y), D(a.z, b.z));

        public Transform parent { get => p; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.p != null) t = t.p; return t; } }
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        public bool IsChildOf(Transform parent) { for (var t = this; t != null; t = t.p) if (ReferenceEquals(t, parent)) return true; return false; }
        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, null) || parent.destroyed) parent = null;
            if (ReferenceEquals(parent, p)) return;
            if (parent != null && parent.IsChildOf(this)) { Debug.LogError("SetParent: a transform can't be its own ancestor"); return; }
            Vector3 wp = position, wsc = lossyScale; Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            if (p != null) p.kids.Remove(this); else Engine.roots.Remove(go);
            p = parent;
            if (p != null) p.kids.Add(this); else if (!go.template) Engine.roots.Add(go);
            if (worldPositionStays) { position = wp; rotation = wr; ls = p == null ? wsc : Div(wsc, p.lossyScale); }
            Life.Changed(go, was);
        }

        IList Siblings => p != null ? (IList)p.kids : Engine.roots;
        object Me => p != null ? (object)this : go;
        public int GetSiblingIndex() => Siblings.IndexOf(Me);
        public void SetSiblingIndex(int index)
        {
            var l = Siblings; var me = Me;
            if (!l.Contains(me)) return;
            l.Remove(me);
            l.Insert(Math.Max(0, Math.Min(index, l.Count)), me);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // A child by name, or a path of names ("Root/Reels"); inactive children included.
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform hit = null;
                foreach (var k in t.kids) if (!k.go.destroyed && k.go.m_Name == part) { hit = k; break; }
                if (hit == null) return null;
                t = hit;
            }
            return t;
        }
        /// <summary>
        /// The enumerator runs over a copy of the child list, so a foreach that reparents or
        /// destroys children still visits each one here; Unity's enumerator walks the live list by
        /// index and can skip children.
        /// </summary>
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        /// <summary>
        /// This stub takes the value straight from the local x and y, whatever the anchors; Unity
        /// measures it from the anchor reference point, so it matches localPosition only when that
        /// point is the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => new Vector2(lp.x, lp.y); set => lp = new Vector3(value.x, value.y, lp.z); }
        Vector2 ParentSize => p is RectTransform r ? r.rect.size : new Vector2(Screen.width, Screen.height);
        public Rect rect
        {
            get
            {
                var ps = ParentSize; var s = sizeDelta;
                float w = ps.x * (anchorMax.x - anchorMin.x) + s.x, h = ps.y * (anchorMax.y - anchorMin.y) + s.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - sizeDelta * pivot;
            set { var mx = offsetMax; sizeDelta = mx - value; anchoredPosition = value + sizeDelta * pivot; }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + sizeDelta * (Vector2.one - pivot);
            set { var mn = offsetMin; sizeDelta = value - mn; anchoredPosition = mn + sizeDelta * pivot; }
        }    }
}
