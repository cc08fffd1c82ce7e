/*
 * Places pre-level booster tokens by replacing randomly chosen board tokens and flying the
 * replacements in from below. The constructor stores the chosen booster keys. AddBoosters maps
 * each known key to one or more token names, and spends that booster through the UI only if at
 * least one token was placed. The static AddBooster does the placement and animation, returning 1
 * on success or 0 when the core offers no position.
 */
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using UnityEngine;

namespace MeldeFen.Match3.Code {
    public class M3StartBoosters {

        private readonly List<string> _boosters = new List<string>();

        public M3StartBoosters(IEnumerable<string> boosters) {
            _boosters.AddRange(boosters);
        }

        public void AddBoosters() {
            var rainbowSound = ClassicM3MechanicNode.Instance.AddRainbowSound;
            var boosterSound = CellMechanicNode.Instance.StartBoosterAppear;

            SpendBoosterByKey("Rainbow", new[] { "RainbowToken" }, new[] { rainbowSound });
            // Each BombMatch5 is placed by its own call, so one can fail while the other succeeds.
            SpendBoosterByKey("Bombs", new[] { "BombMatch5", "BombMatch5" }, new[] { boosterSound, boosterSound });
            SpendBoosterByKey("RainbowBomb", new[] { "RainbowToken", "BombMatch6" }, new[] { rainbowSound, boosterSound });
        }

        private void SpendBoosterByKey(string boosterKey, IList<string> tokens, IList<AudioClip> boosterSound) {
            var m3 = M3Core.Instance;
            if (!_boosters.Contains(boosterKey)) {
                return;
            }
            var add = 0;
            for (var j = 0; j < tokens.Count; j++) {
                // Every call here passes false for mustHaveInteractiveNeighbours, where the
                // method's default is true.
                add += AddBooster(tokens[j], boosterSound[j], false);
            }
            if (add <= 0) {
                return;
            }
            m3.UIController.SpendByKey(boosterKey);
        }

        public void AddBooster(string key) {
            var tokenColor = key.Equals("Bomb5")
                ? "BombMatch5" :
                key.Equals("Bomb6")
                    ? "BombMatch6"
                    : null;
            AddBooster(tokenColor, CellMechanicNode.Instance.StartBoosterAppear, false);
        }

        public void AddBoosterByName(string tokenName) {
            AddBooster(tokenName, CellMechanicNode.Instance.StartBoosterAppear, false);
        }

        public static int AddBooster(string tokenName, AudioClip audioClip, bool mustHaveInteractiveNeighbours = true) {
            var core = M3Core.Instance;
            var tokens = core.GetTokensForBonusPosition(mustHaveInteractiveNeighbours);
            if (tokens.Count == 0) {
                Debug.Log("No more space for booster: " + tokenName);
                return 0;
            }
            // Unity's integer Random.Range excludes its upper bound, so the index stays inside
            // tokens.
            var removeToken = tokens[Random.Range(0, tokens.Count)];
            core.RemoveTokenFromModel(removeToken.Point);
            // The old token leaves the model first, so the new one can take its point; the old
            // object is despawned only from the tween's OnKill.
            var newToken = core.AddByPoint(removeToken.Point, M3Prefabs.Instance.GetTokenByName(tokenName));
            var bomb = newToken as AbstractBomb;
            if (bomb != null) {
                bomb.StopTweens();
            }
            var newTransform = newToken.transform;
            var p = newTransform.position;
            var localPos = newTransform.localPosition;
            // The new token starts far below its slot in local space, then flies back to its saved
            // world position p.
            localPos.y = -1160f;
            newTransform.localPosition = localPos;
            var completeSequence = DOTween.Sequence();
            var balloonTween = FlightTweens.DOBalloonPath(newTransform, p, 7.5f);
            // On arrival the sound plays and rotation and scale are reset; a bomb is cleared,
            // while any other token is queued in GoingToPopAttempt.
            balloonTween.OnComplete(() => {
                core.SoundController.Play(audioClip);
                newTransform.ResetLocalRotation();
                newTransform.ResetScale();
                if (bomb != null) {
                    bomb.Clear();
                }
                else {
                    core.GoingToPopAttempt.Add(newToken);
                }
            }).OnKill(() => {
                // Gives the new token the replaced token's z, then returns the replaced token to
                // the pool.
                newTransform.SetZ(removeToken.transform.localPosition.z);
                core.Pool.Despawn(removeToken.transform);
            });
            var scaleTween = BugsJarToken.GetScaleSeq(newToken.sprite, balloonTween);
            completeSequence.Append(balloonTween);
            // Join runs the scale tween alongside the flight, not after it.
            completeSequence.Join(scaleTween);
            return 1;
        }
    }
}
