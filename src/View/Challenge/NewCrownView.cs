using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using Gamelogic.Extensions;
using UnityEngine;

namespace View.Challenge
{
    /// <summary>
    /// Shown instead of the start view when a win earns a crown: the crown and the booster it adds.
    /// Once it is closed the start view opens.
    /// </summary>
    public class NewCrownView : AbstractAnimatedView
    {
        public tk2dSprite CrownSprite;
        public Transform Pivot;

        private int _crowns;

        /// <summary>
        /// crowns runs from 1 to 3; crown n adds CrownChallenge.Boosters[n - 1].
        /// </summary>
        public void Open(int crowns)
        {
            _crowns = crowns;
            Open();
        }

        protected override void InitContent()
        {
            CrownSprite.SetSprite("Crown" + _crowns);
            Pivot.DestroyChildren();
            Instantiate(CrownChallenge.Instance.Boosters[_crowns - 1], Pivot);
        }

        protected override void DoWhenClosed()
        {
            Views.Get<M3StartViewHandler>().Open();
        }
    }
}
