using System;
using DG.Tweening;
using Gamelogic.Extensions;
using UnityEngine;

namespace Assets.MeldeFen.Match3 {
  /// <summary>
  /// Flights of pieces across the screen, in world space, from where the transform stands when the
  /// tween is made to the given point.
  /// </summary>
  public static class FlightTweens {

    /// <summary>
    /// Drifts like a balloon: the path sways sideways, less and less towards the end, and the
    /// transform tilts with the sway, so callers reset its rotation on landing.
    /// </summary>
    public static Tweener DOBalloonPath(Transform target, Vector3 endValue, float duration = 2f) {
      var start = target.position;
      var side = Side(start, endValue) * 60f;
      return DOTween.To(t => {
        var sway = Mathf.Sin(t * Mathf.PI * 3f) * (1f - t);
        target.position = start + (endValue - start) * Smooth(t) + side * sway;
        target.SetLocalRotationZ(sway * 12f);
      }, 0f, 1f, duration).SetEase(Ease.Linear);
    }

    /// <summary>
    /// A bug's flight: a curve bulging to one side with a fast wobble that settles on arrival.
    /// </summary>
    public static Tweener DOBugFlight(Transform target, Vector3 endValue) {
      var start = target.position;
      var side = Side(start, endValue);
      var control = (start + endValue) / 2f + side * (Vector3.Distance(start, endValue) * 0.35f);
      return DOTween.To(t => {
        target.position = Bezier(start, control, endValue, t) + side * (Mathf.Sin(t * Mathf.PI * 8f) * 10f * (1f - t));
      }, 0f, 1f, 1.2f).SetEase(Ease.OutQuad);
    }

    /// <summary>
    /// A plain arc to the target; clockwise bends it to the right of the way, else to the left.
    /// </summary>
    public static Tweener DOSimpleBezierPath(Transform target, Vector3 endValue, bool clockwise = true, float duration = 1.5f) {
      var start = target.position;
      var bend = Vector3.Distance(start, endValue) * (clockwise ? -0.3f : 0.3f);
      var control = (start + endValue) / 2f + Side(start, endValue) * bend;
      return DOTween.To(t => target.position = Bezier(start, control, endValue, t), 0f, 1f, duration).SetEase(Ease.InQuad);
    }

    public static Tween setOnComplete(this Tween tween, Action action) {
      return tween.OnComplete(action);
    }

    /// <summary>
    /// The unit vector a quarter turn left of the way from start to end in the screen plane.
    /// </summary>
    private static Vector3 Side(Vector3 start, Vector3 end) {
      var way = end - start;
      return new Vector3(-way.y, way.x, 0f).normalized;
    }

    private static Vector3 Bezier(Vector3 a, Vector3 control, Vector3 b, float t) {
      var u = 1f - t;
      return a * (u * u) + control * (2f * u * t) + b * (t * t);
    }

    private static float Smooth(float t) {
      return t * t * (3f - 2f * t);
    }
  }
}
