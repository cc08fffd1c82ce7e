/*
 * Lists apparel prefabs four to a page through a paged controller and, on closing, passes the
 * picked apparel name to a callback. Open stores the character and opens the view. InitContent
 * clears any earlier pick and rebuilds the page count. The controller fills each page through
 * UpdatePage, whose items set ApparelIndex before closing the view. DoWhenClosed then acts only if
 * a name was picked.
 */
using Assets.Scripts.LevelsView;
using MeldeFen.TK2DEasyBinding.MonoView;
using UnityEngine;
using View.Challenge;

namespace Tree.Apparel
{
    public abstract class AbstractApparelsView : AbstractAnimatedView, ICustomItemHandler
    {

        public NewLevelsViewController controller;

        private string apparelName;
        private BlackieInTreeController _blackie;
        protected System.Action<BlackieInTreeController, string> _doWhenClosed;

        protected abstract GameObject[] InstanceApparels { get; }

        public void Open(BlackieInTreeController blackie)
        {
            _blackie = blackie;
            JustOpen();
        }

        protected override void InitContent()
        {
            // Clearing the pick here means closing without choosing anything does nothing in
            // DoWhenClosed.
            apparelName = null;

            var totalApparels = InstanceApparels.Length;

            controller.Clear();
            // Ceiling division by four: 9 apparels give 2 + 1 = 3 pages, and 0 give 0 pages.
            controller.TotalPages = totalApparels / 4 + (totalApparels % 4 > 0 ? 1 : 0);
            controller.UpdatePages();
            controller.currentPageCenter = 0;
            controller.Init();
        }

        public string ApparelIndex { set { apparelName = value; } }

        protected override void DoWhenClosed()
        {
            if (string.IsNullOrEmpty(apparelName))
            {
                return;
            }

            _blackie.Puff();

            // The subclass supplies _doWhenClosed; it gets the character and the picked name.
            _doWhenClosed(_blackie, apparelName);
        }

        public void UpdatePage(GameObject page, int pageNumber)
        {
            var items = page.GetComponentInChildren<ApparelItems>();

            items.Clear();

            var i = pageNumber * 4;
            var all = InstanceApparels;
            // The clamp trims the last page: with 9 apparels, page 2 runs i from 8 to 9, so it
            // holds one item.
            var count = Mathf.Clamp(4 + pageNumber * 4, 0, all.Length);

            for (; i < count; i++)
            {
                var swatch = all[i];
                var item = items.AddOne();

                item.Init(i, swatch);
            }
        }
    }
}
