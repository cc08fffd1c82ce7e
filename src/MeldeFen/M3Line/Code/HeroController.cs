using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token.LineBomb;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using UnityEngine;

namespace MeldeFen.M3Line.Code
{
    /// <summary>
    /// A hero of the line mode, one per piece colour. Popped pieces of its colour charge its bonus;
    /// once charged, the bonus line bomb replaces a plain piece on the board when the board is
    /// still. Heroes without a bonus are never charged.
    /// </summary>
    public class HeroController : MonoBehaviour, IActivatableMechanic
    {
        public TokenColor Color;

        public AbstractLineBombToken Bonus;

        public HeroData HeroData;

        private int _bonusProgress;

        public string GetBonusProgressText()
        {
            return _bonusProgress + "/" + HeroData.BonusCost;
        }

        public void IncBonusPorgress()
        {
            _bonusProgress++;
            if (_bonusProgress >= HeroData.BonusCost)
            {
                M3Core.Instance.ReadyToActivateTokens.Add(this);
            }
        }

        /// <summary>
        /// With no plain piece free for it, the bonus stays charged and is tried again after the
        /// next charging piece.
        /// </summary>
        public void Activate()
        {
            var core = M3Core.Instance;
            var places = core.GetTokensForBonusPosition();
            if (_bonusProgress < HeroData.BonusCost || places.Count == 0)
            {
                return;
            }
            _bonusProgress = 0;

            var token = places[Random.Range(0, places.Count)];
            core.RemoveToken(token.Point, token);
            var bonus = (AbstractLineBonus)core.AddByPoint(token.Point, Bonus, Color, null, false, true);
            bonus.Level = HeroData.GetBonusLevel();
            core.SoundController.Play(LineMechanicNode.Instance.AddBonusSound);
        }
    }
}
