/*
 * Lists enemies from the M3UIView.Enemies binding path, showing each enemy's maximum health as
 * text and its Sprite1 child as picture. Clicking a ColorWeakEnemy lets it react, recolors the
 * shown picture to the enemy's color and notifies the UI controller.
 */
using Assets.TK2DEasyBinding.Bindings;
using MeldeFen.Match3.Code.Control;
using MeldeFen.Match3.Code.M3Line.Code;
using MeldeFen.Match3.Code.Mock;
using MeldeFen.Match3.Code.Token;
using MeldeFen.M3Line.Code;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using UnityEngine;
using System.Linq.Expressions;

public class EnemyWrappedItems : MyWrappedItems<EnemyController>
{
    protected override Expression<System.Func<object>> PathExpression
    {
        get { return _pathExpression; }
    }

    Expression<System.Func<object>> _pathExpression = () => M3UIView.Enemies;

    protected override string GetTextByTarget(EnemyController key)
    {
        return key.MaxHealth.ToString();
    }

    protected override GameObject GetGOByTarget(EnemyController key)
    {
        return key.transform.Find("Sprite1").gameObject;
    }

    protected override void OnClick(tk2dOnClickBinding binding, GameObject go, EnemyController key)
    {
        // Only ColorWeakEnemy reacts; other enemy types ignore the click.
        var c = key as ColorWeakEnemy;
        if (c == null)
            return;

        c.OnClickInUI();

        // The path expects the Sprite1 picture to have been instantiated under the binding, which
        // Unity names with a (Clone) suffix. The color is read after OnClickInUI, so it reflects
        // whatever that call changed.
        binding.gameObject.transform.Find("Sprite1(Clone)/ColorSprite").GetComponent<tk2dBaseSprite>()
               .SetSprite(AbstractMonoView<LineControl>.Instance.GetSpriteNameByColor(c.Color));
        Singleton<M3Core>.Instance.UIController.OnChange();
    }
}
