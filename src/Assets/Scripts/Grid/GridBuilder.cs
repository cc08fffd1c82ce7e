using System.Collections.Generic;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using State;
using UnityEngine;

namespace Assets.Scripts.Grid
{
    /// <summary>
    /// Lays a hop-over puzzle out under a root transform: a cell for each point of the grid, then the
    /// map entities. The map works in the root's local space, with the board centred on its origin.
    /// </summary>
    public static class GridBuilder
    {
        /// <summary>
        /// A jump crosses two cells, 512 units, the stroke of the tutorial finger.
        /// </summary>
        public const float CellSize = 256f;

        public static IMap3D<RectPoint> map;
        public static RectGrid<CellController> grid;
        public static Transform root;

        /// <summary>
        /// Builds the puzzle with its finish at finishPoint (each solution variant has its own) and
        /// gives the entities in the puzzle's order.
        /// </summary>
        public static List<MapEntity> Build(JsonPuzzle puzzle, RectPoint finishPoint, Transform parent)
        {
            root = parent;
            grid = RectGrid<CellController>.Rectangle(puzzle.gridX, puzzle.gridY);
            map = new RectMap(new Vector2(CellSize, CellSize)).WithWindow(new Rect(0, 0, 0, 0)).AlignMiddleCenter(grid).To3DXY();
            foreach (var point in grid)
            {
                var cell = Object.Instantiate(Singleton<Prefabs>.Instance.cell, root);
                cell.transform.localPosition = map[point] + Vector3.forward;
                cell.name = point.X + "," + point.Y;
                cell.point = point;
                grid[point] = cell;
            }

            var entities = new List<MapEntity>();
            foreach (var json in puzzle.mapEntities)
            {
                var placed = json.name.Equals("Finish")
                    ? new JsonMapEntity {name = json.name, position = new[] {finishPoint.X, finishPoint.Y}}
                    : json;
                entities.Add(Spawn(placed));
            }
            return entities;
        }

        public static MapEntity Spawn(JsonMapEntity json)
        {
            var entity = Object.Instantiate(Singleton<Prefabs>.Instance.GetByName(json.name), root);
            entity.point = json.GetPoint();
            entity.transform.localPosition = GetLocalPosition(entity.point, entity.Layer);
            entity.transform.localEulerAngles = new Vector3(0, 0, json.arrowAngle);
            entity.Init();
            SimpleSingleton<EntitiesController>.Instance.Add(entity);
            return entity;
        }

        /// <summary>
        /// Puts the entity at the point at once, in the game and on screen.
        /// </summary>
        public static void Place(MapEntity entity, RectPoint point)
        {
            entity.KillTweens();
            SimpleSingleton<EntitiesController>.Instance.MoveToOnlyPoint(point, entity);
            entity.transform.localPosition = GetLocalPosition(point, entity.Layer);
        }

        /// <summary>
        /// Pieces stand at depth 0 (where slides take them), in front of the floor entities and
        /// behind the walkthrough overlay.
        /// </summary>
        public static Vector3 GetLocalPosition(RectPoint point, MapLayer layer)
        {
            var position = map[point];
            position.z = layer == MapLayer.HintOverlay ? -1 : layer == MapLayer.Bg || layer == MapLayer.Fin ? 0.5f : 0;
            return position;
        }

        public static RectPoint GetPoint(Vector3 worldPosition)
        {
            return map[root.InverseTransformPoint(worldPosition)];
        }

        /// <summary>
        /// Forgets the level: the board, its entities and the puzzle, so that screens outside the
        /// hop-over scene see no hop-over level.
        /// </summary>
        public static void Clear()
        {
            map = null;
            grid = null;
            root = null;
            SimpleSingleton<EntitiesController>.Instance.Clear();
            StateHolder.Instance.HopoverPuzzle = null;
        }
    }
}
