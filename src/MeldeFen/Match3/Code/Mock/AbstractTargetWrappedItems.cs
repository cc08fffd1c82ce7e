/*
 * Base for lists of puzzle targets. Each item shows the prefab for the target's type and color,
 * progress text such as 3/10 (current value over required amount), and is checked once the current
 * value reaches the amount.
 */
using Assets.MeldeFen.Match3;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mock
{
public abstract class AbstractTargetWrappedItems : MyWrappedItems<PuzzleTargetInst>
{
    protected override GameObject GetGOByTarget(PuzzleTargetInst target)
    {
        return Singleton<M3Prefabs>.Instance.GetGOByTargetTypeInst(target, target.tokenColor);
    }

    protected override string GetTextByTarget(PuzzleTargetInst target)
    {
        return Singleton<M3Core>.Instance.PuzzleValues.GetValue(target.Type, target.tokenColor) + "/" +
               target.amount;
    }

    protected override bool IsChecked(PuzzleTargetInst target)
    {
        return Singleton<M3Core>.Instance.PuzzleValues.GetValue(target.Type, target.tokenColor) >= target.amount;
    }
}
}
