/*
 * Builds a sprite mask that uncovers the board cells of chosen tokens, either every token of one
 * exact type or those on visible cells, and fades a dark backdrop in and out. The mask is a
 * 696-pixel square cleared to transparent, with a white 58-pixel block drawn at each token's board
 * position, and it replaces the previous sprite and texture, which are destroyed.
 */
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mock
{
public class ChooseCellView : MonoBehaviour
{
    public SpriteMask spriteMask;
    public SpriteRenderer blackBg;

    Sprite _mySprite;
    /// <summary>
    /// Pixels per cell in the mask; the mask is scaled by Side/squareSide so one block covers one
    /// board cell.
    /// </summary>
    int squareSide = 58;

    public void SelectTokensOfType<T>()
    {
        var list = new List<AbstractToken>();
        foreach (var pair in Singleton<M3Core>.Instance.tokens)
            if (pair.Value.GetType() == typeof (T))
                list.Add(pair.Value);

        DrawMask(list);
    }

    public void SelectVisibleCells()
    {
        var list = new List<AbstractToken>();
        foreach (var token in Singleton<M3Core>.Instance.tokens.Values)
            if (Singleton<M3Core>.Instance.Cells[token.Point].IsVisible)
                list.Add(token);

        DrawMask(list);
    }

    void DrawMask(IEnumerable<AbstractToken> list)
    {
        // Room for 12 cells across, with the board centre at the texture centre.
        var textureSize = squareSide*12;

        var texture = new Texture2D(textureSize, textureSize, TextureFormat.ARGB32, false);
        var clearColors = new Color[textureSize*textureSize];
        var clear = Color.clear;
        for (var i = 0; i < clearColors.Length; i++)
            clearColors[i] = clear;

        texture.SetPixels(clearColors);

        var blockSide = squareSide;
        var blockColors = new Color[blockSide*blockSide];
        var color = Color.white;
        for (var i = 0; i < blockColors.Length; i++)
            blockColors[i] = color;

        foreach (var token in list)
            DrawCell(token.Point, texture, textureSize, blockSide, blockColors);

        texture.Apply();
        // Destroys the previous mask's texture and sprite so repeated calls do not keep creating
        // new ones.
        if (_mySprite != null)
        {
            Destroy(_mySprite.texture);
            Destroy(_mySprite);
        }
        _mySprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height),
                                  new Vector2(0.5f, 0.5f), 1.0f);
        spriteMask.sprite = _mySprite;

        spriteMask.transform.localScale = Vector3.one*Singleton<M3Core>.Instance.Side/squareSide;
    }

    void DrawCell(RectPoint point, Texture2D texture, int textureSize, int blockSide, Color[] blockColors)
    {
        // Converts board units to mask pixels: with Side 100, a cell at x 150 maps to 87. Adding
        // half the texture (348) and subtracting half a block (29) gives 406 as the block's left
        // edge.
        var pos = Singleton<M3Core>.Instance.map[point]/Singleton<M3Core>.Instance.Side*squareSide;
        texture.SetPixels((int) (pos.x + textureSize/2f - blockSide/2f),
                          (int) (pos.y + textureSize/2f - blockSide/2f),
                          blockSide,
                          blockSide,
                          blockColors);
    }

    public void Open()
    {
        // Killing a pending Close fade runs its OnKill callback, which deactivates the object
        // before it is reactivated below.
        blackBg.DOKill();
        // Resets the alpha so the fade always starts from transparent.
        blackBg.SetAlpha(0);
        gameObject.SetActive(true);
        blackBg.DOFade(0.546875f, 0.5f);
    }

    public void Close()
    {
        blackBg.DOKill();
        blackBg.DOFade(0, 0.5f).OnKill(() => gameObject.SetActive(false));
    }
}
}
