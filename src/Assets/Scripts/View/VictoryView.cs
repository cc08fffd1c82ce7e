/*
 * Binding keys for the victory view, referred to by lambda expressions in binding calls, plus the
 * arguments for opening it.
 */
using System.Linq.Expressions;
using Assets.Scripts.Domain;
using Assets.Scripts.View.Handler;
using Assets.Scripts.View.VictoryViewBehaviour;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using UnityEngine;
using View;
using Fx;
using Gamelogic.Extensions;

namespace Assets.Scripts.View {
    public class VictoryView {
        public static object IsVisible;
        public static object Click;
        public static object ClickMoreStars;
        public static object Back;
        public static object HasMoreSolutions;
        public static object Coins;
    }

    /// <summary>
    /// currentStar indexes the star slot being won; forceCrown shows the crown layout regardless of
    /// progress.
    /// </summary>
    public class VictoryViewArgs {
        public int amount;
        public int currentStar;
        public bool forceCrown;
    }
}
