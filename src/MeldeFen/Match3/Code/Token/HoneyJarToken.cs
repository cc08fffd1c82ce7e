/*
 * Implements a honey jar that cracks when any neighbour pops and leaves honey behind. OnPop plays
 * the crack effects and records the pop. When the token is later removed from the model, a honey
 * token is created on the same point, the visuals on and around it are refreshed, and it is
 * flagged as just released from a jar. The recorded pop keeps honey from appearing when the jar
 * leaves the model without having been popped.
 */
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using MeldeFen.Match3.Mechanic.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Token
{
    public class HoneyJarToken : AbstractToken, ICollectableMechanic, ICanUpdateTarget
    {
        private bool _poppped;
        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {
            set.Add(this);
        }

        private void OnEnable()
        {
            OnRemovedFromModelEvent += OnRemove;
        }

        private void OnDisable()
        {
            OnRemovedFromModelEvent -= OnRemove;
        }

        public void UpdateTarget()
        {
            M3EditorUtils.UpdateTarget(PuzzleTargetType, false, true, false);
        }

        public PuzzleTargetType PuzzleTargetType
        {
            get { return PuzzleTargetType.Honey; }
        }

        public bool CanChangeCollectableNumber
        {
            get { return false; }
        }

        protected override void OnPop()
        {
            Core.SoundController.Play(ConeMechanicNode.Instance.CrackSound);
            ShowDebrisTween(GooMechanicNode.Instance.Debris);
            _poppped = true;
        }

        private void OnRemove()
        {
            if (!_poppped)
            {
                return;
            }
            HoneyToken honeyToken = Core.AddByPoint<HoneyToken>(Point);
            honeyToken.OnVisualPositionChangedEvent(true, true, null);
            honeyToken.justFromJar = true;
        }

        public override void Clear()
        {
            base.Clear();
            // Reset so that a reused jar starts unpopped.
            _poppped = false;
        }

    }
}
