/*
 * Makes a token change colour after each completed move. On MoveCompletedEvent the component
 * queues itself in the core's ReadyToActivateTokens, and Activate then picks a weighted random new
 * colour. It crossfades the sprite over 0.5 seconds, plays the Flash clip and adds the token to
 * GoingToPopAttempt.
 */
using System.Linq;
using MeldeFen.Match3.Mechanic.Token;
using UnityEngine;
using MeldeFen.Match3.Token;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Code.Mechanic.Token;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Utils;
using DG.Tweening;
using Gamelogic.Grids;
using MeldeFen.Match3.Mechanic;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Code.Mechanic.Behaviour
{
    public class FlasherBehaviour : MonoBehaviour, IActivatableMechanic
    {
        public AudioClip Flash;
        public SimpleToken HostToken;

        private M3Core _core;
        public M3Core Core
        {
            get { return _core ?? (_core = Singleton<M3Core>.Instance); }
        }

        private void OnEnable()
        {
            Core.MoveCompletedEvent += OnMoveCompleted;
        }

        private void OnDisable()
        {
            Core.MoveCompletedEvent -= OnMoveCompleted;
        }

        private void OnMoveCompleted(string mmm)
        {
            Core.ReadyToActivateTokens.Add(this);
        }

        public void Activate()
        {
            var core = Core;
            RectPoint p = HostToken.Point;
            tk2dBaseSprite sprite = HostToken.sprite;
            AbstractToken token;
            core.tokens.TryGetValue(p, out token);
            // Stops when the board holds no token, or another token, at the host's point, and also
            // (below) when the Flasher value is 0 or less.
            if (token == null || !HostToken.Equals(token))
            {
                return;
            }

            if (HostToken["Flasher"] <= 0)
            {
                return;
            }

            // Candidates are the first core.colors entries of ColorList, weighted by
            // GetColorWeightForFlasher, which gives the current colour a weight of 0.
            TokenColor newColor = RandomUtils.Random(AbstractColorToken.ColorList.Take(core.colors), GetColorWeightForFlasher);
            var clone = Instantiate(sprite, sprite.transform.parent);
            clone.transform.position = sprite.transform.position;
            clone.DOFade(0, 0.5f).OnKill(() =>
            {
                Destroy(clone.gameObject);
            });
            // The clone fades out on top while the original, hidden and recoloured, fades in.
            // OnKill forces alpha 1, so a tween killed early still leaves the sprite visible.
            sprite.SetAlpha(0);
            HostToken.Color = newColor;
            sprite.DOFade(1, 0.5f).OnKill(() =>
            {
                sprite.SetAlpha(1);
            });
            core.SoundController.Play(Flash);
            core.GoingToPopAttempt.Add(HostToken);
        }

        private int GetColorWeightForFlasher(TokenColor color)
        {
            return color == HostToken.Color ? 0 : Singleton<M3Core>.Instance.GetColorWeight(color);
        }
    }
}
