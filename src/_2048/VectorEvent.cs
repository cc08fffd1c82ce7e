/*
 * Serializable UnityEvent carrying a Vector3, so swipe listeners can be set in the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace _2048
{
    [Serializable]
    public class VectorEvent : UnityEvent<Vector3>
    {
    }
}
