/*
 * Base class for integer mechanics attached to a token, used as a cover that absorbs pops. The
 * level is read from args.ints under the key plus "Level", matching the base save format. CoverPop
 * lowers the level, and the token is queued to pop once the level reaches 0.
 */
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
  public abstract class AbstractTokenIntMechanic : AbstractIntMechanic
  {
    protected readonly AbstractToken Token;

    protected AbstractTokenIntMechanic(AbstractToken token)
    {
      Token = token;
    }

    /// <summary>
    /// Returns true when no cover is left. Otherwise it removes a layer, and returns true only for
    /// tractor pops, which clear every layer. For example, level 2 on a normal pop becomes 1 and
    /// the method returns false.
    /// </summary>
    protected bool CoverPop(AudioClip sound, Transform debrisPrefab)
    {
      if (IntValue <= 0) return true;
      
      Core.SoundController.Play(sound, 1);
      
      Hit();

      Token.ShowDebrisTween(debrisPrefab);

      if (IntValue == 0)
      {
        Core.GoingToPopAttempt.Add(Token);
      }

      return Token.PopContext.byTractor;
    }

    protected override void LoadArgsInternal(JsonArgs args)
    {
      string key = MechanicKey + "Level";

      // A missing key leaves the current value. The field is written directly because LoadArgs
      // refreshes the view afterwards.
      if (args.ints.ContainsKey(key))
        _intValue = args.ints[key];
    }

    protected void Hit()
    {
      IntValue--;

      if (!Token.PopContext.byTractor) return;
      while (IntValue > 0)
      {
        IntValue--;
      }
    }
  }
}
