/*
 * One entry of the crown rules list; CrownChallengeRulesView sets its sprite and puts a booster
 * under its Pivot.
 */
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using Items.Common;
using UnityEngine;

namespace View.Challenge
{
    public class CrownChallengeRulesItemView : ItemController
    {
        public tk2dSprite Sprite;
        public Transform Pivot;

        public void Setup(int index)
        {
        }
    }
}
