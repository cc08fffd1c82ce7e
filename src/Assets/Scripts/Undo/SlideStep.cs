using System;
using System.Collections.Generic;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using Assets.Scripts.Grid;
using Gamelogic.Grids;

namespace Assets.Scripts.Undo
{
    /// <summary>
    /// A slide on an arrow, kept the way back: Undo moves the piece from p1 to p2 and, when the
    /// slide used up a simple arrow, puts that arrow back on p2 turned by arrowAngle.
    /// </summary>
    public class SlideStep : IStep
    {
        public RectPoint p1;
        public RectPoint p2;
        public bool hasSimpleArrow;
        public float arrowAngle;

        private readonly List<Action> actions = new List<Action>();

        public void AddAction(Action action)
        {
            actions.Add(action);
        }

        public void Undo()
        {
            var entity = SimpleSingleton<EntitiesController>.Instance.GetByPoint(p1, MapLayer.Top, null);
            GridBuilder.Place(entity, p2);
            if (hasSimpleArrow)
            {
                GridBuilder.Spawn(new JsonMapEntity {name = "SimpleArrow", position = new[] {p2.X, p2.Y}, arrowAngle = arrowAngle});
            }
            for (var i = actions.Count - 1; i >= 0; i--)
            {
                actions[i]();
            }
        }
    }
}
