using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Gamelogic.Extensions;
using DG.Tweening;

namespace Assets.Scripts.LevelsView
{
    /// <summary>
    /// Uses the same two-page recycling as LevelsViewController. Page content comes from
    /// ICustomItemHandler on the handler object, and Init may be called again to rebuild.
    /// </summary>
    public class NewLevelsViewController : Singleton<NewLevelsViewController>
    {
        //SET THIS FROM THE EDITOR
        public tk2dUIPageScrollableArea scrollableArea;
        public GameObject contentContainer;
        public GameObject pagePrefab;
        public tk2dSprite hollowDotPrefab;
        [System.NonSerialized]
        public int currentPageCenter;
        [System.NonSerialized]
        public tk2dUIItem nextButton;
        [System.NonSerialized]
        public tk2dUIItem prevButton;

        [System.NonSerialized]
        Transform[] dots;
        [System.NonSerialized]
        tk2dTextMesh pageText;
        [System.NonSerialized]
        GameObject activeDot;

        readonly List<GameObject> pages = new List<GameObject>();
        readonly Dictionary<GameObject, int> usedPages = new Dictionary<GameObject, int>();
        readonly HashSet<GameObject> freePages = new HashSet<GameObject>();
        readonly List<int> newPageNumbers = new List<int>();
        public GameObject handler;
        public bool initOnStart = true;
        public int TotalPages = 1;

        public static int LevelsViewPageWidth
        {
            get
            {
                var screenHDWidth = Screen.width <= 1080 ? 1080 : 1920 * Screen.width / Screen.height;
                var screenK = 0.5625f / ((float)Screen.width / Screen.height);
                if (screenK > 1f) return (int)(screenHDWidth * screenK);
                return screenHDWidth;
            }
        }

        void Start()
        {
            if (initOnStart)
                Init();
        }

        public void Init()
        {
            // Clearing first empties usedPages. Otherwise the Add calls in UpdateView would hit
            // existing keys when Init runs again.
            Clear();

            // The page count and start page must be set before the dots are drawn from
            // scrollableArea.totalPages.
            SetTotalPages(TotalPages, currentPageCenter);

            //Instantiate the pages ONCE
            if (pages.Count == 0)
            {
                scrollableArea.OnScroll += OnScroll;

                for (var i = 0; i < 2; i++)
                {
                    //Create the page
                    var p = Instantiate(pagePrefab);
                    pages.Add(p);
                }
            }

            //Locate the previous and next buttons (which are in the scene and created by hand)
            if (prevButton == null)
            {
                prevButton = transform.Find("PrevButton").GetComponent<tk2dUIItem>();
                nextButton = transform.Find("NextButton").GetComponent<tk2dUIItem>();
                prevButton.OnClick += PrevPage;
                nextButton.OnClick += NextPage;

                //Locate the page text (also created by hand in the scene)
                var textTr = transform.Find("PageText");
                if (textTr)
                {
                    pageText = textTr.GetComponent<tk2dTextMesh>();
                }
            }
            

            //Draw the dots
            if (hollowDotPrefab != null)
            {
                // Dots are redrawn each Init for the current page count. Clear has already
                // destroyed the old ones.
                activeDot = transform.Find("ActiveDot").gameObject;
                var dotsParent = transform.Find("Dots");
                int dotWidth = 100;
                dots = DrawDots(scrollableArea.totalPages, hollowDotPrefab.transform, dotsParent, dotWidth);
            }

            // UpdateView needs the freshly created pages. UpdateActiveDot needs the dots drawn
            // just above.
            UpdateView();
            UpdateActiveDot(0, currentPageCenter);
            UpdatePages();
        }
        public void SetTotalPages(int number, int currentPage)
        {
            scrollableArea.totalPages = number;
            int pageWidth = LevelsViewPageWidth;
            scrollableArea.VisibleAreaLength = pageWidth;
            scrollableArea.ContentLength = pageWidth * scrollableArea.totalPages;
            scrollableArea.SetPageWithoutScroll(currentPage);
            UpdateActiveDot(0, currentPage);

        }
        void UpdateActiveDot(int prevPage, int curPage)
        {
            if (pageText)
            {
                pageText.text = (curPage + 1) + "/" + scrollableArea.totalPages;
            }

            if (dots == null)
            {
                return;
            }

            if (currentPageCenter < dots.Length)
            {
                var dotPos = dots[currentPageCenter].position;
                dotPos.z -= 0.1f;

                if (prevPage == curPage)
                {
                    activeDot.transform.position = dotPos;
                }
                else
                {
                    activeDot.transform.DOMove(dotPos, 0.1f);
                }
            }
        }

        public void UpdatePages()
        {
            if (pages.IsEmpty())
            {
                return;
            }
            for (int i = 0; i < 2; i++)
            {
                // The second argument is the page number the page currently shows, as in SetUpPage.
                handler.GetComponent<ICustomItemHandler>().UpdatePage(pages[i], usedPages[pages[i]]);
            }
        }
        public static Transform[] DrawDots(int amount, Transform dotPrefab, Transform dotParent, int width, float z = 0.0f)
        {
            var result = new Transform[amount];
            for (int i = 0; i < amount; i++)
            {
                var tr = Instantiate(dotPrefab);
                tr.transform.parent = dotParent;
                result[i] = tr.transform;
                tr.transform.localPosition = new Vector3(i * width - (amount * width / 2 - width / 2), 0, 0);
            }
            return result;
        }
        public void UpdateView()
        {
            //The content container position is negative when we scroll to the right
            Vector3 pos = -scrollableArea.contentContainer.transform.localPosition;

            //Calculate which pages are visible on screen and shift them, in turn; never more than 2 pages are visible at the same time
            //Set the level buttons as appropriate
            var pageNum = (int)(pos.x / LevelsViewPageWidth);
            for (int i = 0; i < 2; i++)
            {
                var page = pages[i];
                int number = pageNum + i;
                page.transform.parent = contentContainer.transform;
                SetUpPage(page, number);

                usedPages.Add(page, number);
            }
        }
        void OnScroll(tk2dUIPageScrollableArea tk2dUiScrollableArea)
        {
            // Scroll events that arrive before any page exists are ignored.
            if (pages.Count == 0) return;
            //Stops level pack button being pressable while scrolling to next Level Select Page
            tk2dUIManager.Instance.OverrideClearAllChildrenPresses(scrollableArea.backgroundUIItem);

            //The content container position is negative when we scroll to the right
            var pos = -scrollableArea.contentContainer.transform.localPosition;

            int prevCurrentLevelGroup = currentPageCenter;
            //Calculate which page is the current one (in the center of the screen after the scroll has ended)
            currentPageCenter = (int)((pos.x + LevelsViewPageWidth / 2f) / LevelsViewPageWidth);
            // Overscrolling left of the first page can make the rounded index negative. Only the
            // lower bound is clamped.
            currentPageCenter = Mathf.Clamp(currentPageCenter, 0, int.MaxValue);
            int curPage = (int)(pos.x / LevelsViewPageWidth);
            // Clamping to TotalPages - 1 keeps overscroll past either end on a real page. The
            // neighbour logic below then picks page 1 or the one before last.
            curPage = Mathf.Clamp(curPage, 0, TotalPages - 1);

            //Fire opening of Level Select Screen when current page number changes
            if (prevCurrentLevelGroup != currentPageCenter)
            {
                UpdateActiveDot(prevCurrentLevelGroup, currentPageCenter);
            }

            //Find out the exact amount of how many pixels and which direction is the viewport outside the current page
            float diff = pos.x - curPage * LevelsViewPageWidth;
            
            //Calculate which pages will become visible
            newPageNumbers.Clear();
            // The first and last page have a fixed neighbour. Elsewhere the side the view moved
            // toward is chosen.
            if (curPage == 0)
            {
                newPageNumbers.Add(curPage);
                newPageNumbers.Add(curPage + 1);
            }
            else if (curPage == scrollableArea.totalPages - 1)
            {
                newPageNumbers.Add(curPage);
                newPageNumbers.Add(curPage - 1);
            }
            else
            {
                newPageNumbers.Add(curPage);
                newPageNumbers.Add(diff > 0 ? curPage + 1 : curPage - 1);
            }

            //Unmark the pages which are no longer visible - put them into the free collection
            for (var i = 0; i < 2; i++)
            {
                // Both pages are always keys in usedPages here. Every freed page is re-added
                // before this method returns.
                int num = usedPages[pages[i]];
                if (!newPageNumbers.Contains(num))
                {
                    usedPages.Remove(pages[i]);
                    freePages.Add(pages[i]);
                }
            }

            //Move the free pages and setup buttons on them
            for (var i = 0; i < 2; i++)
            {
                // Numbers already shown are skipped. Each number not shown has a matching freed
                // page.
                int newNum = newPageNumbers[i];

                //If the page is already visible - don't move it
                //Which means, the two numbers must be different for the page to be moved
                if (usedPages.ContainsValue(newNum))
                {
                    continue;
                }


                //Fetch a page which is currently free and move it
                var page = freePages.ToList()[0];
                freePages.Remove(page);
                usedPages.Add(page, newNum);
                SetUpPage(page, newNum);
            }
        }

        void SetUpPage(GameObject page, int number)
        {
            //page position is calculated based on scrollbar position
            page.transform.localPosition = new Vector3(40 + number * LevelsViewPageWidth, 680, 0);
            // The handler fills the page for its page number each time the page moves.
            handler.GetComponent<ICustomItemHandler>().UpdatePage(page, number);
        }

        public void NextPage()
        {
            //The content container position is negative when we scroll to the right
            Vector3 pos = -scrollableArea.contentContainer.transform.localPosition;
            // Rounds to the nearest page, so mid-scroll Next steps from the nearer page. The clamp
            // keeps the target within range.
            int curPage = (int)((pos.x + LevelsViewPageWidth / 2f) / LevelsViewPageWidth);

            scrollableArea.SetPage(Mathf.Clamp(curPage + 1, 0, scrollableArea.totalPages - 1));

        }
        public void PrevPage()
        {
            //The content container position is negative when we scroll to the right
            Vector3 pos = -scrollableArea.contentContainer.transform.localPosition;
            // Same rounding as NextPage, clamped at page 0.
            int curPage = (int)((pos.x + LevelsViewPageWidth / 2f) / LevelsViewPageWidth);

            scrollableArea.SetPage(Mathf.Clamp(curPage - 1, 0, scrollableArea.totalPages - 1));
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame. The collections are emptied now, so Init
        /// can rebuild in the same frame.
        /// </summary>
        public void Clear()
        {
            foreach (var page in pages)
            {
                Destroy(page);
            }
            freePages.Clear();
            usedPages.Clear();
            pages.Clear();

            if (dots != null)
            {
                foreach (var tr in dots)
                {
                    Destroy(tr.gameObject);
                }

                // Setting dots to null makes UpdateActiveDot skip the dot until new dots are
                // drawn.
                dots = null;
            }
        }
    }
}
