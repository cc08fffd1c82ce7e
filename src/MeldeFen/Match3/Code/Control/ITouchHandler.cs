/*
 * Reversible token actions with Do and Undo, and touch handling on grid points, where down and up
 * also carry a position.
 */
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Control
{
    public interface ITokenAction
    {
        void Do();
        void Undo();
    }
    
    public interface ITouchHandler
    {
        void OnDrag(RectPoint point);
        void OnUp(RectPoint point, Vector3 position);
        void OnDown(RectPoint point, Vector3 position);
    }
}
