using System;
using System.Collections.Generic;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Grid;
using Gamelogic.Grids;

namespace Assets.Scripts.Undo
{
    /// <summary>
    /// One move: a cat's jump from point1 to point2 and the slides on arrows that followed. Undo
    /// takes the slides back, last first, puts the cat back where it jumped from and runs the added
    /// actions, last first, which bring back what the jump removed.
    /// </summary>
    public class JumpStep : IStep
    {
        public RectPoint point1;
        public RectPoint point2;

        private readonly List<SlideStep> slides = new List<SlideStep>();
        private readonly List<Action> actions = new List<Action>();

        public void AddSlide(SlideStep slideStep)
        {
            slides.Add(slideStep);
        }

        public void AddAction(Action action)
        {
            actions.Add(action);
        }

        public void Undo()
        {
            for (var i = slides.Count - 1; i >= 0; i--)
            {
                slides[i].Undo();
            }
            var cat = SimpleSingleton<EntitiesController>.Instance.GetByPoint(point2, MapLayer.Top, null);
            GridBuilder.Place(cat, point1);
            for (var i = actions.Count - 1; i >= 0; i--)
            {
                actions[i]();
            }
        }
    }
}
