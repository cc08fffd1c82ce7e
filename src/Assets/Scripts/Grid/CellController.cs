using Assets.MeldeFen.Common.Utils;
using Gamelogic.Grids;
using UnityEngine;

namespace Assets.Scripts.Grid
{
    /// <summary>
    /// One cell of the hop-over board.
    /// </summary>
    public class CellController : MonoBehaviour
    {
        public RectPoint point;

        /// <summary>
        /// True while a piece that cats can't land on (a cat or a gun) stands here.
        /// </summary>
        public bool HasObstacle
        {
            get
            {
                var entity = SimpleSingleton<EntitiesController>.Instance.GetByPoint(point, MapLayer.Top, null);
                return entity != null && entity.IsObstacle;
            }
        }
    }
}
