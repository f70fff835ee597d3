// Stand-in for the DOTween tweening library (DG.Tweening): the tweens the game starts (Image.DOFade,
// Transform.DORotate, Transform.DOLocalMoveX), SetEase and onComplete. Tweens change their value
// every frame by scaled Time.deltaTime, driven by a "[DOTween]" object made on first use.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        OutQuad, InCirc
    }

    public abstract class Tween
    {
        /// <summary>Runs once when the tween ends, after the end value is set; read at that moment.</summary>
        public TweenCallback onComplete;
        internal Ease ease = Ease.OutQuad;
        internal UnityEngine.Object target;
        internal float duration;
        internal float elapsed;
        internal Action<float> apply;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InCirc: return 1f - Mathf.Sqrt(1f - t * t);
                default: return t * (2f - t); // OutQuad, DOTween's default
            }
        }
    }

    public class Tweener : Tween
    {
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float start = target.color.a;
            return DOTweenComponent.Add(target, duration, e =>
            {
                Color c = target.color;
                c.a = e >= 1f ? endValue : start + (endValue - start) * e;
                target.color = c;
            });
        }

        /// <summary>Turns from the current euler angles by the shortest per-axis change (at most 180 each), in euler degrees.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.eulerAngles;
            Vector3 change = new Vector3(Wrap(endValue.x - start.x), Wrap(endValue.y - start.y), Wrap(endValue.z - start.z));
            return DOTweenComponent.Add(target, duration, e =>
            {
                target.rotation = e >= 1f ? Quaternion.Euler(endValue) : Quaternion.Euler(start + change * e);
            });
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            float start = target.localPosition.x;
            return DOTweenComponent.Add(target, duration, e =>
            {
                Vector3 p = target.localPosition;
                p.x = e >= 1f ? endValue : start + (endValue - start) * e;
                target.localPosition = p;
            });
        }

        static float Wrap(float angle)
        {
            angle %= 360f;
            if (angle > 180f) angle -= 360f;
            else if (angle < -180f) angle += 360f;
            return angle;
        }
    }

    /// <summary>Advances every live tween once per frame. Made again after the host's Reset destroys it.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent _instance;
        [NonSerialized] List<Tween> _tweens = new List<Tween>();

        internal static Tweener Add(UnityEngine.Object target, float duration, Action<float> apply)
        {
            if (_instance == null)
                _instance = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            if (_instance._tweens == null)
                _instance._tweens = new List<Tween>();
            var t = new Tweener { target = target, duration = duration, apply = apply };
            _instance._tweens.Add(t);
            return t;
        }

        void Update()
        {
            if (_tweens == null)
                return;
            // Tweens started by an onComplete wait for the next frame.
            foreach (var t in _tweens.ToArray())
            {
                if (t.target == null)
                {
                    _tweens.Remove(t);
                    continue;
                }
                t.elapsed += Time.deltaTime;
                if (t.elapsed < t.duration)
                {
                    t.apply(Tween.Evaluate(t.ease, t.elapsed / t.duration));
                    continue;
                }
                _tweens.Remove(t);
                t.apply(1f);
                t.onComplete?.Invoke();
            }
        }
    }
}
