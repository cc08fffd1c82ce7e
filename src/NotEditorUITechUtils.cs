/*
 * IUtils implementation that hides editor-only visuals. It hides the lilly pad's token sprite, the
 * centers of productive and color-fixed marks, and the teleport number text, and makes the bomb
 * lock and water arrow sprites fully transparent; teleport UI updates do nothing.
 */
using Assets.MeldeFen.Match3;
using UnityEngine;

using MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Utils;
using MeldeFen.Match3.Token;

class NotEditorUITechUtils : IUtils
{
    public void UpdateLillyPad(CellController cell)
    {
        cell.Token.sprite.gameObject.SetActive(false);
    }

    public void UpdateTokenPartView(Transform prefab, Transform partTr)
    {
        // Each check compares against a prefab reference and runs on its own, so a prefab that
        // matches none leaves the part unchanged.
        if (prefab == CellMechanicNode.Instance.ProductiveMark)
        {
            partTr.Find("Center").gameObject.SetActive(false);
        }
        if (prefab == CellMechanicNode.Instance.ColorFixedMark)
        {
            partTr.Find("Center").gameObject.SetActive(false);
        }
        if (prefab == CellMechanicNode.Instance.BombLock)
        {
            partTr.GetComponent<tk2dBaseSprite>().SetAlpha(0);
        }
        if (prefab == TeleportMechanicNode.Instance.EntryMark || prefab == TeleportMechanicNode.Instance.ExitMark)
        {
            partTr.Find("Text").gameObject.SetActive(false);
        }
        if (prefab == WaterMechanicNode.Instance.ArrowMark)
        {
            partTr.Find("Arrow").GetComponent<tk2dBaseSprite>().SetAlpha(0);
        }
    }

    public void UpdateTeleportUI(CellController cell, int teleportNumber)
    { }
}
