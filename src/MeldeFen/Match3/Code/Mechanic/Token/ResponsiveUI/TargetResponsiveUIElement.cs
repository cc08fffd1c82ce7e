using System;
using Assets.MeldeFen.Match3;
using Assets.MeldeFen.Match3.Bindings;
using MeldeFen.Match3.Mechanic.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token.ResponsiveUI
{
    /// <summary>
    /// Lets a selected goal of the editor change its amount. The amount stays within the
    /// collectable's clamp range, else at or above its explicit minimum, else at or above the
    /// number of pieces on the board.
    /// </summary>
    public class TargetResponsiveUIElement : IResponsiveUIElement
    {
        private readonly ICollectableMechanic _collectable;

        public TargetResponsiveUIElement(ICollectableMechanic collectable)
        {
            _collectable = collectable;
        }

        public Action<int> GetChangeValueAction()
        {
            return delta =>
            {
                var core = M3Core.Instance;
                var target = core.targets.Find(t => t.Type == _collectable.PuzzleTargetType);
                if (target == null)
                {
                    return;
                }

                var clamped = _collectable as IClampedCollectable;
                var explicitMin = _collectable as IHaveExplicitMinValue;
                var range = clamped != null
                    ? clamped.GetClampRange()
                    : new[] { explicitMin != null ? explicitMin.MinValue : target.CountTargets(), int.MaxValue };
                target.amount = Mathf.Clamp(target.amount + delta, range[0], range[1]);
                core.UpdateTargetsView();
                core.UIController.OnChange();
            };
        }
    }
}
