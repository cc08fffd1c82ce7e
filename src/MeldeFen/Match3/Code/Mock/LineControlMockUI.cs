/*
 * Forwards an enemy list to one EnemyWrappedItems instance for display and clears that list on
 * request.
 */
using System.Collections.Generic;
using MeldeFen.M3Line.Code;
using MeldeFen.TK2DEasyBinding.MonoView;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mock
{
public class LineControlMockUI : MonoBehaviour
{
    private readonly EnemyWrappedItems _enemyWrappedItems = new EnemyWrappedItems();

    public void UpdateEnemiesDetailsView(List<EnemyController> enemies)
    {
        _enemyWrappedItems.UpdateItems(enemies);
    }

    public void Clear()
    {
        _enemyWrappedItems.Clear();
    }
}
}
