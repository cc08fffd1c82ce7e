using System.Collections.Generic;
using Assets.Scripts.Grid;
using Gamelogic.Grids;

namespace Assets.Scripts
{
    /// <summary>
    /// The map entities in the game and the points they stand on. Their transforms follow by the
    /// effects the callers play.
    /// </summary>
    public class EntitiesController
    {
        private readonly List<MapEntity> entities = new List<MapEntity>();

        public void Add(MapEntity entity)
        {
            entities.Add(entity);
        }

        public void Remove(MapEntity entity)
        {
            entities.Remove(entity);
        }

        public void Clear()
        {
            entities.Clear();
        }

        public List<MapEntity> GetByLayer(MapLayer layer)
        {
            return entities.FindAll(e => layer == MapLayer.Any || e.Layer == layer);
        }

        /// <summary>
        /// The entity at the point on the layer (on any layer for MapLayer.Any) other than except, or
        /// null.
        /// </summary>
        public MapEntity GetByPoint(RectPoint point, MapLayer layer, MapEntity except)
        {
            return entities.Find(e => e != except && e.point == point && (layer == MapLayer.Any || e.Layer == layer));
        }

        /// <summary>
        /// Moves the entity to the point in the game only, not on screen.
        /// </summary>
        public void MoveToOnlyPoint(RectPoint point, MapEntity entity)
        {
            entity.point = point;
        }
    }
}
