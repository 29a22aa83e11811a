// Stand-in for the tweening package (DG.Tweening): DOAnchorPos moves anchoredPosition linearly over
// its time after its delay, then runs OnComplete; the engine loop advances it on game time.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            var tween = new Tweener { target = target, to = endValue, duration = duration, start = Engine.Time };
            Engine.tweens.Add(tween);
            return tween;
        }
    }

    public class Tweener
    {
        internal RectTransform target;
        internal Vector2 from, to;
        internal float duration;
        internal double start;
        internal bool begun;
        internal TweenCallback complete;

        public Tweener SetDelay(float delay)
        {
            start += delay;
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            complete = action;
            return this;
        }

        /// <summary>Moves the target for the given time; true once it has arrived.</summary>
        internal bool Advance(double time)
        {
            if (time < start) return false;
            if (!begun) { from = target.anchoredPosition; begun = true; }
            var p = duration <= 0 ? 1 : (float)Math.Min(1, (time - start) / duration);
            target.anchoredPosition = new Vector2(from.x + (to.x - from.x) * p, from.y + (to.y - from.y) * p);
            return p >= 1;
        }
    }
}
