// A small working replacement for DOTween (DG.Tweening), with only the members the game's scripts call:
// each tween moves its value from what it is when the tween starts (after its delay) to the end value
// over the duration, eased, in scaled time or, with SetUpdate(true), in unscaled time; loops, ids,
// kills and callbacks as DOTween has them. The engine stand-in runs them once a frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Linear, OutQuad, InOutSine, OutSine, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InBack, OutBack, InOutBack }
    public enum LoopType { Restart, Yoyo }

    public class Tween
    {
        public float timeScale = 1f;
        internal object id, target;
        internal float delay, duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal bool independentUpdate, started, killed;
        internal TweenCallback onPlay, onComplete, onStepComplete;
        internal Func<Action<float>> startUp;
        Action<float> apply;

        public void Kill() { killed = true; }

        internal void Update(float dt)
        {
            if (!started)
            {
                delay -= dt;
                if (delay > 0f) return;
                dt = -delay;
                started = true;
                apply = startUp();
                if (onPlay != null) onPlay();
            }
            elapsed += dt;
            while (!killed)
            {
                if (duration > 0f && elapsed < duration)
                {
                    apply(Evaluate(elapsed / duration));
                    return;
                }
                apply(Evaluate(1f));
                completedLoops++;
                if (onStepComplete != null) onStepComplete();
                if (loops >= 0 && completedLoops >= loops)
                {
                    killed = true;
                    if (onComplete != null) onComplete();
                    return;
                }
                if (duration <= 0f) return;
                elapsed -= duration;
            }
        }

        float Evaluate(float t)
        {
            if (loopType == LoopType.Yoyo && completedLoops % 2 == 1) t = 1f - t;
            const float s = 1.70158f, s2 = s * 1.525f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InExpo: return t == 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t == 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t == 0f || t == 1f) return t;
                    return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1) * t + s) + 1f;
                case Ease.InOutBack:
                    t *= 2f;
                    if (t < 1f) return 0.5f * (t * t * ((s2 + 1) * t - s2));
                    t -= 2f;
                    return 0.5f * (t * t * ((s2 + 1) * t + s2) + 2f);
                default: return t * (2f - t);
            }
        }
    }

    public static class DOTween
    {
        internal static List<Tween> tweens = new List<Tween>();

        internal static Tween Play(object target, float duration, Func<Action<float>> startUp)
        {
            var tween = new Tween { target = target, duration = duration, startUp = startUp };
            tweens.Add(tween);
            return tween;
        }

        internal static void Update(float scaledDelta, float unscaledDelta)
        {
            foreach (Tween tween in tweens.ToArray())
                if (!tween.killed) tween.Update((tween.independentUpdate ? unscaledDelta : scaledDelta) * tween.timeScale);
            tweens.RemoveAll(t => t.killed);
        }

        public static Tween To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Play(null, duration, () => { float from = getter(); return t => setter(Mathf.LerpUnclamped(from, endValue, t)); });
        }

        public static Tween To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Play(null, duration, () => { int from = getter(); return t => setter(Mathf.RoundToInt(Mathf.LerpUnclamped(from, endValue, t))); });
        }

        /// <summary>Kills the tweens with that id or target, without completing them.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            // The complete argument is ignored here, so matching tweens are always dropped where
            // they stand. DOTween, when complete is true, first sends them to their end values and
            // fires their completion callbacks.
            int killed = 0;
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.killed && (Equals(tween.id, targetOrId) || ReferenceEquals(tween.target, targetOrId)))
                {
                    tween.Kill();
                    killed++;
                }
            }
            return killed;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independentUpdate = isIndependentUpdate; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tween Fade(object target, DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return DOTween.Play(target, duration, () =>
            {
                float from = getter().a;
                return t => { Color c = getter(); c.a = Mathf.LerpUnclamped(from, endValue, t); setter(c); };
            });
        }

        public static Tween DOFade(this Graphic target, float endValue, float duration) { return Fade(target, () => target.color, c => target.color = c, endValue, duration); }
        public static Tween DOFade(this Outline target, float endValue, float duration) { return Fade(target, () => target.effectColor, c => target.effectColor = c, endValue, duration); }

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Play(target, duration, () => { float from = target.alpha; return t => target.alpha = Mathf.LerpUnclamped(from, endValue, t); });
        }

        public static Tween DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Play(target, duration, () =>
            {
                Color from = target.color;
                return t => target.color = new Color(Mathf.LerpUnclamped(from.r, endValue.r, t), Mathf.LerpUnclamped(from.g, endValue.g, t), Mathf.LerpUnclamped(from.b, endValue.b, t), Mathf.LerpUnclamped(from.a, endValue.a, t));
            });
        }

        public static Tween DOFillAmount(this Image target, float endValue, float duration)
        {
            return DOTween.Play(target, duration, () => { float from = target.fillAmount; return t => target.fillAmount = Mathf.LerpUnclamped(from, endValue, t); });
        }

        public static Tween DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return DOTween.Play(target, duration, () =>
            {
                float from = target.anchoredPosition.x;
                return t => target.anchoredPosition = new Vector2(Mathf.LerpUnclamped(from, endValue, t), target.anchoredPosition.y);
            });
        }

        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return DOTween.Play(target, duration, () =>
            {
                float from = target.anchoredPosition.y;
                return t => target.anchoredPosition = new Vector2(target.anchoredPosition.x, Mathf.LerpUnclamped(from, endValue, t));
            });
        }

        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            return DOTween.Play(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return t => target.localScale = new Vector3(Mathf.LerpUnclamped(from.x, endValue, t), Mathf.LerpUnclamped(from.y, endValue, t), Mathf.LerpUnclamped(from.z, endValue, t));
            });
        }

        /// <summary>Swings the scale around its start by the punch, fading out, and ends where it started.</summary>
        public static Tween DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return DOTween.Play(target, duration, () =>
            {
                Vector3 from = target.localScale;
                // Elasticity is ignored here, and the scale follows a plain fading sine with
                // vibrato half-swings. DOTween, by contrast, uses elasticity to set how far the
                // punch swings back past its start.
                return t => target.localScale = from + punch * (Mathf.Sin(t * vibrato * Mathf.PI) * (1f - t));
            });
        }

        /// <summary>Shakes the position by random offsets that die down, and ends where it started.</summary>
        public static Tween DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100f, int vibrato = 10, float randomness = 90f)
        {
            return DOTween.Play(target, duration, () =>
            {
                Vector2 from = target.anchoredPosition;
                // Randomness is ignored here, and the offset is redrawn every frame. DOTween, by
                // contrast, uses vibrato and randomness to shape a set number of shakes over the
                // duration.
                return t => target.anchoredPosition = t >= 1f ? from : from + new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * (strength * (1f - t));
            });
        }

        public static int DOKill(this Component target) { return DOTween.Kill(target); }
    }
}
