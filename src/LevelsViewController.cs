using System;
using System.Collections.Generic;
using System.Linq;
using Assets.TK2DEasyBinding.Bindings;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;
using Gamelogic.Extensions.Algorithms;

/// <summary>
/// Data bound to one level button: its click action, label and lock state.
/// </summary>
public class LevelItemView
{
    public Action<tk2dOnClickBinding> OnClick;
    public string Text;
    public bool IsLocked;
}

/// <summary>
/// Only two page objects ever exist. Scrolling moves them along the content so they always show the
/// two pages nearest the view.
/// </summary>
public class LevelsViewController : Singleton<LevelsViewController>
{
    //SET THIS FROM THE EDITOR
    public tk2dUIPageScrollableArea scrollableArea;
    public GameObject contentContainer;
    public GameObject pagePrefab;
    public tk2dSprite hollowDotPrefab;
    [NonSerialized]
    public int currentPageCenter;
    [NonSerialized]
    public tk2dUIItem nextButton;
    [NonSerialized]
    public tk2dUIItem prevButton;

    [NonSerialized]
    Transform[] dots;
    [NonSerialized]
    tk2dTextMesh pageText;
    [NonSerialized]
    GameObject activeDot;

    readonly List<GameObject> pages = new List<GameObject>();
    readonly Dictionary<GameObject, int> usedPages = new Dictionary<GameObject, int>();
    readonly HashSet<GameObject> freePages = new HashSet<GameObject>();
    readonly List<int> newPageNumbers = new List<int>();
    private ILevelsViewControllerHandler handler;
    public bool initOnStart = true;
    public int TotalPages = 1;

    public static int LevelsViewPageWidth
    {
        get
        {
            // Example: 1440x2560 gives 1080. A taller 1080x2340 gives screenK 0.5625 / 0.4615 =
            // 1.21875, so 1080 * 1.21875 = 1316.
            var screenHDWidth = Screen.width <= 1080 ? 1080 : 1920 * Screen.width / Screen.height;
            var screenK = 0.5625f/((float) Screen.width/Screen.height);
            if (screenK > 1f) return (int) (screenHDWidth*screenK);
            return screenHDWidth;
        }
    }

    void Start()
    {
        if(initOnStart)
            Init();
    }

    public void Init()
    {
        // The handler must be on this same GameObject. Init uses it before anything else.
        handler = GetComponent<ILevelsViewControllerHandler>();
        handler.Init();

        SetTotalPages(TotalPages, currentPageCenter);
        scrollableArea.OnScroll += OnScroll;

        //Instantiate the pages ONCE
        for(var i = 0; i < 2; i++)
        {
            //Create the page
            var p = Instantiate(pagePrefab);
            pages.Add(p);

            var binding = p.GetComponentInChildren<tk2dItemsBinding>();
            // Path is the 1-based page number. The click handler reads it at click time, so a
            // recycled page opens levels of the page it currently shows.
            binding.Path = (i + 1).ToString();
            handler.SetUpLastPage(binding);
            handler.SetUpLocks(p, binding);

            //Add the button fields to the items which correspond to SceneTransition info.
            for (var j = 0; j < 20; j++)
            {
                // Copying the loop index gives each closure its own value. The for variable itself
                // is shared by all iterations.
                int l = j;
                binding.InsertItem(binding.ItemBindings.Count, new LevelItemView
                {
                     OnClick = delegate(tk2dOnClickBinding onClickBinding)
                    {
                        var packNum = int.Parse(binding.Path);
                        // Each page holds 20 levels. Example: page 3, button index 4 gives level
                        // (3-1)*20 + 4 + 1 = 45.
                        var levelNum = (packNum - 1) * 20 + l + 1;
                        bool isOpen = handler.IsLevelOpen(packNum, l + 1);

                        // In the editor, locked levels still open.
                        if (!Application.isEditor && !isOpen) return;
                        handler.OpenLevel(levelNum);

                        var btn = onClickBinding.gameObject.GetComponent<tk2dUIItem>();
                        // The pressed button is disabled so one press cannot open the level twice.
                        btn.enabled = false;
                    }, Text = (l + 1).ToString()
                });
            }
        }

        //Locate the previous and next buttons (which are in the scene and created by hand)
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

        //Draw the dots
        if (hollowDotPrefab != null)
        {
            activeDot = transform.Find("ActiveDot").gameObject;
            var dotsParent = transform.Find("Dots");
            int dotWidth = 100;
            dots = DrawDots(scrollableArea.totalPages, hollowDotPrefab.transform, dotsParent, dotWidth);
        }

        // UpdateView must run before any scroll. OnScroll looks up both pages in usedPages and
        // expects every page to be present.
        UpdateView();
        handler.UpdateTitle(this, 0, currentPageCenter);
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

        // The dot is placed from currentPageCenter, not curPage. A page index past the last dot
        // leaves the dot where it is.
        if (currentPageCenter < dots.Length)
        {
            var dotPos = dots[currentPageCenter].position;
            // Moves the active dot 0.1 along z so it sits just in front of the hollow dot beneath
            // it.
            dotPos.z -= 0.1f;

            // Equal pages (the initial call) jump the dot there. A page change tweens it over 0.1
            // s.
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
            handler.UpdatePage(pages[i]);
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
            // The dots are centred on the parent. Example: 3 dots at width 100 land at -100, 0,
            // 100. With 4 dots, integer division gives -150, -50, 50, 150.
            tr.transform.localPosition = new Vector3(i * width - (amount * width / 2 - width / 2), 0, 0);
        }
        return result;
    }
    void UpdateView()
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

            // Dictionary.Add throws on a page already present, so this layout can run only once
            // per set of pages.
            usedPages.Add(page, number);
        }
    }
    void OnScroll(tk2dUIPageScrollableArea tk2dUiScrollableArea)
    {
        //Stops level pack button being pressable while scrolling to next Level Select Page
        tk2dUIManager.Instance.OverrideClearAllChildrenPresses(scrollableArea.backgroundUIItem);

        //The content container position is negative when we scroll to the right
        var pos = -scrollableArea.contentContainer.transform.localPosition;

        int prevCurrentLevelGroup = currentPageCenter;
        //Calculate which page is the current one (in the center of the screen after the scroll has ended)
        currentPageCenter = (int)((pos.x + LevelsViewPageWidth / 2f) / LevelsViewPageWidth);
        int curPage = (int)(pos.x / LevelsViewPageWidth);

        //Fire opening of Level Select Screen when current page number changes
        if (prevCurrentLevelGroup != currentPageCenter)
        {
            handler.UpdateTitle(this, prevCurrentLevelGroup, currentPageCenter);
            UpdateActiveDot(prevCurrentLevelGroup, currentPageCenter);
        }

        //Find out the exact amount of how many pixels and which direction is the viewport outside the current page
        float diff = pos.x - curPage * LevelsViewPageWidth;

        //Calculate which pages will become visible
        newPageNumbers.Clear();
        // At the first and last page the neighbour is fixed. Elsewhere it is the side the view has
        // moved toward, and a diff of exactly 0 picks the previous page.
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
            // Both pages are always keys in usedPages here. Each call re-adds every freed page
            // before returning.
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
            // A number already shown is skipped. Each number not shown has a matching freed page,
            // since there are two pages and two numbers.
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
        var binding = page.GetComponentInChildren<tk2dItemsBinding>(true);
        binding.Path = (number + 1).ToString();
        handler.UpdatePage(page);
    }

    public void NextPage()
    {
        //The content container position is negative when we scroll to the right
        Vector3 pos = -scrollableArea.contentContainer.transform.localPosition;
        // Rounds to the nearest page, so mid-scroll Next steps from the nearer page. The clamp
        // keeps the target within 0..totalPages-1.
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
}
