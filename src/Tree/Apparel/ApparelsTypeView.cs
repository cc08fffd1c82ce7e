/*
 * A paged picker of apparel categories that leads into the apparel picker. InitContent clears the
 * pick and sets four categories per page. Items set ApparelIndex and close the view. DoWhenClosed
 * then loads ApparelsView with the apparel or glasses list and its matching change action, and
 * opens it for the same character.
 */
using Assets.Scripts.LevelsView;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using UnityEngine;
using View.Challenge;

namespace Tree.Apparel
{
    public class ApparelsTypeView : AbstractAnimatedView, ICustomItemHandler
    {
        public NewLevelsViewController controller;

        private int _apparelIndex;
        private BlackieInTreeController _blackie;
        
        private static GameObject[] InstanceApparels
        {
            get { return Singleton<TreeView>.Instance.ApparelTypes; }
        }

        public void Open(BlackieInTreeController blackie)
        {
            _blackie = blackie;
            JustOpen();
        }

        protected override void InitContent()
        {
            // -1 means nothing picked, so closing the view without a pick opens nothing.
            _apparelIndex = -1;

            var totalApparels = InstanceApparels.Length;
            
            // Same ceiling division as the apparel view: 5 categories give 2 pages.
            controller.TotalPages = totalApparels / 4 + (totalApparels % 4 > 0 ? 1 : 0);
            controller.UpdatePages();
            controller.currentPageCenter = 0;
            controller.Init();
        }

        public int ApparelIndex { set { _apparelIndex = value; } }

        protected override void DoWhenClosed()
        {
            if (_apparelIndex < 0)
            {
                return;
            }
            
            // Index 0 picks clothing, and every other index picks glasses.
            if (_apparelIndex == 0)
            {
                Singleton<TreeView>.Instance.ApparelsView.Set(
                    Singleton<TreeView>.Instance.Apparels,
                    (b, apparelName) => { b.ChangeApparel(apparelName); }
                    );
            }
            else
            {
                Singleton<TreeView>.Instance.ApparelsView.Set(
                    Singleton<TreeView>.Instance.Glasses,
                    (b, apparelName) => { b.ChangeGlasses(apparelName); }
                );
            }
            
            // Set has to run before Open, so the apparel view builds its pages from the new list.
            Singleton<TreeView>.Instance.ApparelsView.Open(_blackie);
        }

        public void UpdatePage(GameObject page, int pageNumber)
        {
            var items = page.GetComponentInChildren<ApparelTypeItems>();

            items.Clear();

            var i = pageNumber * 4;
            var all = InstanceApparels;
            // Page 1 with 5 categories shows only index 4.
            var count = Mathf.Clamp(4 + pageNumber * 4, 0, all.Length);

            for (; i < count; i++)
            {
                var all_i = all[i];
                var item = items.AddOne();
                
                item.Init(i, all_i);
            }
        }
    }
}
