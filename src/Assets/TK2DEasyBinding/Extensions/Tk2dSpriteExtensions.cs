using UnityEngine;

namespace Assets.TK2DEasyBinding.Extensions
{
    /// <summary>
    /// Sizes of tk2d sprites in source pixels, as the tree's fix and task views use them.
    /// </summary>
    public static class Tk2dSpriteExtensions
    {
        public static Vector2 GetSourcePixelSize(this tk2dSprite sprite)
        {
            return sprite.CurrentSprite.untrimmedBoundsData[1];
        }

        /// <summary>
        /// Scales the sprite so that its longer side is <paramref name="side"/> pixels.
        /// </summary>
        public static void AdjustSizeToSquare(this tk2dSprite sprite, float side)
        {
            Vector2 size = sprite.GetSourcePixelSize();
            sprite.scale = Vector3.one * (side / Mathf.Max(size.x, size.y));
        }
    }
}
