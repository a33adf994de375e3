// Stand-in for Unity's SceneManager: scenes are made by the player program's sceneBuilder hook; unloading destroys a scene's root objects.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        public string name;
        public readonly List<GameObject> roots = new List<GameObject>();
        public bool loaded = true;
    }

    // Loaded scenes and their root objects.
    static class Scenes
    {
        internal static readonly List<SceneData> list = new List<SceneData>();
        internal static SceneData active, loading;
        internal static bool building;
        internal static readonly List<Action> pending = new List<Action>();

        // The scene a new object belongs to: the one loading, else the active one (an untitled one if none was loaded).
        internal static SceneData Current
        {
            get
            {
                if (loading != null) return loading;
                if (active == null || !active.loaded) { active = new SceneData { name = "" }; list.Add(active); }
                return active;
            }
        }

        internal static IEnumerable<GameObject> AllObjects(bool activeOnly)
        {
            var scenes = new List<SceneData>(list);
            var result = new List<GameObject>();
            foreach (var s in scenes) foreach (var r in s.roots.ToArray()) Walk(r, result, activeOnly);
            return result;
        }
        static void Walk(GameObject g, List<GameObject> l, bool activeOnly)
        {
            if (g.destroyed || (activeOnly && !g.activeSelf)) return;
            l.Add(g);
            foreach (var c in g.transform.children) Walk(c.go, l, activeOnly);
        }

        internal static SceneData Get(string name) { return list.Find(s => s.name == name && s.loaded); }

        internal static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) foreach (var s in list.ToArray()) Unload(s);
            var sd = new SceneData { name = name };
            list.Add(sd);
            active = sd;
            if (SceneManager.sceneBuilder != null)
            {
                loading = sd; building = true;
                try { SceneManager.sceneBuilder(name); }
                catch (Exception ex) { EngineLoop.Report(ex); }
                finally { loading = null; building = false; }
            }
            foreach (var r in sd.roots.ToArray()) Life.Refresh(r);
        }

        internal static void Unload(SceneData s)
        {
            if (s == null || !s.loaded) return;
            foreach (var r in s.roots.ToArray()) Life.DestroyNow(r);
            s.loaded = false;
            list.Remove(s);
            if (active == s) active = list.Count > 0 ? list[list.Count - 1] : null;
        }

        internal static void RunPending()
        {
            while (pending.Count > 0)
            {
                var a = pending[0];
                pending.RemoveAt(0);
                try { a(); } catch (Exception ex) { EngineLoop.Report(ex); }
            }
        }

        internal static void Clear()
        {
            list.Clear(); pending.Clear();
            active = loading = null;
            building = false;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly SceneData data;
        internal Scene(SceneData d) { data = d; }
        public string name { get { return data?.name; } }
        public bool isLoaded { get { return data != null && data.loaded; } }
    }

    public static class SceneManager
    {
        /// <summary>Stand-in hook, set by the player program: makes the root objects of the named scene while it loads.</summary>
        public static Action<string> sceneBuilder;

        public static Scene GetSceneByName(string name) { return new Scene(Scenes.Get(name)); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Scenes.pending.Add(() => Scenes.Load(sceneName, mode)); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Scenes.pending.Add(() => { Scenes.Load(sceneName, mode); op.done = true; });
            return op;
        }
        public static bool UnloadScene(string sceneName)
        {
            var s = Scenes.Get(sceneName);
            // Any loaded scene unloads here, the last one included, and its roots are destroyed at
            // once; Unity refuses to unload the last loaded scene.
            Scenes.Unload(s);
            return s != null;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Scenes.pending.Add(() => { Scenes.Unload(Scenes.Get(sceneName)); op.done = true; });
            return op;
        }
    }
}
