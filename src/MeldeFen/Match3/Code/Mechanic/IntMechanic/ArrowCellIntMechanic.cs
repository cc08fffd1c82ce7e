/*
 * Water-cell mechanic that places an arrow mark and a lily part on a cell. The arrow faces
 * BorderDirections[ArrowDirection], and the lily stores a closed level on its LillyController.
 * Each view update syncs a GlassBlockToken2 on the cell: one is added while the closed level is
 * above 0 and removed at 0. The state is saved under "ArrowCell" as level, arrowDirection and
 * closedLevel.
 */
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Behaviour;
using MeldeFen.Match3.Code.Mechanic.Borders;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
  public class ArrowCellIntMechanic : AbstractCellIntMechanic, IIntMechanic
  {
    private readonly WaterBordersHandler _waterBordersHandler;
    public int ArrowDirection { get; private set; }

    public ArrowCellIntMechanic(CellController cell) : base(cell)
    {
      _waterBordersHandler = new WaterBordersHandler(cell);
    }

    public override string MechanicKey { get { return "ArrowCell"; } }

    /// <summary>
    /// When BoolValue is false both parts are removed. ClosedLevelOnLilly then reads 0, so any
    /// glass token is taken off.
    /// </summary>
    protected override void UpdateMechanicView()
    {
      AbstractToken.UpdateTokenPartView(Cell.parts, BoolValue, "hasArrow", Cell.transform,
        WaterMechanicNode.Instance.ArrowMark, AbstractToken.SimplyRemovePart);

      AbstractToken.UpdateTokenPartView(Cell.parts, BoolValue, "lilly", Cell.transform,
        WaterMechanicNode.Instance.Lilly, AbstractToken.SimplyRemovePart);
     
      if(ClosedLevelOnLilly == 0) TryRemoveGlassToken2();
      else TryAddGlassToken2();

    }


    public void UpdateView()
    {
      UpdateMechanicView();
    }


    /// <summary>
    /// Whatever token occupies the cell is removed before the glass token is added.
    /// </summary>
    private void TryAddGlassToken2()
    {
      if (Cell.Token != null)
      {
        Core.RemoveToken(Cell.Point, Cell.Token);
      }
      Core.AddByPoint<GlassBlockToken2>(Cell.Point);
    }
    private void TryRemoveGlassToken2()
    {
      if (Cell.Token is GlassBlockToken2)
      {
        Core.RemoveToken(Cell.Point, Cell.Token);
      }
    }


    public RectPoint GetDirection()
    {

      return CellController.BorderDirections[ArrowDirection];
    }

#region OnShift

    public override void OnShiftPlus()
    {
      ClosedLevelOnLilly = Mathf.Clamp(ClosedLevelOnLilly + 1, 0, 2);
      UpdateMechanicView();
    }

    public override void OnShiftMinus()
    {
     
      ClosedLevelOnLilly = Mathf.Clamp( ClosedLevelOnLilly - 1, 0, 2);
      UpdateMechanicView();
    }
#endregion

    /// <summary>
    /// Toggle switches the arrow between off (0) and on (1).
    /// </summary>
    public override int ValuesLimit { get { return 2; } }

    /// <summary>
    /// UpdateArrow runs after the base load, because the arrow part exists only once the view has
    /// been updated.
    /// </summary>
    public override void LoadArgs(JsonArgs args)
    {
      base.LoadArgs(args);
      UpdateArrow();
    }

    /// <summary>
    /// Order matters: setting the level creates the lily part, and the closed level can only be
    /// stored once that part exists. TryGetValue leaves val at 0 when "closedLevel" is missing.
    /// </summary>
    protected override void LoadArgsInternal(JsonArgs args)
    {
      base.LoadArgsInternal(args);
      ArrowDirection = args.mechArgs[MechanicKey]["arrowDirection"];
      UpdateMechanicView();
      int val;
      args.mechArgs[MechanicKey].TryGetValue("closedLevel", out val);
      ClosedLevelOnLilly = val;
    }

    /// <summary>
    /// The value lives on the lily part's LillyController, not in this class. Without a lily it
    /// reads 0 and writes are ignored.
    /// </summary>
    public int ClosedLevelOnLilly
    {
      get
      {
        if (!Cell.parts.ContainsKey("lilly")) return 0;

        var partTransform = Cell.parts["lilly"];
        var lillyController = partTransform.GetComponent<LillyController>();
        return lillyController.ClosedLevel;
      }
      set
      {
        if (!Cell.parts.ContainsKey("lilly")) return;

        var partTransform = Cell.parts["lilly"];
        var lillyController = partTransform.GetComponent<LillyController>();
        lillyController.ClosedLevel = value;
        UpdateMechanicView();
      }
    }

    public override void SetArgs(JsonArgs args)
    {
      base.SetArgs(args);
      // The base writes nothing for level 0, so without this return the mechArgs entry could be
      // missing.
      if (IntValue == 0) return;
      args.mechArgs[MechanicKey]["arrowDirection"] = ArrowDirection;

      args.mechArgs[MechanicKey]["closedLevel"] = ClosedLevelOnLilly;
    }

    private void UpdateArrow()
    {
      Transform transform;
      Cell.parts.TryGetValue("hasArrow", out transform);
      if (transform == null) return;

      // Uses -90° per step, the same convention as the divider views.
      transform.SetRotationZ(ArrowDirection * -90);
    }

    public override void Clear()
    {
      base.Clear();
      ArrowDirection = 0;
      UpdateWaterBorders();
      
    }

    /// <summary>
    /// Only a cell with an arrow turns; the direction goes 0 → 1 → 2 → 3 → 0.
    /// </summary>
    public override  bool Rotate()
    {
      if (!BoolValue) return false;
      ArrowDirection = (ArrowDirection + 1) % 4;
      UpdateArrow();
      return true;
    }

    public  void UpdateWaterBorders()
    {
      _waterBordersHandler.UpdateBorders();

    }
  }
}
