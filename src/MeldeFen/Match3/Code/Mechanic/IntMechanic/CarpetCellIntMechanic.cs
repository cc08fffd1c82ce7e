/*
 * Carpet cover on a cell with level 0 or 1. It is drawn by CoverCellIntMechanic.UpdateCoverView as
 * the "cover" part using the Carpet cover sprites, and it is reported to targets as
 * PuzzleTargetType.Carpet.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
  public class CarpetCellIntMechanic : AbstractCellIntMechanic, IIntMechanic, ICollectableMechanic
  {
    public CarpetCellIntMechanic(CellController cell) : base(cell)
    {

    }

    public override string MechanicKey { get { return "Carpet"; } }

    /// <summary>
    /// Toggle switches the carpet between 0 and 1.
    /// </summary>
    public override int ValuesLimit { get { return 2; } }

    protected override void UpdateMechanicView()
    {
      CoverCellIntMechanic.UpdateCoverView(Cell, "cover", IntValue, CarpetMechanicNode.Instance.Covers, null);
    }

    #region OnCtrl
    /// <summary>
    /// The clamp keeps Ctrl+plus and Ctrl+minus within 0..1, the same range that Toggle uses.
    /// </summary>
    public override void OnCtrlPlus()
    {
      IntValue = Mathf.Clamp(IntValue + 1, 0, 1);
    }

    public override void OnCtrlMinus()
    {
      IntValue = Mathf.Clamp(IntValue - 1, 0, 1);
    }

    #endregion


    public PuzzleTargetType PuzzleTargetType { get { return PuzzleTargetType.Carpet;}}
  }



}
