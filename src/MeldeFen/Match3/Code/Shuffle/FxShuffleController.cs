using System.Collections.Generic;
using Assets.MeldeFen.Common.Utils;
using MeldeFen.Match3.Code.Token;
using DG.Tweening;
using UnityEngine;

namespace MeldeFen.Match3.Code.Shuffle
{
    /// <summary>
    /// Shuffle of a board with no move left, shown to the player: the shuffled tokens gather at the
    /// board's centre and fly out to their new cells. They count as moving until they land.
    /// </summary>
    public class FxShuffleController : SimpleSingleton<FxShuffleController>, IShuffleController
    {
        private const float GatherDuration = 0.35f;
        private const float ScatterDuration = 0.45f;

        private readonly List<AbstractToken> _tokens = new List<AbstractToken>();

        private Sequence _sequence;

        /// <summary>
        /// A shuffle still flying is finished at once, so its tokens are in place before the next
        /// one starts.
        /// </summary>
        public void OnShuffleStart()
        {
            Clear();
        }

        public void MoveToken(AbstractToken freeToken)
        {
            if (_tokens.Contains(freeToken))
            {
                return;
            }
            M3Core.Instance.MarkAsMoving(freeToken, "FxShuffle");
            _tokens.Add(freeToken);
        }

        /// <summary>
        /// Builds the flight of the tokens given since the start; a shuffle that moved no token
        /// only recoloured, and shows nothing.
        /// </summary>
        public void OnShuffleComplete()
        {
            if (_tokens.Count == 0)
            {
                return;
            }
            var core = M3Core.Instance;
            var tokens = new List<AbstractToken>(_tokens);
            _tokens.Clear();

            var centre = Vector3.zero;
            foreach (var token in tokens)
            {
                centre += core.map[token.Point];
            }
            centre /= tokens.Count;

            var seq = DOTween.Sequence();
            foreach (var token in tokens)
            {
                var tr = token.transform;
                var target = core.map[token.Point];
                var tokenSeq = DOTween.Sequence();
                tokenSeq.Append(tr.DOLocalMove(new Vector3(centre.x, centre.y, tr.localPosition.z), GatherDuration).SetEase(Ease.InQuad));
                tokenSeq.Append(tr.DOLocalMove(target, ScatterDuration).SetEase(Ease.OutQuad));
                seq.Join(tokenSeq);
            }
            // On completion or on Clear the tokens stand on their cells and stop counting as moving.
            seq.OnKill(() =>
            {
                foreach (var token in tokens)
                {
                    token.transform.localPosition = core.map[token.Point];
                    core.ClearMovingMark(token, "FxShuffle");
                }
                _sequence = null;
            });
            _sequence = seq;
        }

        public void Clear()
        {
            foreach (var token in _tokens)
            {
                M3Core.Instance.ClearMovingMark(token, "FxShuffle");
            }
            _tokens.Clear();
            if (_sequence != null)
            {
                _sequence.Kill(true);
            }
        }
    }
}
