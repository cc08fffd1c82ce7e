/*
 * The in-game target list, bound to the M3BoardView.Targets path. Each label comes from the
 * target's current value in M3Core's PuzzleValues together with the target amount. Pictures are
 * set through M3UIController, and Clear also moves the list's transform back to its local origin.
 */
using System;
using System.Linq.Expressions;
using Assets.TK2DEasyBinding.Bindings;
using Assets.TK2DEasyBinding.Core;
using MeldeFen.Match3.Code.Mock;
using MeldeFen.Match3.Code.Puzzle;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using UnityEngine;

namespace View.M3
{
    public class InGameTargetWrappedItems : AbstractTargetWrappedItems
    {
        /// <summary>
        /// Kept in a field so Clear resets the same path that PathExpression binds.
        /// </summary>
        private readonly Expression<Func<object>> _pathExpression = () => Assets.Scripts.View.M3BoardView.Targets;
	    protected override Expression<Func<object>> PathExpression { get { return _pathExpression; } }

	    protected override string GetTextByTarget(Assets.MeldeFen.Match3.PuzzleTargetInst target)
        {
            PuzzleValues pv = M3Core.Instance.PuzzleValues;
            var text = pv.GetValue(target.Type, target.tokenColor) + "/" + target.amount;
            // One-value target types show only the amount, such as "7"; the other types show
            // progress, such as "3/7".
            text = target.IsOneValueTargetType ? target.amount.ToString(): text;
            return text;
        }

        protected override void SetPicture(tk2dItemBinding item, GameObject go)
        {
            M3UIController.SetPrettyPicture(item.GameObject.gameObject, go);
        }

	    public override void Clear()
	    {
	        base.Clear();
	        EasyBinding.Instance.Transform(_pathExpression).ResetLocalPosition();
	    }
    }
}
