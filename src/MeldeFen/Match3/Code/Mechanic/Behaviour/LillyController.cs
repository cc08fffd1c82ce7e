/*
 * Shows a lily pad's closed level on a sprite. After a move in which the level did not drop, it
 * raises level 1 to 2 and refreshes the parent cell's ArrowCellIntMechanic view.
 */
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using UnityEngine;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Code.Mechanic.Behaviour
{
    public class LillyController : MonoBehaviour
    {
        public tk2dSprite sprite;
        private int _closedLevel;
        private int _levelPops;
        private bool _isTriple;
        private static readonly string[] spriteNames =
                    {"UnfoldingLillyPad_3", "UnfoldingLillyPad_2", "UnfoldingLillyPad_1"};

        private static readonly string[] spriteNamesNoTriple =
                    {"LillyPad3", "UnfoldingLillyPad_3", "UnfoldingLillyPad_2"};
        /// <summary>
        /// Lowering the value counts a pop for the current move, and any value above 0 selects the
        /// triple table for good. The value indexes a three-name table, so it must be 0 to 2; for
        /// example, 2 selects UnfoldingLillyPad_1.
        /// </summary>
        public int ClosedLevel
        {
            get { return _closedLevel; }
            set
            {
                if (value < _closedLevel) _levelPops++;
                _closedLevel = value;
                if (_closedLevel > 0) _isTriple = true;
                var spr = _isTriple ? spriteNames : spriteNamesNoTriple;
                sprite.SetSprite(spr[_closedLevel]);
            }
        }

        private void OnEnable()
        {
            Singleton<M3Core>.Instance.MoveCompletedEvent += OnMoveCompleted;
        }

        private void OnDisable()
        {
            Singleton<M3Core>.Instance.MoveCompletedEvent -= OnMoveCompleted;
        }

        private void OnMoveCompleted(string arg)
        {
            if (_levelPops == 0 && ClosedLevel == 1)
            {
                ClosedLevel = 2;
                var arrow = transform.parent.GetComponent<CellController>().GetMechanic<ArrowCellIntMechanic>();
                arrow.UpdateView();
            }

            _levelPops = 0;
        }
    }
}
