/*
 * Base for fixed, non-interactive tokens that hold a count shown as "count/max" and tracked as a
 * Bugs target. A pop while the token is free lowers the count and adds one to Core.Collectables
 * under the subclass's Key. When one count is left, that pop removes the token. Level data stores
 * the maximum under "bugsCount". The editor shift actions change it and refresh the target through
 * M3EditorUtils.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using DG.Tweening;
using Gamelogic.Extensions.Algorithms;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
    public abstract class AbstractBarrelToken : AbstractToken, ICollectableMechanic, ICanUpdateTarget
    {
        public tk2dTextMesh CountText;
        public int InitCount;

        public abstract string Key { get; }
        public PuzzleTargetType PuzzleTargetType => PuzzleTargetType.Bugs;
        public override bool IsFixed => true;
        public override bool IsInteractive => false;
        /// <summary>
        /// The pop that consumes the last count is the one allowed to remove the token; a blocked
        /// token is never removed this way.
        /// </summary>
        public override bool CanBeRemovedByThisPop => Count <= 1 && IsFree;

        private int _maxCount;
        private int _count;

        /// <summary>
        /// Every assignment refreshes CountText, so Count must only be set once CountText is
        /// assigned.
        /// </summary>
        private int Count
        {
            get => _count;
            set
            {
                _count = value;
                UpdateTextView();
            }
        }

        public int MaxCount
        {
            get
            {
                // A zero backing value falls back to InitCount, so setting MaxCount to 0 makes the
                // next read return InitCount.
                if (_maxCount == 0) _maxCount = InitCount;
                return _maxCount;
            }
            private set
            {
                _maxCount = value;
                UpdateTextView();
            }
        }

        public override void Clear()
        {
            base.Clear();
            // After base.Clear, the token starts again at its full count.
            Count = MaxCount;
        }

        protected override void OnNeighbourPop(AbstractToken token, HashSet<AbstractToken> set)
        {
            // A neighbour's pop pulls this token into the same pop set, but only while it is free.
            if (IsFree) set.Add(this);
        }

        protected override void OnPop()
        {
            // Once the count reaches zero, further pops neither lower it nor add collectables.
            if (Count <= 0) return;
            Count--;
            print("ADD COINS");
            Core.Collectables.TryGetValue(Key, out var v);
            // TryGetValue yields 0 for a missing key, so the first pop stores 1 and later pops add
            // 1 each.
            Core.Collectables[Key] = v +1;

        }

        public override void OnShiftPlus()
        {
            // Keeps MaxCount at least 1, then clamps Count into [1, MaxCount]: a max of 3 with
            // count 3 becomes 4 with count 3.
            MaxCount = Mathf.Clamp(MaxCount + 1, 1, int.MaxValue);
            Count = Mathf.Clamp(Count, 1, MaxCount);
            UpdateTarget();
        }

        public override void OnShiftMinus()
        {
            // Shrinking from max 3 and count 3 gives max 2 and count 2; max never drops below 1.
            MaxCount = Mathf.Clamp(MaxCount - 1, 1, int.MaxValue);
            Count = Mathf.Clamp(Count, 1, MaxCount);
            UpdateTarget();
        }

        private void UpdateTextView()
        {
            CountText.text = Count + "/" + MaxCount;
        }

        public void UpdateTarget()
        {
            M3EditorUtils.UpdateTarget(PuzzleTargetType, true, true, false);
        }

        public bool CanChangeCollectableNumber => false;
        protected override void LoadArgsImpl(JsonArgs args)
        {
            // Null args or an empty ints table keep the current counts; otherwise "bugsCount" is
            // read and Count starts full.
            if (args == null || args.ints.IsEmpty()) return;
            MaxCount = args.ints["bugsCount"];
            Count = MaxCount;
        }

        public override JsonArgs GetArgs()
        {
            var args = base.GetArgs();
            // Writes the same "bugsCount" key that LoadArgsImpl reads, so saved tokens load with
            // their maximum.
            args.ints.Add("bugsCount", MaxCount);
            return args;
        }

        /// <summary>
        /// Spawns a pooled Bug at the token's x and y with z set to -15, flies it with
        /// FlightTweens, pulses its scale alongside, and despawns it when the flight tween is
        /// killed.
        /// </summary>
        private void BugFlight()
        {
            var s = DOTween.Sequence();
            var z = new Vector3(0, 0, -15);
            var tr = Core.Pool.Spawn(AbstractMechanicNode<BugsMechanicNode>.Instance.Bug);
            var pos = transform.position;
            pos.z = z.z;
            tr.position = pos;
            var bodReturnTween = FlightTweens.DOBugFlight(tr, z).OnKill(() => Core.Pool.Despawn(tr));
            s.Append(bodReturnTween);
            var bs = GetScaleSeq(tr.GetComponent<tk2dSprite>(), bodReturnTween);
            s.Join(bs);
        }

        /// <summary>
        /// Scales the sprite to 1.5 over half the given tween's duration, then to 1 over the other
        /// half: a 2 s flight gives 1 s up and 1 s down. The original scale is restored only when
        /// the sequence is killed.
        /// </summary>
        public static Sequence GetScaleSeq(tk2dBaseSprite sprite, Tween balloonTweener)
        {
            var initScale = sprite.scale;
            var returnPathSeq = DOTween.Sequence();
            returnPathSeq.Append(
                sprite.DOScale(new Vector3(1.5f, 1.5f, 1), balloonTweener.Duration() / 2).SetEase(
                    Ease.InFlash));
            returnPathSeq.Append(
                sprite.DOScale(Vector3.one, balloonTweener.Duration() / 2).SetEase(
                    Ease.OutFlash));
            returnPathSeq.OnKill(() => sprite.scale = initScale);
            return returnPathSeq;
        }
    }
}
