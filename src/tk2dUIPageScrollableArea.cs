using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A scrollable area whose content is a row of totalPages equal pages, each as long as the visible
/// area, so page p sits at Value p / (totalPages - 1). When a drag ends the content settles on the
/// nearest page. With one page or fewer it scrolls freely, like the plain area.
/// </summary>
public class tk2dUIPageScrollableArea : tk2dUIScrollableArea
{
    private const float PageScrollTime = 0.3f;

    public int totalPages = 1;

    /// <summary>
    /// Raised on every change of Value, except the jump made by SetPageWithoutScroll.
    /// </summary>
    public new event Action<tk2dUIPageScrollableArea> OnScroll;

    private bool _silent;
    private Tween _pageTween;

    void Awake()
    {
        base.OnScroll += area =>
        {
            if (!_silent && OnScroll != null) OnScroll(this);
        };
        if (backgroundUIItem != null)
        {
            // A new drag takes over from a page scroll still running.
            backgroundUIItem.OnDown += StopPageTween;
            backgroundUIItem.OnRelease += () =>
            {
                if (totalPages > 1) SetPage(Mathf.RoundToInt(Value * (totalPages - 1)));
            };
        }
    }

    /// <summary>
    /// Scrolls to the page, raising OnScroll on the way.
    /// </summary>
    public void SetPage(int page)
    {
        StopPageTween();
        _pageTween = DOTween.To(() => Value, value => Value = value, GetPageValue(page), PageScrollTime);
    }

    /// <summary>
    /// Puts the content at the page at once, without raising OnScroll, so a listener whose pages
    /// are not laid out yet is not called.
    /// </summary>
    public void SetPageWithoutScroll(int page)
    {
        StopPageTween();
        _silent = true;
        Value = GetPageValue(page);
        _silent = false;
    }

    private float GetPageValue(int page)
    {
        return totalPages > 1 ? (float)page / (totalPages - 1) : 0f;
    }

    private void StopPageTween()
    {
        if (_pageTween != null) _pageTween.Kill();
        _pageTween = null;
    }
}
