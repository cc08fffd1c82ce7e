/*
 * Contract for visual effects on cats, guns, map entities and grid points. Several effects take an
 * Action callback, and Slide also takes a target position and duration.
 */
using System;
using Assets.Scripts.Grid;
using Gamelogic.Grids;
using UnityEngine;

namespace Assets.Scripts.Fx
{
    public interface IFxController
    {
        void Puff(CatController catController, Action callback);
        void Slide(MapEntity mapEntity, Vector3 newPosition, Action callback, float duration);
        void Boom(GunController gunController);
        void PutNewFinish(RectPoint prevPoint, RectPoint point, Action callback);
        void Disappear(MapEntity mapEntity);
        void HelmetFall(CatController catController, Action callback);
        void AddSleepy(RectPoint point);
    }
}
