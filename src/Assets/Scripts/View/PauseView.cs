/*
 * Static binding keys for the pause panel's visibility and its Resume, Levels and Restart buttons;
 * their values are never read.
 */
using System;
using System.Linq.Expressions;
using Assets.Scripts.View.Attribute;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using UnityEngine;
using View.PauseViewBahaviour;
using Object = UnityEngine.Object;

namespace Assets.Scripts.View
{
    public class PauseView
    {
        public static object IsVisible;
        public static object Resume;
        public static object Levels;
        public static object Restart;
    }
}
