// Stand-in for Unity's Object, ScriptableObject, Component, Behaviour and the inspector attributes: Instantiate, Destroy, Unity's null semantics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name = "";

        public virtual string name { get { return _name; } set { _name = value; } }
        /// <summary>
        /// Hash codes from RuntimeHelpers can repeat, unlike Unity's instance IDs, which are unique
        /// while the objects exist.
        /// </summary>
        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return destroyed ? "null" : name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
        public override int GetHashCode() { return GetInstanceID(); }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Instantiate(original, parent); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent); }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if ((object)obj == null || obj.destroyed) return;
            Life.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }
        internal static T FindObjectOfType<T>() where T : Object
        {
            foreach (var g in Scenes.AllObjects(true)) foreach (var c in g.comps) if (c is T t && !c.destroyed) return t;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var l = new List<T>();
            foreach (var g in Scenes.AllObjects(true)) foreach (var c in g.comps) if (c is T t && !c.destroyed) l.Add(t);
            return l.ToArray();
        }
    }

    public class ScriptableObject : Object { }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.transform; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type t) { return go.GetComponent(t); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { go.SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        // Called on a copy made by Instantiate, after references were remapped: reset runtime-only state.
        internal virtual void OnCloned() { }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour mb) Life.Refresh(mb); }
        }
        public bool isActiveAndEnabled { get { return _enabled && go != null && go.activeInHierarchy; } }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

    // Instantiate: deep copy of a GameObject tree with its components, references inside the tree remapped to the copies.
    static class Cloner
    {
        static readonly Assembly engineAsm = typeof(Object).Assembly;

        // The copy keeps the original's local position; with no parent it becomes a root of the current scene.
        internal static Object Instantiate(Object original, Transform parent)
        {
            if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Memberwise(original);
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (var kv in map) if (kv.Value is Component c) Remap(c, map);
            foreach (var kv in map) if (kv.Value is Component c) c.OnCloned();

            var t = clone.transform;
            if (parent != null) { t._parent = parent; parent.children.Add(t); }
            else { clone.scene = Scenes.Current; clone.scene.roots.Add(clone); }
            Life.Refresh(clone);
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, true);
            g.activeSelfField = src.activeSelfField; g.placeholder = src.placeholder;
            map[src] = g;
            var st = src.transform;
            var t = (Transform)Memberwise(st);
            t.children = new List<Transform>(); t._parent = null; t.go = g; t.destroyed = false;
            g.transform = t; g.comps.Add(t); map[st] = t;
            foreach (var c in src.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = CloneComponent(c);
                cc.go = g; g.comps.Add(cc); map[c] = cc;
            }
            foreach (var ch in st.children)
            {
                var gc = CloneTree(ch.go, map);
                gc.transform._parent = t; t.children.Add(gc.transform);
            }
            return g;
        }

        static object Memberwise(object o)
        {
            return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
        }

        static Component CloneComponent(Component c)
        {
            var cc = (Component)Memberwise(c);
            cc.destroyed = false;
            if (cc is MonoBehaviour mb) mb.ResetLife();
            // Game scripts: fields Unity does not serialize start from their initial values, as in a fresh instance.
            var type = c.GetType();
            object fresh = null;
            for (var ty = type; ty != null && ty.Assembly != engineAsm; ty = ty.BaseType)
                foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Inspector.IsSerialized(f) && !IsUnserializable(f.FieldType)) continue;
                    if (fresh == null) { try { fresh = Activator.CreateInstance(type, true); } catch { return cc; } }
                    f.SetValue(cc, f.GetValue(fresh));
                }
            return cc;
        }

        static bool IsUnserializable(Type t)
        {
            return typeof(Delegate).IsAssignableFrom(t) || t.IsInterface
                || (t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>) && typeof(IEnumerable).IsAssignableFrom(t));
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (var ty = c.GetType(); ty != null && ty != typeof(Component) && ty != typeof(Behaviour) && ty != typeof(MonoBehaviour); ty = ty.BaseType)
                foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (ty == typeof(Transform) && (f.Name == "children" || f.Name == "_parent")) continue;
                    var v = f.GetValue(c);
                    if (v == null) continue;
                    // UnityEvent fields get fresh empty instances here, so a copy has none of the
                    // original's listeners, unlike Unity, which copies the persistent listeners.
                    if (v is Object o) { if (map.TryGetValue(o, out var m)) f.SetValue(c, m); }
                    else if (v is UnityEventBase) f.SetValue(c, Activator.CreateInstance(v.GetType(), true));
                    else if (v is Array arr && !arr.GetType().GetElementType().IsPrimitive)
                    {
                        var na = (Array)arr.Clone();
                        for (int i = 0; i < na.Length; i++) if (na.GetValue(i) is Object eo && map.TryGetValue(eo, out var m)) na.SetValue(m, i);
                        f.SetValue(c, na);
                    }
                    else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var nl = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) nl.Add(e is Object eo && map.TryGetValue(eo, out var m) ? m : e);
                        f.SetValue(c, nl);
                    }
                }
        }
    }

    // What an inspector would have filled in: a component added to a placeholder gets blank values for its empty fields.
    static class Inspector
    {
        static readonly Assembly engineAsm = typeof(Object).Assembly;
        const int ArrayLength = 24;

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        internal static void Fill(Component c, int depth)
        {
            if (depth > 3) return;
            // the game's components and the Spine plug-in's (a prefab's skeleton has its data asset set)
            for (var ty = c.GetType(); ty != null && (ty.Assembly != engineAsm || ty.Namespace == "Spine.Unity"); ty = ty.BaseType)
                foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    if (Resources.inspectorValues.TryGetValue(ty.Name + "." + f.Name, out var set)) { f.SetValue(c, set); continue; }
                    var cur = f.GetValue(c);
                    if (cur is Array have && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        for (int i = 0; i < have.Length; i++)
                            if (have.GetValue(i) == null) have.SetValue(Blank(f.FieldType.GetElementType(), f.Name + i, c, depth), i);
                        continue;
                    }
                    if (cur != null) continue;
                    var v = Blank(f.FieldType, f.Name, c, depth);
                    if (v != null) f.SetValue(c, v);
                }
        }

        static object Blank(Type ft, string name, Component owner, int depth)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsArray)
            {
                if (ft.GetArrayRank() != 1) return null;
                // a prefab's slot arrays hold their slots: the code indexes them by number
                var et = ft.GetElementType();
                int n = typeof(Object).IsAssignableFrom(et) && depth < 2 ? ArrayLength : 0;
                var arr = Array.CreateInstance(et, n);
                for (int i = 0; i < n; i++) arr.SetValue(Blank(et, name + i, owner, depth), i);
                return arr;
            }
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (!typeof(Object).IsAssignableFrom(ft) || ft.IsAbstract) return null;
            if (ft == typeof(GameObject)) return Child(owner, name);
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (ft == owner.GetType() || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour) || depth >= 3) return null;
                var g = Child(owner, name);
                if (typeof(Transform).IsAssignableFrom(ft)) return ft.IsInstanceOfType(g.transform) ? g.transform : null;
                return g.AddComponent(ft, depth + 1);
            }
            try { var o = (Object)Activator.CreateInstance(ft, true); o.name = name; return o; } catch { return null; }
        }

        static GameObject Child(Component owner, string name)
        {
            var g = new GameObject(name, true) { placeholder = true };
            g.transform.SetParentRaw(owner.transform);
            return g;
        }
    }
}
