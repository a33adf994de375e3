// Stand-in for the Spine runtime (Spine, Spine.Unity): skeletons without art; an animation state whose animations last 1 second of scaled time, raise the events "hit" and "end", then Complete.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class ExposedList<T> : IEnumerable<T>
    {
        readonly List<T> items = new List<T>();
        public int Count { get { return items.Count; } }
        public T this[int i] { get { return items[i]; } }
        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Bone { }

    public class Slot
    {
        public float R = 1, G = 1, B = 1, A = 1;
    }

    public class Skeleton
    {
        /// <summary>
        /// Nothing adds to this list, so Slots is always empty here and any loop over it does
        /// nothing, whereas a Spine skeleton holds one slot for each slot in its data.
        /// </summary>
        public ExposedList<Slot> Slots { get; } = new ExposedList<Slot>();
        public bool FlipX { get; set; }
        // The skeleton's data is not here: no bone is found by name.
        public Bone FindBone(string boneName) { return null; }
    }

    // an animation's event; its name is what ToString gives, as in Spine
    public class Event
    {
        readonly string name;
        public Event(string name) { this.name = name; }
        public override string ToString() { return name; }
    }

    public class TrackEntry
    {
        internal int track;
        internal string name;
        internal bool loop;
        internal float time, delay;
        internal bool completed;
        public float TimeScale { get; set; } = 1f;
        public event AnimationState.CompleteDelegate Complete;
        internal void RaiseComplete(AnimationState s, int loops) { Complete?.Invoke(s, track, loops); }
        public override string ToString() { return name; }
    }

    public class AnimationState
    {
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
        public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);

        const float Duration = 1f;    // the art is not here: every animation lasts one second,
        public event CompleteDelegate Complete;
        public event EventDelegate Event;      // raises the event "hit" halfway and "end" at its end (the names the game's handlers read)

        readonly Dictionary<int, TrackEntry> current = new Dictionary<int, TrackEntry>();
        readonly Dictionary<int, Queue<TrackEntry>> queued = new Dictionary<int, Queue<TrackEntry>>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            if (queued.TryGetValue(trackIndex, out var q)) q.Clear();
            return current[trackIndex] = new TrackEntry { track = trackIndex, name = animationName, loop = loop };
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var e = new TrackEntry { track = trackIndex, name = animationName, loop = loop, delay = delay };
            if (!current.ContainsKey(trackIndex)) return current[trackIndex] = e;
            if (!queued.TryGetValue(trackIndex, out var q)) queued[trackIndex] = q = new Queue<TrackEntry>();
            q.Enqueue(e);
            return e;
        }

        // Moves the tracks on by dt seconds (scaled); called by the skeleton components each frame.
        internal void Update(float dt)
        {
            foreach (var track in new List<int>(current.Keys))
            {
                var e = current[track];
                int before = (int)Math.Floor(e.time / Duration);
                float t0 = e.time;
                e.time += dt * e.TimeScale;
                for (int n = before; (e.loop || n == 0) && n * Duration < e.time; n++)
                {
                    if (t0 < (n + 0.5f) * Duration && e.time >= (n + 0.5f) * Duration) Event?.Invoke(this, track, new Spine.Event("hit"));
                    if (t0 < (n + 1) * Duration && e.time >= (n + 1) * Duration) Event?.Invoke(this, track, new Spine.Event("end"));
                }
                int now = (int)Math.Floor(e.time / Duration);
                if (now > before && (e.loop || before == 0))
                {
                    e.completed = true;
                    int loops = e.loop ? now : 1;
                    e.RaiseComplete(this, loops);
                    Complete?.Invoke(this, track, loops);
                }
                // A queued entry with a positive delay takes over once the current entry's own
                // scaled time reaches that delay. With a delay of 0 or less it waits exactly one
                // Duration, so a negative delay is ignored here. Spine instead counts such a delay
                // from the end of the previous animation, adding the delay and taking off the mix:
                // with no mix, a delay of -0.2 starts the entry 0.2 s early.
                if (current.TryGetValue(track, out var still) && still == e && queued.TryGetValue(track, out var q) && q.Count > 0)
                    if (e.time >= (q.Peek().delay > 0 ? q.Peek().delay : Duration)) current[track] = q.Dequeue();
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        public float defaultMix;
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        [NonSerialized] public Skeleton skeleton;
        [NonSerialized] internal AnimationState state_;

        public void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            skeleton = new Skeleton();
            state_ = new AnimationState();
        }
        internal override void OnCloned() { skeleton = null; state_ = null; }
        void Awake() { Initialize(false); }
        void Update() { state_?.Update(Time.deltaTime); }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public AnimationState state { get { if (state_ == null) Initialize(false); return state_; } }
    }

    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string startingAnimation = "";
        public bool startingLoop;
        [NonSerialized] AnimationState state;
        public AnimationState AnimationState { get { if (state == null) Initialize(false); return state; } }

        public void Initialize(bool overwrite)
        {
            if (state != null && !overwrite) return;
            state = new AnimationState();
            if (!string.IsNullOrEmpty(startingAnimation)) state.SetAnimation(0, startingAnimation, startingLoop);
        }
        internal override void OnCloned() { state = null; }
        void Awake() { Initialize(false); }
        void Update() { state?.Update(Time.deltaTime); }
    }

    public class WaitForSpineAnimationComplete : CustomYieldInstruction
    {
        bool done;
        public WaitForSpineAnimationComplete(TrackEntry trackEntry)
        {
            // As in spine-unity, a null entry does not wait. Unlike spine-unity, an entry that has
            // already completed also ends the wait at once here, where spine-unity subscribes and
            // waits for the entry's next Complete.
            if (trackEntry == null || trackEntry.completed) done = true;
            else trackEntry.Complete += (s, i, n) => done = true;
        }
        public override bool keepWaiting { get { return !done; } }
    }
}
