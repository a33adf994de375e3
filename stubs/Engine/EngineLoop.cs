// Stand-in for Unity's player loop, Time and Input: EngineLoop.step/run/runUntil/reset move frames; Input.tap() presses the mouse for one frame (or holds it for a time).
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    /// <summary>The frame loop of the stand-in, driven by the player program and the tests (single-threaded, on the caller).</summary>
    public static class EngineLoop
    {
        /// <summary>Exceptions thrown by game code inside the loop (Unity logs them and goes on); cleared by reset().</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();
        static readonly List<Action> later = new List<Action>();

        /// <summary>Runs an action at the next frame (stand-in services answer asynchronously this way).</summary>
        internal static void Later(Action a) { later.Add(a); }

        internal static void Report(Exception ex)
        {
            exceptions.Add(ex);
            Console.Error.WriteLine("Exception: " + ex);
        }

        /// <summary>One frame.</summary>
        public static void step(float dt = 1f / 30f)
        {
            Time.Advance(dt);
            Input.NewFrame();
            Scenes.RunPending();
            Life.RunStarts();
            Life.RunUpdates("FixedUpdate");
            Life.RunUpdates("Update");
            var now = later.ToArray();
            later.Clear();
            foreach (var a in now) { try { a(); } catch (Exception ex) { Report(ex); } }
            Coroutines.Run(false);
            Life.RunInvokes();
            Life.RunStarts();
            Life.RunUpdates("LateUpdate");
            Coroutines.Run(true);
            Life.RunDestroys();
        }

        /// <summary>Steps frames for that many seconds of frame (unscaled) time.</summary>
        public static void run(float seconds, float dt = 1f / 30f)
        {
            for (float t = 0; t < seconds - 1e-5f; t += dt)
            {
                step(dt);
                waitForReplies(dt);
            }
        }

        /// <summary>Steps frames until cond() is true (checked before each frame) or maxSeconds of frame time passed.</summary>
        public static bool runUntil(Func<bool> cond, float maxSeconds, float dt = 1f / 30f)
        {
            for (float t = 0; t < maxSeconds; t += dt)
            {
                if (cond()) return true;
                step(dt);
                waitForReplies(dt);
            }
            return cond();
        }

        // while a request is in flight, a frame lasts up to its real time, so that game time keeps up with the network
        static void waitForReplies(float dt)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (WWW.pending > 0 && clock.Elapsed.TotalSeconds < dt) Thread.Sleep(1);
        }

        /// <summary>Destroys every object and scene and clears coroutines, invokes, time and input.</summary>
        public static void reset()
        {
            foreach (var g in Scenes.AllObjects(false)) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
            Scenes.Clear();
            Coroutines.Clear();
            Life.Clear();
            later.Clear();
            exceptions.Clear();
            Time.Reset();
            Random.InitState(0);
            Input.Reset();
            Resources.Clear();
            Application.quitRequested = false;
            UnityEngine.Purchasing.StandardPurchasingModule.testPurchaseSucceeds = false;
            UnityEngine.Purchasing.StandardPurchasingModule.testConfirmed.Clear();
            GooglePlayGames.PlayGamesPlatform.Reset();
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>Frame time since the start (unscaled), so runs are repeatable.</summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            realtimeSinceStartup += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = unscaledDeltaTime = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        static bool tapPending;
        static float holdSeconds;
        static int downFrame = -1, upFrame = -1;

        /// <summary>Stand-in hook: the mouse button 0 goes down during the next frame (and up the frame after).</summary>
        public static void tap() { tap(null, 0); }
        /// <summary>Stand-in hook: a tap with the pointer over `target`, which EventSystem.RaycastAll then reports as hit.</summary>
        public static void tap(GameObject target) { tap(target, 0); }
        /// <summary>Stand-in hook: a press over `target` (null: over nothing) held that many seconds of frame time before it goes up.</summary>
        public static void tap(GameObject target, float seconds) { tapPending = true; over = target; holdSeconds = seconds; }
        internal static GameObject over;
        internal static bool tapping { get { return downFrame <= Time.frameCount && Time.frameCount <= upFrame; } }

        internal static void NewFrame()
        {
            if (!tapPending) return;
            tapPending = false;
            downFrame = Time.frameCount;
            upFrame = downFrame + Math.Max(1, (int)Math.Ceiling(holdSeconds / Time.unscaledDeltaTime - 0.001f));
        }
        internal static void Reset() { tapPending = false; over = null; downFrame = upFrame = -1; mousePosition = new Vector3(640, 360, 0); }

        public static Vector3 mousePosition { get; set; } = new Vector3(640, 360, 0);
        public static bool GetMouseButtonDown(int button) { return button == 0 && downFrame == Time.frameCount; }
        public static bool GetMouseButton(int button) { return button == 0 && downFrame <= Time.frameCount && Time.frameCount < upFrame; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && upFrame == Time.frameCount; }
        public static int touchCount { get { return GetMouseButton(0) ? 1 : 0; } }   // a tap is a touch
        public static Touch GetTouch(int index) { return new Touch(); }
        public static bool GetButtonDown(string name) { return false; }
        public static bool GetButtonUp(string name) { return false; }
    }
}
