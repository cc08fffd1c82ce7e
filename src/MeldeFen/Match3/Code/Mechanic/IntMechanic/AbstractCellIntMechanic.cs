/*
 * Base class for integer mechanics attached to a cell. It saves and loads the value as the "level"
 * key under the mechanic's mechArgs entry, and Hit lowers it by one, or clears it entirely when
 * the cell's token was popped by a tractor.
 */
using System.Collections.Generic;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
  public abstract class AbstractCellIntMechanic : AbstractIntMechanic
  {
    protected readonly CellController Cell;

    protected AbstractCellIntMechanic(CellController cell)
    {
      Cell = cell;
    }
    
    protected bool BoolValue
    {
      get { return _intValue > 0; }
    }

  protected override void LoadArgsInternal(JsonArgs args)
    {
      IntValue = args.mechArgs[MechanicKey]["level"];
    }

    public override void SetArgs(JsonArgs args)
    {
      // A zero level writes no entry at all.
      if (IntValue == 0) return;
      args.mechArgs[MechanicKey] = new Dictionary<string, int> { { "level", IntValue } };
    }

    /// <summary>
    /// Each step goes through the IntValue setter and refreshes the view. For example, level 3
    /// becomes 2, or 0 on a tractor pop.
    /// </summary>
    protected virtual void Hit()
    {
      IntValue--;
      if (Cell.Token != null && Cell.Token.PopContext.byTractor)
      {
        while (IntValue > 0)
        {
          IntValue--;
        }
      }
    }
  }
}
