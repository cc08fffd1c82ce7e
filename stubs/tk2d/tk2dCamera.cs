// Stand-in for 2D Toolkit's tk2dCamera and tk2dCameraAnchor: zoom and screen extents over the engine's camera, anchors placed at screen points.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    static tk2dCamera instance;
    float zoomFactor = 1f;

    public static tk2dCamera Instance
    {
        get
        {
            if (instance == null) instance = FindObjectOfType<tk2dCamera>();
            return instance;
        }
    }

    // Magnification: 2 shows half the world width and height around the camera.
    public float ZoomFactor { get => zoomFactor; set => zoomFactor = Mathf.Max(0.001f, value); }

    // The visible screen in world units around the camera, zoom included.
    public Rect ScreenExtents
    {
        get
        {
            Vector3 c = transform.position;
            float w = Screen.width / zoomFactor, h = Screen.height / zoomFactor;
            return new Rect(c.x - w / 2f, c.y - h / 2f, w, h);
        }
    }
}

public class tk2dCameraAnchor : MonoBehaviour
{
    public enum Anchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public Anchor AnchorPoint = Anchor.UpperLeft;
    public Vector2 AnchorOffsetPixels;
    Camera anchorCamera;

    public Camera AnchorCamera { get => anchorCamera; set { anchorCamera = value; UpdateAnchor(); } }

    void LateUpdate() { UpdateAnchor(); }

    void UpdateAnchor()
    {
        if (anchorCamera == null) return;
        int i = (int)AnchorPoint;
        float x = Screen.width * (i % 3) / 2f + AnchorOffsetPixels.x;
        float y = Screen.height * (1f - i / 3 / 2f) + AnchorOffsetPixels.y;
        Vector3 p = anchorCamera.ScreenToWorldPoint(new Vector3(x, y, 0));
        transform.position = new Vector3(p.x, p.y, transform.position.z);
    }
}
