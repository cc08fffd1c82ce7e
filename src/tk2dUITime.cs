/*
 * Keeps a UI frame time that ignores Time.timeScale; Init then Update must be called each frame
 * for it to be set.
 */
using UnityEngine;

public static class tk2dUITime
{
    private static double lastRealTime;
    private static float _deltaTime = 0.016666668f;

    public static float deltaTime
    {
        get { return _deltaTime; }
    }

    public static void Init()
    {
        lastRealTime = Time.realtimeSinceStartup;
        _deltaTime = Time.maximumDeltaTime;
    }

    public static void Update()
    {
        float realTime = Time.realtimeSinceStartup;
        if (Time.timeScale < 0.001f)
        {
            // When time is almost stopped, real elapsed time is used, capped at about 0.0667 s so
            // a long stall does not jump.
            _deltaTime = Mathf.Min(0.06666667f, (float)(realTime - lastRealTime));
        }
        else
        {
            // Undoes the scale: deltaTime 0.01 at timeScale 0.5 gives 0.02.
            _deltaTime = Time.deltaTime / Time.timeScale;
        }
        lastRealTime = realTime;
    }
}
