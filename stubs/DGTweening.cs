// Replacement for DOTween's animation component: nothing is animated; a tween only lasts its
// duration on the simulated clock (UnityEngine.Time) and then raises the component's onComplete.
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
    public class Tween
    {
        internal float duration;
        internal float elapsed;
        internal bool playing;
        internal bool killed;
        internal UnityEvent onComplete, onPlay;

        internal void Tick(float deltaTime)
        {
            if (!playing || killed) return;
            elapsed += deltaTime;
            if (elapsed < duration) return;
            playing = false;
            onComplete?.Invoke();
        }
    }

    /// <summary>Called on the component's tween, which is null before the first CreateTween.</summary>
    public static class TweenExtensions
    {
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t == null) return;
            t.elapsed = 0f;
            t.playing = false;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            t.killed = true;
            t.playing = false;
        }

        public static Tween Play(this Tween t)
        {
            if (t == null || t.killed) return t;
            t.playing = true;
            t.onPlay?.Invoke();
            return t;
        }
    }

    public class DOTweenAnimation : MonoBehaviour
    {
        public string id = "";
        public bool isValid = true;
        public float duration = 1f;
        public UnityEvent onComplete = new UnityEvent();
        public UnityEvent onPlay = new UnityEvent();
        public Tween tween;

        public void CreateTween()
        {
            tween = new Tween { duration = duration, onComplete = onComplete, onPlay = onPlay };
        }

        void Update()
        {
            tween?.Tick(Time.deltaTime);
        }
    }
}
