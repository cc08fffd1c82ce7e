/*
 * Editor-side IUtils implementation: lilly pad and token part views are left unchanged, and a
 * cell's teleport entry and exit marks get the teleport number written into their Text label.
 */
using MeldeFen.Match3;
using UnityEngine;

class EditorUITechUtils : IUtils
{
    public void UpdateLillyPad(CellController cell)
    { }

    public void UpdateTokenPartView(Transform prefab, Transform partTr)
    {}
    public void UpdateTeleportUI(CellController cell,int teleportNumber)
    {
        Transform exitMark;
        // TryGetValue leaves the out value null when the key is missing, so the checks below skip
        // any mark the cell lacks.
        cell.parts.TryGetValue("teleportExitMark",out exitMark);
        Transform entryMark;
        cell.parts.TryGetValue("teleportEntryMark", out entryMark);
        if (exitMark != null)
            exitMark.Find("Text").GetComponent<TMPro.TextMeshPro>().text = ""+teleportNumber;
        if (entryMark != null)
            entryMark.Find("Text").GetComponent<TMPro.TextMeshPro>().text = ""+teleportNumber;
    }

}
