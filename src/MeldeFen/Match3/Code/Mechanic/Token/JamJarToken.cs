/*
 * Jam jar target that starts empty and is filled with the colour of a token that pops next to it;
 * it is collected by a later pop. Color All means empty and shows the neutral sprite, and any
 * other colour shows that colour's sprite. OnNeighbourPop records the neighbour and OnPop copies
 * its colour while the jar is empty. CanBeRemovedByThisPop then decides which later pops break the
 * filled jar, and the pop tween counts the target and flies the sprite away.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using JetBrains.Annotations;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    [UsedImplicitly]
    public class JamJarToken : AbstractToken
        ,ICollectableMechanic, ICanUpdateTarget
    {
        TokenColor _color;

        public PuzzleTargetType PuzzleTargetType {
            get { return PuzzleTargetType.JamJar; } 
        }

        public TokenColor Color {
            get { return _color; }
            set
            {
                // _color is written before UpdateSprite because the sprite choice reads IsFilled
                // through Color.
                _color = value;
                UpdateSprite();
            }
        }

        private void UpdateSprite()
        {
            if (!IsFilled)
            {
                sprite.SetSprite("ColorChanger2_Neutral");
                return;
            }

            sprite.SetSprite("ColorChanger2_" + Color);
        }

		private AbstractToken _token;

		protected override void OnNeighbourPop(AbstractToken token, System.Collections.Generic.HashSet<AbstractToken> set)
        {
            // A jar that is not free ignores neighbouring pops entirely.
            if (!IsFree)
            {
                return;
            }

            _token = token;
            set.Add(this);
        }

		protected override void OnPop() {
			// A filled jar returns here before clearing _token, so the last neighbour stays
			// recorded for CanBeRemovedByThisPop.
			if ( IsFilled ) {
				return;
			}
			if ( _token == null ) {
				return;
			}
			Color = _token.Color;
			_token = null;
		}

		protected override void PlayPopTween(
			bool isCreatesBomb,
			Transform tr,
			float baseDuration,
			PuzzleTargetInst collectableTarget
		)
        {
            // The target is counted and the jar removed from the model before the animation
            // starts, not when it finishes.
            Core.PuzzleValues.IncTarget(PuzzleTargetType, TokenColor.All);

            RemoveFromModelByPop();

            Core.SoundController.Play(CellMechanicNode.Instance.SavedBlackieSound);

            sprite.transform.SetLocalRotationZ(-70);

            FlightTweens.DOSimpleBezierPath(tr, Core.GetFlightTarget(PuzzleTargetType, TokenColor.All))
                .setOnComplete(() =>
                {
                    // The rotation is undone before despawning so the pooled sprite comes back
                    // upright.
                    sprite.transform.SetLocalRotationZ(0);
                    Core.Pool.Despawn(tr);
                });
        }

        public override bool CanBeRemovedByThisPop
        {
            get
            {
                // Needs a filled jar plus one of the following: the recorded neighbour matches the
                // jar's colour, a normal bomb, a rainbow host with the same colour, a smart
                // rocket, a pickaxe or a double rainbow. For a red jar, a red neighbour's pop
                // breaks it and a blue one's does not.
                return IsFilled && ((_token != null && (_token.Color == Color)) ||
                       (popContext.host != null && popContext.host.IsNormalBomb) ||
                       (popContext.host != null && popContext.host is RainbowToken 
					   && popContext.Color == Color) || popContext.bySmartRocket || popContext.byPickaxe
                       || popContext.isDoubleRainbow
                       );
            }
        }

        public bool IsFilled {
            get { return Color != TokenColor.All; } 
        }

        public override void Clear()
        {
            base.Clear();
            // Resetting to All empties the jar and brings back the neutral sprite.
            Color = TokenColor.All;
        }

        public void UpdateTarget()
        {
            M3EditorUtils.UpdateTarget(PuzzleTargetType, true, true, false);
        }

        public bool CanChangeCollectableNumber
        {
            get { return false; }
        }
    }
}
