/*
 * Serializable UnityEvent carrying a grid point, so grid-click listeners can be set in the
 * Inspector.
 */
using System;
using Gamelogic.Grids;
using UnityEngine;
using UnityEngine.Events;

namespace _2048 {
    [Serializable]
    public class RectPointEvent : UnityEvent<RectPoint> {}
}
