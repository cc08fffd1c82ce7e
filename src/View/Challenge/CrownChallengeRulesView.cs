/*
 * Fills the crown rules list with three entries, one per crown level. Entry i gets sprite "Crown"
 * + (i + 1) and a copy of CrownChallenge's i-th booster under its pivot, so Boosters must hold at
 * least three prefabs.
 */
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using UnityEngine;

namespace View.Challenge
{
    public class CrownChallengeRulesView : AbstractChallengeRulesView
    {
        public CrownChallengeRulesItemsView ItemsView;

        protected override void InitContent ()
        {
            ItemsView.Clear();

            for (int i = 0; i < 3; i++)
            {
                var item = ItemsView.AddOne();
                item.transform.ResetScale();

                var booster = Instantiate(CrownChallenge.Instance.Boosters[i], item.Pivot);
                item.Sprite.SetSprite("Crown" + (i + 1));
            }
        }
    }
}
