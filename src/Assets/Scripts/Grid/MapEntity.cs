/*
 * Base behaviour for objects placed on the rectangular puzzle grid. For cats it finds jump moves:
 * hopping over an obstacle in any of eight directions onto a free cell two steps away. Slide moves
 * an entity to a new cell by updating the entity registry and handing the animation to the current
 * effects controller. When undo applies, it first records the slide in the last undo step. The
 * class also reads and turns the z rotation in quarter turns and converts the entity to its JSON
 * form, while subclasses override layer, rotatability, obstacle flag and view hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using Assets.Scripts.Fx;
using Assets.Scripts.Input;
using Assets.Scripts.Nodes;
using Assets.Scripts.Undo;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace Assets.Scripts.Grid
{
    public abstract class MapEntity : MonoBehaviour
    {
        /// <summary>
        /// The grid cell this entity occupies; move detection, GetPosition and ToJson all read it.
        /// </summary>
        public RectPoint point;

        /// <summary>
        /// By default, being hopped over runs the callback at once; subclasses may override this to
        /// do work before calling it.
        /// </summary>
        public virtual void OnHoppedOver(Action callback)
        {
            callback();
        }

        /// <summary>
        /// All eight neighbours, orthogonal and diagonal, so jumps are also checked diagonally.
        /// </summary>
        private RectPoint[] directions = new RectPoint[]
        {
            RectPoint.North,
            RectPoint.NorthEast,
            RectPoint.East,
            RectPoint.SouthEast,
            RectPoint.South,
            RectPoint.SouthWest,
            RectPoint.West,
            RectPoint.NorthWest,
        };

        /// <summary>
        /// Indexed by the number of quarter turns in the z rotation: 0° West, 90° South, 180° East,
        /// 270° North.
        /// </summary>
        private readonly RectPoint[] Vectors = new RectPoint[]
        {
            RectPoint.West,
            RectPoint.South,
            RectPoint.East,
            RectPoint.North,
        };

        public virtual MapLayer Layer
        {
            get { return MapLayer.Top; }
        }

        public virtual bool IsRotatable
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates whether cat can step on this field
        /// </summary>
        public virtual bool IsObstacle
        {
            get { return false; }
        }

        /// <summary>
        /// Detects all possible moves for cat
        /// </summary>
        public void FillPossibleMoves(RectGrid<CellController> grid, List<MoveAction> possibleMoves)
        {
            // Entities that are not CatController, and FixedCatController ones, add nothing to the
            // list.
            var isCat = this is CatController;
            var isFixedCat = this is FixedCatController;
            if (!isCat || isFixedCat)
            {
                return;
            }

            foreach (var direction in directions)
            {
                CheckDirection(grid, direction, possibleMoves);
            }
        }

        private void CheckDirection(RectGrid<CellController> grid, RectPoint direction, List<MoveAction> possibleMoves)
        {
            // E.g. from (2,2) heading East, the jumped cell is (3,2) and the landing cell is
            // (4,2).
            var closePoint = point + direction;
            var farPoint = closePoint + direction;
            var closeCell = grid.Contains(closePoint) ? grid[closePoint] : null;
            var farCell = grid.Contains(farPoint) ? grid[farPoint] : null;

            // Both cells must lie inside the grid, so a jump that would land off the edge gives no
            // move.
            if (closeCell != null && farCell != null)
            {
                var closeHasObstacle = closeCell.HasObstacle;
                var farHasObstacle = farCell.HasObstacle;

                // A move needs an obstacle in the adjacent cell and no obstacle in the landing
                // cell beyond it.
                if (closeHasObstacle && !farHasObstacle)
                {
                    possibleMoves.Add(new MoveAction
                    {
                        point1 = point,
                        point2 = farPoint,
                    });
                }
            }
        }

        public void Slide(Vector3 newPosition, RectPoint p1, RectPoint p2, bool ignoreUndo, Action callback, float duration = 0.3f)
        {
            // Undo is recorded only when undo is not ignored and the effects controller is a
            // concrete FxController. The slide is appended to the last recorded step, so that step
            // must already exist.
            if (!ignoreUndo && InputController.Instance.fxController is FxController)
            {
                var entityController = SimpleSingleton<EntitiesController>.Instance.GetByPoint(p1, MapLayer.Bg, null);
                var jump = InputController.Instance.steps.Last();
                // The points are stored swapped, p2 then p1, together with whether the background
                // entity at p1 is a SimpleArrowController and its angle (0 when there is none).
                var slideStep = new SlideStep
                {
                    p1 = p2,
                    p2 = p1,
                    hasSimpleArrow = entityController is SimpleArrowController,
                    arrowAngle = entityController == null ? 0 : SimpleSingleton<EntitiesController>.Instance.GetByPoint(p1, MapLayer.Bg, null).GetAngle(),
                };
                jump.AddSlide(slideStep);
            }

            var ic = InputController.Instance;
            // The target cell is looked up from the world position, and the registry is updated
            // before the animation starts, so it already holds the new cell while the tween runs.
            var newPoint = GridBuilder.map[newPosition];
            SimpleSingleton<EntitiesController>.Instance.MoveToOnlyPoint(newPoint, this);
            ic.fxController.Slide(this, newPosition, callback, duration);
        }

        public virtual void KillTweens()
        {

        }

        public virtual void UpdateView()
        {

        }

        public virtual void Init()
        {

        }

        public Vector3 GetPosition()
        {
            var position = GridBuilder.map[point];
            return position;
        }

        public RectPoint GetArrowVector()
        {
            // Rounds z to whole quarter turns and wraps with % 4; e.g. 270° gives 3 (North), and
            // 360° rounds to 4, which wraps to 0 (West).
            var rot = Mathf.RoundToInt(transform.localEulerAngles.z / 90) % 4;
            return Vectors[rot];
        }

        public virtual void Rotate()
        {
            var euler = transform.localEulerAngles;
            // Each call turns 90° clockwise, so GetArrowVector steps West, North, East, South in
            // that order.
            euler.z -= 90;
            transform.localEulerAngles = euler;
        }

        public float GetAngle()
        {
            // The % 360 keeps the saved angle within one full turn for ToJson.
            var angle = transform.localEulerAngles.z % 360;
            return angle;
        }

        public JsonMapEntity ToJson()
        {
            return new JsonMapEntity
            {
                name = GetName(),
                position = new[] {point.X, point.Y},
                arrowAngle = GetAngle(),
            };
        }

        public string GetName()
        {
            // The class name with "Controller" removed, e.g. SimpleArrowController gives
            // "SimpleArrow"; JsonPuzzle matches entities by such names, such as "Finish".
            var name = GetType().Name.Replace("Controller", string.Empty);
            return name;
        }
    }
}
