// Stand-in for 2D Toolkit's UI input (tk2dUIItem, tk2dUIManager, tk2dUICamera): items raise their events; the manager turns mouse input into presses through 2D colliders.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public event Action OnDown;
    public event Action OnRelease;
    public event Action OnClick;
    public event Action OnHoverOver;
    public event Action OnHoverOut;

    // A click as a finger makes it: pressed, released over the item, clicked.
    public void SimulateClick()
    {
        Press();
        Release(true);
    }

    internal void Press() { OnDown?.Invoke(); }

    internal void Release(bool overItem)
    {
        OnRelease?.Invoke();
        if (overItem) OnClick?.Invoke();
    }

    internal void HoverOver() { OnHoverOver?.Invoke(); }
    internal void HoverOut() { OnHoverOut?.Invoke(); }
}

public class tk2dUICamera : MonoBehaviour
{
    public int raycastLayerMask = -1;

    // The layers this camera's UI raycasts hit.
    public int FilteredMask => raycastLayerMask;
}

public class tk2dUIManager : MonoBehaviour
{
    static tk2dUIManager instance;
    tk2dUIItem pressed, hovered;

    public static tk2dUIManager Instance
    {
        get
        {
            if (instance == null) instance = FindObjectOfType<tk2dUIManager>();
            if (instance == null) instance = new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
            return instance;
        }
    }

    public Camera GetUICameraForControl(GameObject go)
    {
        foreach (var uiCam in FindObjectsOfType<tk2dUICamera>())
            if ((uiCam.FilteredMask & (1 << go.layer)) != 0 && uiCam.GetComponent<Camera>() != null)
                return uiCam.GetComponent<Camera>();
        return Camera.main;
    }

    // A drag that belongs to a parent (a scroll area's background) takes the press away from its children.
    public void OverrideClearAllChildrenPresses(tk2dUIItem item)
    {
        if (item == null || pressed == null || pressed == item || !pressed.transform.IsChildOf(item.transform)) return;
        pressed.Release(false);
        pressed = item;
    }

    void Update()
    {
        // Only the mouse is read here, with the left button as the press; 2D Toolkit's manager
        // also takes touch input.
        var hit = HitTest(Input.mousePosition);
        if (hit != hovered)
        {
            if (hovered != null) hovered.HoverOut();
            hovered = hit;
            if (hit != null) hit.HoverOver();
        }
        if (Input.GetMouseButtonDown(0))
        {
            pressed = hit;
            if (hit != null) hit.Press();
        }
        else if (Input.GetMouseButtonUp(0) && pressed != null)
        {
            var item = pressed;
            pressed = null;
            if (item != null) item.Release(hit == item);
        }
    }

    tk2dUIItem HitTest(Vector3 screenPos)
    {
        foreach (var uiCam in FindObjectsOfType<tk2dUICamera>())
        {
            var cam = uiCam.GetComponent<Camera>();
            if (cam == null || !uiCam.isActiveAndEnabled) continue;
            var item = HitTest(cam, screenPos, uiCam.FilteredMask);
            if (item != null) return item;
        }
        return Camera.main != null ? HitTest(Camera.main, screenPos, -1) : null;
    }

    static tk2dUIItem HitTest(Camera cam, Vector3 screenPos, int mask)
    {
        Vector3 world = cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
        var col = Physics2D.OverlapPoint(world, mask);
        if (col == null) return null;
        var item = col.GetComponent<tk2dUIItem>();
        return item != null && item.isActiveAndEnabled ? item : null;
    }
}
