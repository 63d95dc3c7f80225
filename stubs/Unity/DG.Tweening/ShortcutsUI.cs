// Stand-in for DOTween's UI module (Unity is not rebuilt here): DO* tweens of a Graphic's colour (Image, Text,
// and TextMeshPro's TMP_Text, a Graphic too), a CanvasGroup's alpha and a RectTransform's position and size.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Graphic g, Color endValue, float duration) => ShortcutExtensions.Make(g, () => g.color, v => g.color = v, endValue, duration);
        public static Tweener DOFade(this Graphic g, float endValue, float duration) => ShortcutExtensions.Make(g, () => g.color.a, a => g.color = ShortcutExtensions.WithAlpha(g.color, a), endValue, duration);
        public static Tweener DOFade(this CanvasGroup c, float endValue, float duration) => ShortcutExtensions.Make(c, () => c.alpha, v => c.alpha = v, endValue, duration);
    }
}
