/*
 * Implements a fixed gun token with two charges that shoots along its facing direction when
 * popped. A pop queues the gun for activation. Activate traces the line of fire with GetPoints,
 * pops those cells without affecting their neighbours and animates a projectile over the same
 * distance. It then spends a charge, and once charges reach zero it pops the gun itself. The
 * rotation picks one of four directions, shows the matching child sprite, and is saved to and
 * loaded from the level's JSON arguments.
 */
using System.Collections.Generic;
using Gamelogic.Grids;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Mechanic.Token;
using DG.Tweening;
using UnityEngine;

namespace MeldeFen.Match3.Code.Token
{
	public class GunToken : AbstractToken, IActivatableMechanic, IRotatable
	{
        public tk2dTextMesh ChargesText;
        private int _charges = 2;
        private int _rotation;
        private int _cachedVictimsCount;

        /// <summary>
        /// Order matters: index i is both the rotation value and the child whose sprite is shown
        /// for it.
        /// </summary>
        private readonly RectPoint[] _directions = new[]
        {
            RectPoint.South,
            RectPoint.East,
            RectPoint.North,
            RectPoint.West,
        };

        public override bool IsFixed
        {
            get { return true; }
        }

        public override bool IsInteractive
        {
            get { return false; }
        }

        public override void Clear()
        {
            base.Clear();
            _charges = 2;
            UpdateTextView();
            UpdateRotationView();
        }

        private void UpdateRotationView()
        {
            for (int i = 0; i < _directions.Length; i++)
            {
                transform.GetChild(i).gameObject.SetActive(i == _rotation);
            }
        }

        public override OrderedSet<RectPoint> SelectVictims()
        {
            return new OrderedSet<RectPoint>{Point};
        }

        public override bool CanDestroyStone
        {
            get { return true; }
        }

        /// <summary>
        /// Walks outward from the adjacent cell while that cell exists, is visible, and holds
        /// nothing, a loose non-bomb token or a moving token; locked bombs are passed over without
        /// being added. The walk stops at the first resting fixed token or bomb, which is also hit.
        /// Example: an empty cell, a movable token and then a fixed token give three points, with
        /// the fixed token last.
        /// </summary>
        private OrderedSet<RectPoint> GetPoints()
        {
            OrderedSet<RectPoint> result = new OrderedSet<RectPoint>();
            RectPoint direction = _directions[_rotation];

            RectPoint rectPoint = Point + direction;
            AbstractToken token;
            Core.tokens.TryGetValue(rectPoint, out token);
            while (!Core.IsNoCellOrHidden(rectPoint) && (token == null || (!token.IsFixed && !token.IsBomb) || token.IsMoving))
            {
                var bomb = token as AbstractBomb;
                bool bombIsNotLocked = bomb == null || !bomb.IsBombLocked;
                if ((token == null || bombIsNotLocked))
                {
                    result.Add(rectPoint);
                }
                rectPoint += direction;
                Core.tokens.TryGetValue(rectPoint, out token);
            }
            if (!Core.IsNoCellOrHidden(rectPoint) && token != null)
            {
                result.Add(rectPoint);
            }

            // Read by LaunchBulletTween, so the shot must be traced before the bullet is launched.
            _cachedVictimsCount = result.Count;

            return result;
        }

        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {
            if (IsFree)
            {
                set.Add(this);
            }
        }

        protected override void OnPop()
        {
            if (_charges > 0)
            {
                Core.ReadyToActivateTokens.Add(this);
            }
        }

        public override void Fade(float target, float duration, float delay = 0)
        {
            base.Fade(target, duration, delay);
            ChargesText.DOFade(target, duration).SetDelay(delay);
        }

        private void UpdateTextView()
        {
            ChargesText.text = _charges.ToString();
        }

        private void LaunchBulletTween()
        {
            float initZ = transform.localPosition.z;
            // Lifts the gun to the front during the shot; the projectile's kill callback restores
            // the saved depth.
            transform.SetLocalZ(-6f);

            var projectile = Core.Pool.Spawn(GunMechanicNode.Instance.Projectile);
            Vector3 initialPosition = transform.localPosition;
            initialPosition.z = -5f;
            projectile.localPosition = initialPosition;
            RectPoint direction = _directions[_rotation];
            // Example: with three victims the bullet travels three cell sides, and at a per-cell
            // simulation duration of 0.187 the flight takes 0.3 seconds.
            Vector3 finalPosition = initialPosition + new Vector3(direction.X, direction.Y, 0) * Core.Side * _cachedVictimsCount;

            projectile.DOLocalMove(finalPosition, 0.1f * _cachedVictimsCount * (Core.simulationDurationPerCell/0.187f)).SetEase(Ease.Linear).OnKill(() =>
            {
                Core.Pool.Despawn(projectile);
                transform.SetLocalZ(initZ);
            });
            Core.SoundController.Play(GunMechanicNode.Instance.GunShot);
        }

        public void Rotate()
        {
            _rotation = (_rotation + 1) % _directions.Length;
            UpdateRotationView();
        }

        public override bool CanBeRemovedByThisPop
        {
            // Keeps a charged gun on the board when it is popped; only an emptied gun can be
            // removed.
            get { return base.CanBeRemovedByThisPop && _charges <= 0; }
        }

        protected override void LoadArgsImpl(JsonArgs args)
        {
            if (args == null || args.ints.IsEmpty())
            {
                return;
            }
            _rotation = args.ints["rotation"];
            UpdateRotationView();
        }
        public override JsonArgs GetArgs()
        {
            JsonArgs args = base.GetArgs();
            args.ints.Add("rotation", _rotation);
            return args;
        }

        public void Activate()
        {
            // A negative charge count means the gun is spent. The first pop of a two-charge gun
            // fires and leaves 1; the second fires, reaches 0 and pops the gun itself.
            if (!IsFree || _charges < 0)
            {
                return;
            }
            if (_charges > 0)
            {
                OrderedSet<RectPoint> points = GetPoints();
                Core.PopTokens(new M3Core.PopContext
                {
                    host = this,
                    points = points,
                    tokens = Core.Lock(Core.GetBombReadyTokensByPoints(points), "Lock"),
                    affectNeighbours = false
                });
                LaunchBulletTween();
            }
            _charges--;
            UpdateTextView();
            if (_charges <= 0)
            {
                Core.PopTokens(new M3Core.PopContext { tokens = Core.Lock(new HashSet<AbstractToken> { this }, "Lock") });
            }
        }
    }
}
