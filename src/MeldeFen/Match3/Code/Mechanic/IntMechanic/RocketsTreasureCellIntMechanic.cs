/*
 * Adds a treasure cell that fires rockets when revealed. The view reuses the shared cover display
 * with the rocket-treasure prefabs and resets each spawned treasure sprite's alpha and rotation.
 * It clears TreasureDirection when the value reaches zero, then asks the treasure controller to
 * refresh every treasure. OnRevealed takes the treasure points and asks for one target point per
 * treasure point. It launches rockets from the tokens on those map points and sets the value to
 * zero only after the launch tween completes.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token.ColoredRockets;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;

namespace MeldeFen.Match3.Code.Mechanic.IntMechanic
{
    public class RocketsTreasureCellIntMechanic : TreasureCellIntMechanicBase
    {
        public RocketsTreasureCellIntMechanic(CellController cell) : base(cell)
        {
        }

        public override string MechanicKey { get { return "RocketTreasureCell"; } }

        protected override void UpdateMechanicView()
        {
            CoverCellIntMechanic.UpdateCoverView(Cell, "treasure", IntValue,
                AbstractMechanicNode<RocketTreasureMechanicNode>.Instance.Treasures,
                t =>
                {
                    t.GetComponentInChildren<tk2dSprite>().SetAlpha(1);
                    t.Find("Sprite").SetRotationZ(0);
                });

            if (IntValue == 0)
            {
                TreasureDirection = 0;
            }

            M3Core.Instance.TreasureController.UpdateAll();
        }

        public override void OnRevealed()
        {
            // The completion callback uses this reference to clear the value after the rockets
            // land, not at launch time.
            var cell = this;
            var points = GetTreasurePoints();
            List<RectPoint> targetPoints = SmartRocketPackToken.GetTargetPoints(points.Count);
            SmartRocketPackToken
                .LaunchRockets(targetPoints, points.Select(point => M3Core.Instance.map[point]).ToArray())
                .OnComplete(() => { cell.IntValue = 0; });
        }
    }
}
