// Stand-in for Unity's coroutines and yield instructions: Coroutine, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction, AsyncOperation; resumed by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool isDone { get { return done; } }
        /// <summary>
        /// Progress jumps straight from 0 to 1 here, whereas Unity's rises as the operation
        /// proceeds.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }

    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float waitUntil;
        internal int frame;
        internal bool atEnd, done;
    }

    static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal static bool inEndOfFrame;

        internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine, string name)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (mb.destroyed || mb.go == null || !Life.InWorld(mb.go))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return new Coroutine { done = true };
            }
            var co = new Coroutine { owner = mb, routine = routine, methodName = name };
            co.stack.Push(routine);
            running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour mb, Predicate<Coroutine> which)
        {
            foreach (var c in running.ToArray()) if (c.owner == (object)mb && which(c)) Finish(c);
        }

        static void Finish(Coroutine co) { co.done = true; running.Remove(co); }

        static void Advance(Coroutine co)
        {
            co.frame = Time.frameCount;
            co.atEnd = inEndOfFrame;
            while (!co.done)
            {
                if (co.stack.Count == 0) { Finish(co); return; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Finish(co); EngineLoop.Report(ex); return; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator e && !(y is CustomYieldInstruction)) { co.stack.Push(e); continue; }
                co.wait = y;
                if (y is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var w = co.wait;
            if (w is WaitForEndOfFrame) return endOfFrame && (co.frame < Time.frameCount || !co.atEnd);
            if (endOfFrame || co.frame >= Time.frameCount) return false;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= co.waitUntil;
            if (w is Coroutine c) return c.done;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        internal static void Run(bool endOfFrame)
        {
            inEndOfFrame = endOfFrame;
            foreach (var co in running.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !Life.InWorld(co.owner.go)) { Finish(co); continue; }
                bool ready;
                try { ready = Ready(co, endOfFrame); }
                catch (Exception ex) { Finish(co); EngineLoop.Report(ex); continue; }
                if (ready) Advance(co);
            }
            inEndOfFrame = false;
        }

        internal static void Clear() { foreach (var c in running) c.done = true; running.Clear(); }
    }
}
