// Stand-in for Unity's Transform and RectTransform: the parent/child tree, local and world position/rotation/scale as plain values, Find by name or path.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal List<Transform> children = new List<Transform>();
        Vector3 lpos;
        Quaternion lrot = Quaternion.identity;
        Vector3 lscale = Vector3.one;

        public Vector3 localPosition { get { return lpos; } set { lpos = value; } }
        public Quaternion localRotation { get { return lrot; } set { lrot = value; } }
        public Vector3 localScale { get { return lscale; } set { lscale = value; } }
        public Vector3 localEulerAngles { get { return lrot.eulerAngles; } set { lrot = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return _parent == null ? lpos : _parent.TransformPoint(lpos); }
            set { lpos = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return _parent == null ? lrot : _parent.rotation * lrot; }
            set { lrot = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        internal Vector3 lossyScale { get { return _parent == null ? lscale : Vector3.Scale(_parent.lossyScale, lscale); } }

        internal Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }
        public void Translate(Vector3 v) { position += rotation * v; }

        // ---- tree ----
        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        void SetSiblingIndex(int i)
        {
            if (_parent == null) return;
            _parent.children.Remove(this);
            _parent.children.Insert(Math.Max(0, Math.Min(i, _parent.children.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        internal bool IsChildOf(Transform p) { for (var t = this; t != null; t = t._parent) if (t == p) return true; return false; }
        /// <summary>
        /// Enumeration runs over a copy of the children taken at the start, so reparenting or
        /// destroying children inside a foreach neither skips nor repeats any. Unity's enumerator
        /// reads the live child list by index.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (destroyed || (object)p == (object)_parent) return;
            if ((object)p != null && (p.destroyed || p.IsChildOf(this))) return;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            SetParentRaw(p);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                lscale = new Vector3(ps.x == 0 ? ws.x : ws.x / ps.x, ps.y == 0 ? ws.y : ws.y / ps.y, ps.z == 0 ? ws.z : ws.z / ps.z);
            }
            Life.Refresh(go);
        }

        internal void SetParentRaw(Transform p)
        {
            var oldScene = go.SceneOf();
            if (_parent != null) _parent.children.Remove(this);
            else oldScene?.roots.Remove(go);
            _parent = p;
            if (p != null) { p.children.Add(this); go.scene = null; }
            else { go.scene = oldScene; oldScene?.roots.Add(go); }
        }

        // Find by name or "a/b" path among children; a missing part is made as blank placeholder children.
        public Transform Find(string path)
        {
            var segs = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segs.Length == 0) return this;
            var t = FindPath(this, segs, 0);
            if (t != null) return t;
            t = this;
            foreach (var s in segs) t = t.FindOrMake(s);
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }

        internal static Transform FindPath(Transform t, string[] segs, int from)
        {
            for (int i = from; i < segs.Length && t != null; i++)
            {
                Transform next = null;
                foreach (var c in t.children) if (c.go.name == segs[i]) { next = c; break; }
                t = next;
            }
            return t;
        }

        internal Transform FindOrMake(string name)
        {
            foreach (var c in children) if (c.go.name == name) return c;
            var g = new GameObject(name, true) { placeholder = true };
            g.transform.SetParentRaw(this);
            Life.Refresh(g);
            return g.transform;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        /// <summary>
        /// Here anchoredPosition is just localPosition's x and y, and anchors, pivot and sizeDelta
        /// are ignored. Unity measures it from the anchor reference point, so there it differs from
        /// localPosition whenever that point is not at the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { var p = localPosition; return new Vector2(p.x, p.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
    }
}
