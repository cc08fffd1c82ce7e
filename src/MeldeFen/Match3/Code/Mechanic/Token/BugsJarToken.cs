/*
 * Implements a fixed jar holding bugs that counts down as neighbouring pops hit it. Each pop takes
 * one bug: it bounces the cork, decrements Count, adds one to the Bugs puzzle target and flies a
 * pooled bug sprite to that target. Count and IntValue both refresh the "count/total" text and the
 * slider. The total is stored in level args under "bugsCount", and Clear refills Count to it.
 */
using System;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using MeldeFen.TK2DEasyBinding;
using Gamelogic.Extensions.Algorithms;
using DG.Tweening;
using UnityEngine;
using TMPro;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public class BugsJarToken : AbstractToken, ICollectableMechanic, ICanUpdateTarget, ICanChangeLevelMechanic, IHaveExplicitMinValue
    {
        /// <summary>
        /// Total bugs, default 10; the editor and level args set it through IntValue.
        /// </summary>
        private int _intValue = 10;
        private int _count;
        public TextMeshPro CountText;
        public SliderTk2D Slider;
        public tk2dSprite Cork;
        private Vector3 _corkInitPos;
        private Sequence _corkSeq;

        private void Awake()
        {
            _corkInitPos = Cork.transform.localPosition;
        }

        public PuzzleTargetType PuzzleTargetType => PuzzleTargetType.Bugs;

        public override bool IsFixed
        {
            get { return true; }
        }

        public override bool IsInteractive
        {
            get { return false; }
        }

        public override bool CanBeRemovedByThisPop
        {
            // Removable only by the pop that takes the last bug (Count 1 or less), and only while
            // free.
            get { return Count <= 1 && IsFree; }
        }

        private int Count
        {
            get { return _count; }
            set
            {
                _count = value;
                UpdateTextView();
            }
        }
        
        public int IntValue
        {
            get { return _intValue; }
            set
            {
                _intValue = value;
                // Count is pulled into 1..IntValue. Example: lowering IntValue to 4 with Count 7
                // gives 4; Count 0 becomes 1.
                Count = Mathf.Clamp(Count, 1, IntValue);
                UpdateTextView();
            }
        }

        public int ValuesLimit
        {
            get { return int.MaxValue; }
        }

        public override void Clear()
        {
            base.Clear();
            Count = IntValue;
        }

        protected override void OnNeighbourPop(AbstractToken token, System.Collections.Generic.HashSet<AbstractToken> set)
        {
            if (IsFree)
            {
                set.Add(this);
            }
        }

        protected override void OnPop()
        {
            // An empty jar ignores further pops, so the target gets no extra credit.
            if (Count <= 0)
            {
                return;
            }
            CorkPop();

            Count--;
            Core.PuzzleValues.IncTarget(PuzzleTargetType, TokenColor.All, 1);
            BugFlight();
        }

        private void CorkPop()
        {
            if (Cork == null)
            {
                return;
            }

            // A running cork tween is killed first; its OnKill snaps the cork back before the new
            // one starts.
            if (_corkSeq != null)
            {
                _corkSeq.Kill();
            }
            _corkSeq = DOTween.Sequence();
            // Also runs when the finished sequence is auto-killed, so the cork ends at rest and
            // the field is cleared.
            _corkSeq.OnKill(() =>
            {
                Cork.transform.localPosition = _corkInitPos;
                _corkSeq = null;
            });
            // Cork rises 35 units and moves -5 in z over 0.45 s, then returns over another 0.45 s.
            var duration = .45f;
            _corkSeq.Append(
                Cork.transform.DOLocalMove(_corkInitPos + new Vector3(0, 35, -5), duration).SetEase(Ease.OutElastic)
            );
            _corkSeq.Append(
                Cork.transform.DOLocalMove(_corkInitPos, duration).SetEase(Ease.InElastic)
            );
        }

        private void UpdateTextView()
        {
            CountText.text = Count + "/" + IntValue;
            // Example: Count 3 of 10 shows "3/10" with the slider at 0.3.
            Slider.Progress = (float)Count / IntValue;
        }

        public void UpdateTarget()
        {
            M3EditorUtils.UpdateTarget(PuzzleTargetType, allowAddNew: true, allowRemove: true, canChangeCollectableNumber: false);
        }

        public bool CanChangeCollectableNumber => false;

        protected override void LoadArgsImpl(Assets.Scripts.Json.JsonArgs args)
        {
            // Missing or empty int args leave the current values unchanged.
            if (args == null || args.ints.IsEmpty())
            {
                return;
            }

            IntValue = args.ints["bugsCount"];
            Count = IntValue;
        }

        public override Assets.Scripts.Json.JsonArgs GetArgs()
        {
            var args = base.GetArgs();
            args.ints.Add("bugsCount", IntValue);
            return args;
        }

        private void BugFlight()
        {
            var seq = DOTween.Sequence();
            var target = Core.GetFlightTarget(PuzzleTargetType);
            var bug = Core.Pool.Spawn(BugsMechanicNode.Instance.Bug);
            var targetPos = transform.position;
            // Bug starts at the jar's position but at the target's z.
            targetPos.z = target.z;
            bug.position = targetPos;
            Core.SoundController.Play(BugsMechanicNode.Instance.LidRemovalSound);

            // Killing the flight returns the bug to the pool.
            var tweener = FlightTweens.DOBugFlight(bug, target)
                .OnKill(() => Core.Pool.Despawn(bug));
            seq.Append(tweener);

            var scaleSeq = GetScaleSeq(bug.GetComponent<tk2dSprite>(), tweener);
            seq.Join(scaleSeq);
        }

        /// <summary>
        /// Scales the sprite to 1.5 over the first half of the given tween's duration and back to 1
        /// over the second half, and restores the starting scale if killed. Example: a 0.8 s flight
        /// gives two 0.4 s phases.
        /// </summary>
        public static Sequence GetScaleSeq(tk2dBaseSprite sprite, Tween balloonTweener)
        {
            var initScale = sprite.scale;
            var s = DOTween.Sequence();
            const float k = 1.5f;
            s.Append(
                sprite.DOScale(new Vector3(k, k, 1), balloonTweener.Duration() / 2)
                .SetEase(Ease.InFlash)
            );
            s.Append(
                sprite.DOScale(Vector3.one, balloonTweener.Duration() / 2)
                    .SetEase(Ease.OutFlash)
            );
            s.OnKill(() => sprite.scale = initScale);
            return s;
        }

        /// <summary>
        /// Lowest bug total reported for editing.
        /// </summary>
        public int MinValue => 1;
    }
}
