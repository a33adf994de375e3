// Stand-in for Unity's GameObject: name, active flag, components, Find by name/path (a path nothing made answers with blank placeholders).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool activeSelfField = true;
        internal SceneData scene;                   // meaningful on roots only; null = an asset (prefab) outside every scene
        /// <summary>Stand-in flag: made by a Find miss, Resources.Load, a scene builder, or cloned from one of those.</summary>
        public bool placeholder;
        public Transform transform { get; internal set; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true)
        {
            scene = Scenes.Current;
            placeholder = Scenes.loading != null;
            scene.roots.Add(this);
        }
        internal GameObject(string name, bool raw)
        {
            this.name = name;
            var t = new RectTransform();
            t.go = this;
            transform = t;
            comps.Add(t);
        }

        internal SceneData SceneOf()
        {
            var t = transform;
            while (t._parent != null) t = t._parent;
            return t.go.scene;
        }

        public bool activeSelf { get { return activeSelfField; } }
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t._parent) if (!t.go.activeSelfField) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value || destroyed) return;
            activeSelfField = value;
            Life.Refresh(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T), 0); }
        public Component AddComponent(Type type) { return AddComponent(type, 0); }
        internal Component AddComponent(Type type, int depth)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            // Unity leaves a new component's reference fields null, but on a placeholder this stub
            // fills them with blank objects.
            if (placeholder) Inspector.Fill(c, depth);
            if (c is MonoBehaviour mb) Life.Refresh(mb);
            return c;
        }

        Component FindComp(Type t)
        {
            foreach (var c in comps) if (!c.destroyed && t.IsInstanceOfType(c)) return c;
            return null;
        }

        static bool CanAdd(Type t)
        {
            return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters
                && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
        }

        public Component GetComponent(Type type)
        {
            var c = FindComp(type);
            // On a placeholder, a missing component is added and returned, unlike Unity, which
            // returns null.
            if (c == null && placeholder && !destroyed && CanAdd(type)) c = AddComponent(type);
            return c;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var c = InChildren(this, typeof(T), includeInactive);
            if (c == null && placeholder && !destroyed && CanAdd(typeof(T))) c = AddComponent(typeof(T));
            return (T)(object)c;
        }
        static Component InChildren(GameObject g, Type t, bool inactive)
        {
            if (!inactive && !g.activeInHierarchy) return null;
            var c = g.FindComp(t);
            if (c != null) return c;
            foreach (var ch in g.transform.children) { c = InChildren(ch.go, t, inactive); if (c != null) return c; }
            return null;
        }
        public T GetComponentInParent<T>()
        {
            for (var tr = transform; tr != null; tr = tr._parent) { var c = tr.go.FindComp(typeof(T)); if (c != null) return (T)(object)c; }
            if (placeholder && !destroyed && CanAdd(typeof(T))) return (T)(object)AddComponent(typeof(T));
            return default(T);
        }
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in comps) if (!c.destroyed && c is T t) l.Add(t);
            return l.ToArray();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(this, l, includeInactive);
            return l.ToArray();
        }
        static void Collect<T>(GameObject g, List<T> l, bool inactive)
        {
            if (!inactive && !g.activeInHierarchy) return;
            foreach (var c in g.comps) if (!c.destroyed && c is T t) l.Add(t);
            foreach (var ch in g.transform.children.ToArray()) Collect(ch.go, l, inactive);
        }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in comps.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) any |= Life.CallMessage(mb, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }

        // ---- Find ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            var segs = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segs.Length == 0) return null;
            // As Unity does: a path starts at an active object; below it the path is followed as Transform.Find
            // follows it, through inactive children too.
            bool anyInactive = false;
            foreach (var g in Scenes.AllObjects(false))
            {
                if (g.name != segs[0] || (rooted && g.transform._parent != null)) continue;
                if (!g.activeInHierarchy) { anyInactive = true; continue; }
                var t = segs.Length == 1 ? g.transform : Transform.FindPath(g.transform, segs, 1);
                if (t != null) return t.go;
            }
            if (anyInactive) return null;
            // Nothing made this path: make it of blank placeholder objects, as the scene would have held it.
            GameObject root = null;
            // Unity's Find returns null when no object matches the path. This stub builds the path
            // from placeholder objects instead, reusing an active root of that name.
            foreach (var g in Scenes.AllObjects(false))
                if (g.name == segs[0] && g.transform._parent == null && g.activeSelfField) { root = g; break; }
            if (root == null)
            {
                root = new GameObject(segs[0], true) { placeholder = true, scene = Scenes.Current };
                root.scene.roots.Add(root);
            }
            var leaf = root.transform;
            for (int i = 1; i < segs.Length; i++) leaf = leaf.FindOrMake(segs[i]);
            return leaf.go;
        }
    }
}
