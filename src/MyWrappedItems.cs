/*
 * Adds shared picture placement and sprite lookup to the library's wrapped item list for any key
 * type.
 */
using MeldeFen.TK2DEasyBinding.Extensions;
using UnityEngine;

public abstract class MyWrappedItems<T> : LibWrappedItems<T>
{
    protected override void SetPicture(Assets.TK2DEasyBinding.Bindings.tk2dItemBinding item, GameObject go)
    {
        M3UIController.SetPrettyPicture(item.GameObject.gameObject, go, 0.6f);
    }

    public Transform GetGOByPuzzleTargetType(T puzzleTargetInst)
    {
        // Returns null when no binding exists for the key; otherwise it looks for the binding's
        // "Sprite" child, which is also null if that child is absent.
        _itemBindings.TryGetValue(puzzleTargetInst, out var go);
        return go == null ? null : go.GameObject.transform.Find("Sprite");
    }
}
