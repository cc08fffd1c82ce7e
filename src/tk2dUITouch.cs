/*
 * A read-only copy of one touch, built from a Unity Touch or from explicit values such as mouse
 * input.
 */
using UnityEngine;

public struct tk2dUITouch
{
    /// <summary>
    /// A finger ID reserved for the mouse pointer.
    /// </summary>
    public const int MOUSE_POINTER_FINGER_ID = 9999;

    /// <summary>
    /// Chaining to this() sets every field before the auto-properties are assigned, which a struct
    /// constructor requires.
    /// </summary>
    public tk2dUITouch(TouchPhase _phase, int _fingerId, Vector2 _position, Vector2 _deltaPosition, float _deltaTime) : this()
    {
        phase = _phase;
        fingerId = _fingerId;
        position = _position;
        deltaPosition = _deltaPosition;
        deltaTime = _deltaTime;
    }

    public tk2dUITouch(Touch touch) : this()
    {
        phase = touch.phase;
        fingerId = touch.fingerId;
        position = touch.position;
        deltaPosition = touch.deltaPosition;
        deltaTime = touch.deltaTime;
    }

    public TouchPhase phase { get; private set; }

    public int fingerId { get; private set; }

    public Vector2 position { get; private set; }

    public Vector2 deltaPosition { get; private set; }

    public float deltaTime { get; private set; }

    /// <summary>
    /// Comma-separated phase, finger, position, delta and delta time, for logging.
    /// </summary>
    public override string ToString()
    {
        return phase.ToString() + "," + fingerId + "," + position + "," + deltaPosition + "," + deltaTime;
    }
}
