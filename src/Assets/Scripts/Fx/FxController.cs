using System;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Grid;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Fx
{
    /// <summary>
    /// The board's animations. Entities that leave the board are taken out of the game by the
    /// callers first; the effects play and then destroy them.
    /// </summary>
    public class FxController : IFxController
    {
        public void Puff(CatController catController, Action callback)
        {
            catController.KillTweens();
            catController.puff.Play();
            catController.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InQuad).OnComplete(() =>
            {
                Object.Destroy(catController.gameObject);
                callback();
            });
        }

        public void Slide(MapEntity mapEntity, Vector3 newPosition, Action callback, float duration)
        {
            mapEntity.transform.DOLocalMove(newPosition, duration).SetEase(Ease.OutQuad).OnComplete(callback);
        }

        public void Boom(GunController gunController)
        {
            gunController.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InQuad).OnComplete(() => Object.Destroy(gunController.gameObject));
        }

        /// <summary>
        /// Moves the finish from prevPoint to point, in the game and on screen.
        /// </summary>
        public void PutNewFinish(RectPoint prevPoint, RectPoint point, Action callback)
        {
            var finish = SimpleSingleton<EntitiesController>.Instance.GetByPoint(prevPoint, MapLayer.Fin, null);
            SimpleSingleton<EntitiesController>.Instance.MoveToOnlyPoint(point, finish);
            finish.transform.DOLocalMove(GridBuilder.GetLocalPosition(point, MapLayer.Fin), 0.5f).OnComplete(callback);
        }

        public void Disappear(MapEntity mapEntity)
        {
            mapEntity.transform.DOFadeTransform(0, 0.3f).OnComplete(() => Object.Destroy(mapEntity.gameObject));
        }

        /// <summary>
        /// The helmet (the cat's child "Helmet") drops a cell down and is gone.
        /// </summary>
        public void HelmetFall(CatController catController, Action callback)
        {
            var helmet = catController.transform.Find("Helmet");
            helmet.SetParent(catController.transform.parent);
            helmet.DOLocalMoveY(helmet.localPosition.y - GridBuilder.CellSize, 0.4f).SetEase(Ease.InQuad).OnComplete(() =>
            {
                Object.Destroy(helmet.gameObject);
                callback();
            });
        }

        /// <summary>
        /// The cat at the point closes its eyes and puts on the nightcap.
        /// </summary>
        public void AddSleepy(RectPoint point)
        {
            var cat = (CatController) SimpleSingleton<EntitiesController>.Instance.GetByPoint(point, MapLayer.Top, null);
            cat.Idle();
            cat.Pupils.gameObject.SetActive(false);
            var nightcap = Object.Instantiate(Singleton<Prefabs>.Instance.nightcap, cat.transform);
            nightcap.transform.localPosition = new Vector3(0, GridBuilder.CellSize / 4, -0.1f);
        }
    }
}
