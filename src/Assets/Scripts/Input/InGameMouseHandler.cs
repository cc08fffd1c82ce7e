using System.Collections.Generic;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Grid;
using Assets.Scripts.Input;
using Assets.Scripts.Nodes;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Moves a cat by a drag (press on the cat, release on the landing cell) or by two taps (the cat,
    /// then the landing cell). While a cat is chosen, dots mark where it can land.
    /// </summary>
    public class InGameMouseHandler : IMouseHandler
    {
        /// <summary>
        /// False while a move plays; the board and the buttons that change it wait for it.
        /// </summary>
        public static bool canDoActions = true;

        private CatController selected;
        private readonly List<MoveAction> moves = new List<MoveAction>();
        private readonly List<Transform> dots = new List<Transform>();

        public void OnMouseDown(Vector3 worldPosition)
        {
            if (!canDoActions || InputController.Instance.IsSolved)
            {
                return;
            }
            var point = GridBuilder.GetPoint(worldPosition);
            var cat = SimpleSingleton<EntitiesController>.Instance.GetByPoint(point, MapLayer.Top, null) as CatController;
            if (cat != null && !(cat is FixedCatController))
            {
                Select(cat);
                return;
            }
            TryMove(point);
        }

        public void OnMouseMove(Vector3 worldPosition)
        {
        }

        public void OnMouseUp(Vector3 worldPosition)
        {
            if (selected != null && GridBuilder.GetPoint(worldPosition) != selected.point)
            {
                TryMove(GridBuilder.GetPoint(worldPosition));
            }
        }

        public void Update()
        {
        }

        public void Clear()
        {
            if (selected != null)
            {
                selected.UnSqueeze();
            }
            selected = null;
            moves.Clear();
            foreach (var dot in dots)
            {
                Object.Destroy(dot.gameObject);
            }
            dots.Clear();
        }

        private void Select(CatController cat)
        {
            Clear();
            selected = cat;
            cat.FillPossibleMoves(GridBuilder.grid, moves);
            cat.Squeeze();
            foreach (var move in moves)
            {
                var dot = Object.Instantiate(Singleton<Prefabs>.Instance.dot, GridBuilder.root).transform;
                dot.localPosition = GridBuilder.GetLocalPosition(move.point2, MapLayer.HintOverlay);
                dots.Add(dot);
            }
        }

        /// <summary>
        /// Plays the chosen cat's move to the point, if it has one; any other point drops the choice.
        /// </summary>
        private void TryMove(RectPoint point)
        {
            var move = selected == null ? null : new MoveAction {point1 = selected.point, point2 = point};
            var possible = move != null && moves.Contains(move);
            Clear();
            if (possible)
            {
                InputController.Instance.Jump(move);
            }
        }
    }
}
