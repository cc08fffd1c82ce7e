/*
 * Lists heroes from the M3LineView.Heroes binding path. A hero with a bonus shows its bonus
 * progress text and its bonus object, recolored to the hero's color and set to the hero's bonus
 * level. A hero without a bonus shows empty text and no picture.
 */
using System.Linq.Expressions;
using Assets.TK2DEasyBinding.Bindings;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.Mechanic.Token.LineBomb;
using MeldeFen.M3Line.Code;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mock
{
public class HeroWrappedItems : MyWrappedItems<HeroController>
{
    readonly Expression<System.Func<object>> _pathExpression = () => M3LineView.Heroes;

    protected override Expression<System.Func<object>> PathExpression
    {
        get { return _pathExpression; }
    }


    protected override string GetTextByTarget(HeroController key)
    {
        return key.Bonus == null ? string.Empty : key.GetBonusProgressText();
    }

    protected override GameObject GetGOByTarget(HeroController key)
    {
        if (key.Bonus == null)
            return null;

        var lineBomb = key.Bonus;

        // The hero's own bonus object is changed and returned, so these settings persist on it.
        lineBomb.SimplySetColor(key.Color);
        lineBomb.Level = key.HeroData.GetBonusLevel();

        return lineBomb.gameObject;
    }

    protected override void SetPicture(tk2dItemBinding item, GameObject go)
    {
        M3UIController.SetPrettyPicture(item.GameObject.gameObject, go, 1f);
    }
}
}
