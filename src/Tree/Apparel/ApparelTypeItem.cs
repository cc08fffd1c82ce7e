/*
 * A category slot that shows a sample prefab and, when clicked, picks its index in the category
 * view and closes it.
 */
using Gamelogic.Extensions;
using Items.Common;
using JetBrains.Annotations;
using UnityEngine;

namespace Tree.Apparel
{
    public class ApparelTypeItem : ItemController
    {
        public Transform apparelRoot;

        private int _apparelIndex;

        /// <summary>
        /// Nothing in this code calls Click, so it is reached from outside, which the attribute
        /// marks.
        /// </summary>
        [UsedImplicitly]
        void Click()
        {
            ApparelsTypeView typeView = Singleton<TreeView>.Instance.ApparelsTypeView;
            typeView.ApparelIndex = _apparelIndex;
            typeView.Close();
        }

        public void Init(int i, GameObject apparel)
        {
            _apparelIndex = i;

            Instantiate(apparel, apparelRoot);
        }
    }
}
