// Stand-in for DOTween's 2D Toolkit and TextMesh Pro shortcut modules (DG.Tweening): fades and scales on tk2d sprites and texts, fades on TextMesh Pro texts.
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensionsTk2dTmp
    {
        public static Tweener DOFade(this tk2dBaseSprite target, float endValue, float duration)
            => TweenManager.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        public static Tweener DOScale(this tk2dBaseSprite target, Vector3 endValue, float duration)
            => TweenManager.Make(target, () => target.scale, v => target.scale = v, endValue, duration, TweenManager.Lerp);
        public static Tweener DOFade(this tk2dTextMesh target, float endValue, float duration)
            => TweenManager.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
            => TweenManager.Fade(target, () => target.color, c => target.color = c, endValue, duration);
    }
}
