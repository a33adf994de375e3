// Stand-in for Unity's MonoBehaviour and its life: Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy found by reflection, Invoke, coroutines, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;

        internal void ResetLife() { awoken = started = live = false; }

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Life.FindMethod(GetType(), methodName, value == null ? -1 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var e = m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
            return e == null ? null : Coroutines.Start(this, e, methodName);
        }
        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.routine == routine); }
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.methodName == methodName); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }
        public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

        /// <summary>
        /// The named method later runs through Life.RunInvokes and CallMessage, which also accept a
        /// method with one parameter and pass it null or that type's default value; Unity's Invoke
        /// calls only methods without parameters and logs an error for any other.
        /// </summary>
        public void Invoke(string methodName, float time) { Life.invokes.Add(new Life.Invocation { mb = this, name = methodName, at = Time.time + time, rate = -1 }); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Life.invokes.Add(new Life.Invocation { mb = this, name = methodName, at = Time.time + time, rate = repeatRate }); }
        public void CancelInvoke() { Life.invokes.RemoveAll(i => ReferenceEquals(i.mb, this)); }
        public void CancelInvoke(string methodName) { Life.invokes.RemoveAll(i => ReferenceEquals(i.mb, this) && i.name == methodName); }
        public bool IsInvoking() { return Life.invokes.Exists(i => ReferenceEquals(i.mb, this)); }
        public bool IsInvoking(string methodName) { return Life.invokes.Exists(i => ReferenceEquals(i.mb, this) && i.name == methodName); }
    }

    // The life of behaviours: who is awake, enabled, started; message calls; deferred destroys.
    static class Life
    {
        internal class Invocation { public MonoBehaviour mb; public string name; public float at, rate; }

        internal static readonly List<MonoBehaviour> liveList = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        // argCount: 0 or 1 = exact, -1 = 0 or 1 (0 preferred)
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (methods.TryGetValue(key, out var m)) return m;
            MethodInfo one = null;
            for (var t = type; t != null && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (n == 0 && argCount != 1) { m = mi; break; }
                    if (n == 1 && argCount != 0 && one == null) one = mi;
                }
            m = m ?? one;
            methods[key] = m;
            return m;
        }

        // Calls a message method (0 or 1 argument); exceptions are logged as Unity does. Returns whether a receiver existed.
        internal static bool CallMessage(MonoBehaviour mb, string name, object arg)
        {
            var m = FindMethod(mb.GetType(), name, -1);
            if (m == null) return false;
            try
            {
                var ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    var a = arg;
                    if (a != null && !ps[0].ParameterType.IsInstanceOfType(a))
                        try { a = Convert.ChangeType(a, ps[0].ParameterType); } catch { }
                    args = new[] { a ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
                }
                var r = m.Invoke(mb, args);
                if (r is IEnumerator e && mb.isActiveAndEnabled) Coroutines.Start(mb, e, name);
            }
            catch (TargetInvocationException ex) { EngineLoop.Report(ex.InnerException ?? ex); }
            catch (Exception ex) { EngineLoop.Report(ex); }
            return true;
        }

        static void Call(MonoBehaviour mb, string name)
        {
            if (FindMethod(mb.GetType(), name, 0) != null) CallMessage(mb, name, null);
        }

        internal static bool InWorld(GameObject g) { return !g.destroyed && g.activeInHierarchy && g.SceneOf() != null; }

        // Brings a behaviour's state in line with its object: Awake, OnEnable, OnDisable; a deactivated object's coroutines stop.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (Scenes.building || mb.destroyed || mb.go == null) return;
            bool world = InWorld(mb.go);
            if (world && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.destroyed) return;
                world = InWorld(mb.go);
            }
            bool shouldLive = world && mb.enabled;
            if (shouldLive && !mb.live)
            {
                mb.live = true;
                liveList.Add(mb);
                if (!mb.started) pendingStart.Add(mb);
                Call(mb, "OnEnable");
            }
            else if (!shouldLive && mb.live)
            {
                mb.live = false;
                liveList.Remove(mb);
                Call(mb, "OnDisable");
            }
            if (!world) Coroutines.Stop(mb, c => true);
        }

        internal static void Refresh(GameObject g)
        {
            if (Scenes.building || g.destroyed) return;
            foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour mb) Refresh(mb);
            foreach (var ch in g.transform.children.ToArray()) Refresh(ch.go);
        }

        internal static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var mb in batch)
                    if (mb.live && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
            }
        }

        internal static void RunUpdates(string name)
        {
            foreach (var mb in liveList.ToArray())
                if (mb.live && mb.started && !mb.destroyed) Call(mb, name);
        }

        internal static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || inv.at > Time.time) continue;
                if (inv.mb.destroyed) { invokes.Remove(inv); continue; }
                if (inv.rate > 0) inv.at += inv.rate; else invokes.Remove(inv);
                if (!CallMessage(inv.mb, inv.name, null)) Debug.LogError("Trying to Invoke method: " + inv.mb.GetType().Name + "." + inv.name + " couldn't be called.");
            }
        }

        internal static void RunDestroys()
        {
            while (true)
            {
                var due = destroyQueue.FindAll(kv => kv.Value <= Time.time);
                if (due.Count == 0) return;
                destroyQueue.RemoveAll(kv => kv.Value <= Time.time);
                foreach (var kv in due) DestroyNow(kv.Key);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.destroyed) return;
            if (o is GameObject g)
            {
                var all = new List<GameObject>();
                Subtree(g, all);
                foreach (var x in all) foreach (var c in x.comps.ToArray()) if (c is MonoBehaviour mb && mb.live) { mb.live = false; liveList.Remove(mb); Call(mb, "OnDisable"); }
                foreach (var x in all) foreach (var c in x.comps.ToArray()) if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                var t = g.transform;
                if (t._parent != null) t._parent.children.Remove(t);
                else g.scene?.roots.Remove(g);
                foreach (var x in all)
                {
                    foreach (var c in x.comps) { c.destroyed = true; if (c is MonoBehaviour mb) Forget(mb); }
                    x.destroyed = true;
                }
            }
            else if (o is Component comp)
            {
                if (comp is Transform) { Debug.LogError("Can't destroy Transform component."); return; }
                if (comp is MonoBehaviour mb)
                {
                    if (mb.live) { mb.live = false; liveList.Remove(mb); Call(mb, "OnDisable"); }
                    if (mb.awoken) Call(mb, "OnDestroy");
                    Forget(mb);
                }
                comp.go?.comps.Remove(comp);
                comp.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void Forget(MonoBehaviour mb)
        {
            mb.live = false;
            liveList.Remove(mb);
            Coroutines.Stop(mb, c => true);
            invokes.RemoveAll(i => ReferenceEquals(i.mb, mb));
        }

        static void Subtree(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (var ch in g.transform.children) Subtree(ch.go, all);
        }

        internal static void Clear()
        {
            liveList.Clear(); pendingStart.Clear(); invokes.Clear(); destroyQueue.Clear();
        }
    }
}
