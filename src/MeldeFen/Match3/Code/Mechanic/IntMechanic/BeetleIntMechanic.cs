/*
 * Places a beetle (level 0 or 1) on a token, shown as a "beetle" part. Constructing it on a
 * non-empty token ensures a Beetles puzzle target exists and registers the mechanic's settings.
 * Popping a token that carries a beetle adds 1 to that target. Each activation counts toward a
 * jump, and every second one moves the beetle to a nearby simple token that has none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
  public class BeetleIntMechanic : AbstractTokenIntMechanic, IIntMechanic, IActivatableMechanic
  {
    public BeetleIntMechanic(AbstractToken token) : base(token)
    {
      // Empty tokens get no target and no pop subscription.
      if(token is EmptyToken) return;
      EnforceTarget();
      Token.OnRemovedByPopEvent += OnTokenOnOnRemovedByPop;
    }

    public override string MechanicKey { get { return "Beetle"; } }



    private void OnTokenOnOnRemovedByPop()
    {
      if (IntValue > 0)
        Core.PuzzleValues.IncTarget(Assets.MeldeFen.Match3.PuzzleTargetType.Beetles, TokenColor.All, 1);
    }

    public override void Clear()
    {
      base.Clear();

      if (Token != null)
      {
        Token.OnRemovedByPopEvent -= OnTokenOnOnRemovedByPop;
      }
    }

    /// <summary>
    /// A Beetles target of amount 5 is added only when none exists yet. The json mechanic is
    /// registered with maxOnField 3 on each construction.
    /// </summary>
    private void EnforceTarget()
    {
      if (Core.targets.All(inst => inst.Type != Assets.MeldeFen.Match3.PuzzleTargetType.Beetles))
      {
        var instance = Assets.MeldeFen.Match3.PuzzleTargetInst.GetByType(Assets.MeldeFen.Match3.PuzzleTargetType.Beetles);
        instance.amount = 5;
        Core.targets.Add(instance);
        Core.UpdateTargetsView();
        Core.UIController.OnChange();
      }
      Core.AddJsonMechanic(MechanicKey, new Json.JsonMechanic { Values = new Dictionary<string, int> { {"maxOnField", 3} } });
    }

    /// <summary>
    /// Unlike the base Toggle, this one does not call UpdateTarget.
    /// </summary>
    public override void Toggle()
    {
      IntValue = (IntValue + 1) % 2;
      Core.UIController.OnChange();
    }

    protected override void UpdateMechanicView()
    {
      Action<Transform> init = (tr) => { return; };
      Func<Transform> getter = () => BeetleMechanicNode.Instance.Beetle;
      LazyUpdatePart(getter, init, "beetle");
    }

    /// <summary>
    /// Removes the part when the level is 0 or below. Otherwise it spawns the part once, at z
    /// -0.101 so it sits in front of the token.
    /// </summary>
    private void LazyUpdatePart(Func<Transform> prefabGetter, Action<Transform> initAction, string partKey)
    {

      var pool = Core.Pool;
      if (IntValue <= 0)
      {
        AbstractToken.SimplyRemovePart(Token.parts, partKey, pool);
        return;
      }

      if (Token.parts.ContainsKey(partKey)) return;
      
      var t = pool.Spawn(prefabGetter());
      t.gameObject.SetActive(true);

      t.parent = Token.transform;
      t.ResetScale();

      t.localPosition = new Vector3(0, 0, -.101f);
      Token.parts.Add(partKey, t);

      if (initAction != null) initAction(t);
    }

    protected override void LoadArgsInternal(JsonArgs args)
    {
      IntValue = args.mechArgs[MechanicKey]["level"];

    }

    public override void SetArgs(JsonArgs args)
    {
      if (IntValue == 0) return;
      args.mechArgs[MechanicKey] = new Dictionary<string, int> { { "level", IntValue } };
    }

    /// <summary>
    /// Counts activations since the last successful jump.
    /// </summary>
    private int _counter;
    private const int NumberOfMovesForJump = 2;

    public void Jump()
    {
      _counter++;
      
      // Integer division: one activation gives 0 and returns, two give 1 and the beetle jumps.
      if((_counter/NumberOfMovesForJump) < 1) return;
      
      
      AbstractToken newTokenForBeetle = null;
      var grp = Core.tokens;
      // Searches distances 1 to 4 along the main and diagonal directions, shuffled each time, and
      // takes the first simple token without a beetle.
      for (int d = 1; newTokenForBeetle == null && d < 5; d++)
      {
        var arrayOfRects = new List<RectPoint>(RectPoint.MainAndDiagonalDirections);
        arrayOfRects.Shuffle();
        foreach (var rectPoint in arrayOfRects)
        {
          AbstractToken result;
          grp.TryGetValue(Token.Point + rectPoint * d, out result);
          if (result is SimpleToken && result[MechanicKey] == 0)
          {
            newTokenForBeetle = result;
          }

          if (newTokenForBeetle != null) break;
        }
      }
      // With no target found the counter is not reset, so the next activation tries again.
      if (newTokenForBeetle == null) return;
      _counter = 0;
      // Setting the level on the new token spawns its beetle part. That part is then moved to the
      // old token's position and tweened back to its own place over one second.
      newTokenForBeetle[MechanicKey] = 1;
      Token[MechanicKey] = 0;
      var beetle = newTokenForBeetle.parts["beetle"];
      var pos = beetle.position;
      beetle.position = Token.transform.position + Vector3.back * .1f;
      beetle.DOMove(pos, 1);

    }


    public void Activate()
    {
      Jump();
    }
  }
}
