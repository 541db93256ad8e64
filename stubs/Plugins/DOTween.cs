// Stand-in for DOTween (DG.Tweening): tweens and sequences with linear easing, played in scaled time by a hidden persistent script.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,
        LocalAxisAdd
    }

    public abstract class Tween
    {
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal bool sequenced;
        internal bool killed;
        internal bool playedOnce;
        internal readonly int createdFrame = Time.frameCount;
        // Slack for the sums of frame times.
        internal const float Epsilon = 1e-5f;
        double waited;
        int loop;
        bool complete;

        internal Tween()
        {
            TweenDriver.Add(this);
        }

        // The length of one loop.
        internal abstract float Duration { get; }

        internal abstract bool TargetLost { get; }

        // Sets the targets to a position inside one loop; restarted: a Restart loop began again.
        internal abstract void Render(float position, bool restarted);

        // A tween that is not in a sequence: true when it has finished.
        internal bool Update(float deltaTime)
        {
            waited += deltaTime;
            if (waited < delay - Epsilon)
            {
                return false;
            }
            return Goto(System.Math.Max(waited - delay, 0));
        }

        // Goes to a time counted from the end of the delay; true when every loop is done.
        internal bool Goto(double time)
        {
            if (!playedOnce)
            {
                playedOnce = true;
                onStart?.Invoke();
            }
            float duration = Duration;
            bool done = duration <= 0 || (loops >= 0 && time >= (double)duration * loops - Epsilon);
            int target = done ? System.Math.Max(loops - 1, 0) : (int)(time / duration);
            bool restarted = false;
            if (target < loop)
            {
                loop = target;
            }
            // Each loop passed since the last update first ends where it ends.
            while (loop < target)
            {
                Render(Directed(loop, duration), false);
                loop++;
                restarted = loopType == LoopType.Restart;
            }
            Render(Directed(loop, done ? duration : (float)(time - (double)loop * duration)), restarted);
            bool wasComplete = complete;
            complete = done;
            if (done && !wasComplete)
            {
                onComplete?.Invoke();
            }
            return done;
        }

        // Kill(true): the end of the last loop, or of the current one when the loops are endless.
        internal void Complete()
        {
            if (loops >= 0)
            {
                Goto(Duration * loops);
                return;
            }
            if (!playedOnce)
            {
                playedOnce = true;
                onStart?.Invoke();
            }
            Render(Directed(loop, Duration), false);
            onComplete?.Invoke();
        }

        float Directed(int loopIndex, float position)
        {
            return loopType == LoopType.Yoyo && loopIndex % 2 == 1 ? Duration - position : position;
        }
    }

    public class Tweener : Tween
    {
        readonly Object target;
        readonly float duration;
        readonly System.Func<System.Action<float>> startup;
        System.Action<float> apply;

        // startup reads the start values and returns the setter for a linear factor 0..1.
        internal Tweener(Object target, float duration, System.Func<System.Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
        }

        internal override float Duration
        {
            get { return duration; }
        }

        internal override bool TargetLost
        {
            get { return target == null; }
        }

        internal override void Render(float position, bool restarted)
        {
            if (apply == null)
            {
                apply = startup();
            }
            // The factor is the plain linear fraction of the loop, so 0.25 s into a 1 s tween
            // gives 0.25. DOTween itself eases with OutQuad by default.
            apply(duration > 0 ? position / duration : 1);
        }
    }

    public class Sequence : Tween
    {
        class Item
        {
            public float At;
            public Tween Tween;
            public TweenCallback Callback;
        }

        readonly List<Item> items = new List<Item>();
        float duration;
        float lastInsert;
        float lastPosition = -1;

        internal Sequence()
        {
        }

        internal override float Duration
        {
            get { return duration; }
        }

        internal override bool TargetLost
        {
            get { return items.Exists(item => item.Tween != null && item.Tween.TargetLost); }
        }

        // A tween's delay becomes a gap before it, as in DOTween.
        internal void Insert(float at, Tween tween, TweenCallback callback)
        {
            float end = at;
            if (tween != null)
            {
                at += tween.delay;
                tween.delay = 0;
                tween.sequenced = true;
                if (tween.loops < 0)
                {
                    tween.loops = 1;
                }
                end = at + tween.Duration * tween.loops;
            }
            duration = Mathf.Max(duration, end);
            lastInsert = at;
            items.Add(new Item { At = at, Tween = tween, Callback = callback });
        }

        internal float LastInsert
        {
            get { return lastInsert; }
        }

        internal override void Render(float position, bool restarted)
        {
            if (restarted)
            {
                lastPosition = -1;
            }
            // Tweens not reached go back to their start, the later ones first.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                Item item = items[i];
                if (item.At > position + Epsilon && item.Tween != null && item.Tween.playedOnce)
                {
                    item.Tween.Goto(0);
                }
            }
            foreach (Item item in items)
            {
                if (item.At > position + Epsilon)
                {
                    continue;
                }
                if (item.Tween != null)
                {
                    item.Tween.Goto(System.Math.Max(position - item.At, 0));
                }
                else if (item.At > lastPosition + Epsilon)
                {
                    item.Callback?.Invoke();
                }
            }
            lastPosition = position;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// This call runs in scaled time through the driver, so a timeScale of 0 holds it back.
        /// DOTween's DelayedCall has an ignoreTimeScale argument that defaults to true.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback)
        {
            Sequence sequence = new Sequence();
            sequence.Insert(delay, null, callback);
            return sequence;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed || t.sequenced)
            {
                return;
            }
            if (complete && !t.TargetLost)
            {
                t.Complete();
            }
            t.killed = true;
        }

        // Tweens play from creation.
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null)
            {
                t.delay = delay;
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null)
            {
                t.loops = loops < 0 ? -1 : System.Math.Max(loops, 1);
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null)
            {
                t.loopType = loopType;
            }
            return t.SetLoops(loops);
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onStart = action;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onComplete = action;
            }
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Insert(s.Duration, t, null);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Insert(s.LastInsert, t, null);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Insert(s.Duration, null, callback);
            return s;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 start = target.position;
                return t => target.position = Vector3.Lerp(start, endValue, t);
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 start = target.localPosition;
                return t => target.localPosition = Vector3.Lerp(start, endValue, t);
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.localPosition.y;
                return t =>
                {
                    Vector3 position = target.localPosition;
                    position.y = Mathf.Lerp(start, endValue, t);
                    target.localPosition = position;
                };
            });
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.localPosition.z;
                return t =>
                {
                    Vector3 position = target.localPosition;
                    position.z = Mathf.Lerp(start, endValue, t);
                    target.localPosition = position;
                };
            });
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Quaternion start = target.rotation;
                Quaternion end = Quaternion.Euler(endValue.x, endValue.y, endValue.z);
                return t => target.rotation = Quaternion.Slerp(start, end, t);
            });
        }

        // LocalAxisAdd turns by endValue around the object's own axes.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new Tweener(target, duration, () =>
            {
                Quaternion start = target.localRotation;
                if (mode == RotateMode.LocalAxisAdd)
                {
                    return t => target.localRotation = start * Quaternion.Euler(endValue.x * t, endValue.y * t, endValue.z * t);
                }
                Quaternion end = Quaternion.Euler(endValue.x, endValue.y, endValue.z);
                return t => target.localRotation = Quaternion.Slerp(start, end, t);
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 start = target.localScale;
                return t => target.localScale = Vector3.Lerp(start, endValue, t);
            });
        }

        // Swings around the start scale, fading out, and ends on it.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 start = target.localScale;
                return t => target.localScale = start + punch * (Mathf.Sin(t * Mathf.PI * 10) * (1 - t));
            });
        }

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.fieldOfView;
                return t => target.fieldOfView = Mathf.Lerp(start, endValue, t);
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.alpha;
                return t => target.alpha = Mathf.Lerp(start, endValue, t);
            });
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Color start = target.color;
                return t => target.color = Color.Lerp(start, endValue, t);
            });
        }
    }

    // The hidden script that plays the tweens; Engine.Reset destroys it with the tweens it holds.
    class TweenDriver : MonoBehaviour
    {
        static TweenDriver current;
        readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (current == null)
            {
                GameObject holder = new GameObject("[DOTween]");
                current = holder.AddComponent<TweenDriver>();
                DontDestroyOnLoad(holder);
            }
            current.tweens.Add(tween);
        }

        void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                // A tween starts on the frame after the one that made it.
                if (tween.createdFrame == Time.frameCount && !tween.killed && !tween.sequenced)
                {
                    continue;
                }
                bool finished = tween.killed || tween.sequenced || tween.TargetLost;
                if (!finished)
                {
                    try
                    {
                        finished = tween.Update(Time.deltaTime);
                    }
                    catch (System.Exception e)
                    {
                        // As DOTween's safe mode: the tween is dropped and the others go on.
                        Debug.LogError(e.GetType().Name + ": " + e.Message);
                        finished = true;
                    }
                }
                if (finished)
                {
                    if (!tween.sequenced)
                    {
                        tween.killed = true;
                    }
                    tweens.Remove(tween);
                }
            }
        }
    }
}
