// Stand-in for the DOTween package (DG.Tweening): the tweens the game starts, advanced by Engine's frame
// loop on scaled time, so a paused game holds them. Each ends exactly on its end value.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only these two eases exist in this stub; DOTween offers many more.
    /// </summary>
    public enum Ease { Linear, OutSine }

    public class Tween
    {
        internal static readonly List<Tween> running = new List<Tween>();

        private readonly float duration;
        private readonly Action<float> apply;
        private float elapsed;
        /// <summary>
        /// A tween given no SetEase runs linearly here, because this field defaults to Linear,
        /// unlike DOTween, whose default ease is OutQuad.
        /// </summary>
        internal Ease ease;

        /// <summary>
        /// apply gets the eased progress, from 0 up to exactly 1 on the last step.
        /// </summary>
        internal Tween(float duration, Action<float> apply)
        {
            this.duration = duration;
            this.apply = apply;
            running.Add(this);
        }

        internal static void StepAll(float deltaTime)
        {
            foreach (var tween in running.ToArray())
            {
                tween.elapsed += deltaTime;
                float progress = tween.duration <= 0 ? 1 : Math.Min(1, tween.elapsed / tween.duration);
                if (progress >= 1)
                    running.Remove(tween);
                tween.apply(progress >= 1 ? 1 : tween.ease == Ease.OutSine ? MathF.Sin(progress * MathF.PI / 2) : progress);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Tween SetEase(this Tween tween, Ease ease)
        {
            tween.ease = ease;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform transform, Vector3 endValue, float duration)
        {
            var start = transform.position;
            return new Tween(duration, p => transform.position = Vector3.Lerp(start, endValue, p));
        }

        public static Tween DOScale(this Transform transform, float endValue, float duration)
        {
            var start = transform.localScale;
            return new Tween(duration, p => transform.localScale = Vector3.Lerp(start, new Vector3(endValue, endValue, endValue), p));
        }

        /// <summary>
        /// Turns each angle the shorter way round.
        /// </summary>
        public static Tween DORotate(this Transform transform, Vector3 endValue, float duration)
        {
            var start = transform.eulerAngles;
            var end = Quaternion.Euler(endValue).eulerAngles;
            return new Tween(duration, p => transform.eulerAngles = p >= 1 ? end : new Vector3(TurnAngle(start.x, end.x, p), TurnAngle(start.y, end.y, p), TurnAngle(start.z, end.z, p)));
        }

        public static Tween DOLookAt(this Transform transform, Vector3 towards, float duration) =>
            transform.DORotate(Quaternion.LookRotation(towards - transform.position).eulerAngles, duration);

        private static float TurnAngle(float from, float to, float progress)
        {
            float turn = ((to - from) % 360 + 540) % 360 - 180;
            return from + turn * progress;
        }
    }

    public static class DOVirtual
    {
        public static Tween Color(UnityEngine.Color from, UnityEngine.Color to, float duration, Action<UnityEngine.Color> onVirtualUpdate) =>
            new Tween(duration, p => onVirtualUpdate(UnityEngine.Color.Lerp(from, to, p)));
    }

    public static class DOTween
    {
        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float start = getter();
            return new Tween(duration, p => setter(p >= 1 ? endValue : start + (endValue - start) * p));
        }
    }
}
