/*
 * Helpers updating a cell's lily pad and teleport views, and a token part's view from a prefab.
 */
using MeldeFen.Match3;
using UnityEngine;

public interface IUtils
{
    void UpdateLillyPad(CellController cell);
    void UpdateTokenPartView(Transform prefab, Transform partTr);
    void UpdateTeleportUI(CellController cell, int teleportNumber);
}
