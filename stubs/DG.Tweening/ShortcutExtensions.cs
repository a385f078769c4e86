// Stand-in for DOTween's shortcuts: DOLocalMove, DOScale, DOFade, DOColor and DORewind on engine components.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            // The start value is read when the tween is created. DOTween reads it when the tween
            // first starts playing.
            return new Tweener(target, duration, () => { var start = target.localPosition; return k => target.localPosition = Lerp(start, endValue, k); });
        }

        /// <summary>Uniform localScale.</summary>
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            var end = new Vector3(endValue, endValue, endValue);
            return new Tweener(target, duration, () => { var start = target.localScale; return k => target.localScale = Lerp(start, end, k); });
        }

        /// <summary>Tweens the alpha only, leaving the colour's r, g, b to whoever sets them.</summary>
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float start = target.color.a;
                return k => { var c = target.color; c.a = start + (endValue - start) * k; target.color = c; };
            });
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return new Tweener(target, duration, () => { var start = target.color; return k => target.color = Lerp(start, endValue, k); });
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return new Tweener(target, duration, () => { var start = target.color; return k => target.color = Lerp(start, endValue, k); });
        }

        /// <summary>Rewinds every live tween whose target is this renderer; gives how many.</summary>
        public static int DORewind(this SpriteRenderer target)
        {
            int count = 0;
            foreach (var t in TweenManager.Live(target)) { t.Rewind(); count++; }
            return count;
        }

        static Vector3 Lerp(Vector3 a, Vector3 b, float k) { return new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k); }
        static Color Lerp(Color a, Color b, float k) { return new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k); }
    }
}
