// Stand-in for 2D Toolkit's UI controls (tk2dUIProgressBar, tk2dUILayout, tk2dUIScrollableArea, tk2dUITextInput): values kept and applied to their objects.
using System;
using UnityEngine;

public class tk2dUIProgressBar : MonoBehaviour
{
    public Transform scalableBar;
    float percent;

    // Fill fraction in [0, 1]; a scalable bar is stretched along x to match.
    public float Value
    {
        get => percent;
        set
        {
            percent = Mathf.Clamp01(value);
            if (scalableBar != null)
                scalableBar.localScale = new Vector3(percent, scalableBar.localScale.y, scalableBar.localScale.z);
        }
    }
}

public class tk2dUILayout : MonoBehaviour { }

public class tk2dUIScrollableArea : MonoBehaviour
{
    public enum Axes { XAxis, YAxis }
    public Axes scrollAxes = Axes.YAxis;
    public GameObject contentContainer;
    public tk2dUIItem backgroundUIItem;
    public event Action<tk2dUIScrollableArea> OnScroll;
    float contentLength, visibleAreaLength, percent;
    [NonSerialized] tk2dUIItem hooked;
    [NonSerialized] bool dragging;
    Vector3 lastMouse;

    public float ContentLength { get => contentLength; set { contentLength = value; Apply(); } }
    public float VisibleAreaLength { get => visibleAreaLength; set { visibleAreaLength = value; Apply(); } }

    // Scroll position in [0, 1] from the start to the end of the content.
    public float Value
    {
        get => percent;
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == percent) return;
            percent = v;
            Apply();
            OnScroll?.Invoke(this);
        }
    }

    void OnDisable() { Hook(null); }

    void Hook(tk2dUIItem item)
    {
        if (hooked != null) { hooked.OnDown -= BeginDrag; hooked.OnRelease -= EndDrag; }
        hooked = item;
        dragging = false;
        if (item != null) { item.OnDown += BeginDrag; item.OnRelease += EndDrag; }
    }

    void BeginDrag() { dragging = true; lastMouse = Input.mousePosition; }
    void EndDrag() { dragging = false; }

    // While the background is held, the content follows the pointer.
    void Update()
    {
        if (hooked != backgroundUIItem) Hook(backgroundUIItem);
        if (!dragging) return;
        Vector3 m = Input.mousePosition, d = m - lastMouse;
        lastMouse = m;
        float range = contentLength - visibleAreaLength;
        if (range > 0) Value += (scrollAxes == Axes.XAxis ? -d.x : d.y) / range;
    }

    void Apply()
    {
        if (contentContainer == null) return;
        float offset = percent * Mathf.Max(0, contentLength - visibleAreaLength);
        var t = contentContainer.transform;
        var p = t.localPosition;
        t.localPosition = scrollAxes == Axes.XAxis ? new Vector3(-offset, p.y, p.z) : new Vector3(p.x, offset, p.z);
    }
}

public class tk2dUITextInput : MonoBehaviour
{
    string text = "";

    public string Text { get => text; set => text = value ?? ""; }

    public void SetFocus() { SetFocus(true); }
    // There is no on-screen keyboard to raise or hide.
    public void SetFocus(bool focus) { }
}
