/*
 * Moves a dog token cell by cell along a path to a bone token and counts the bone once it is
 * reached. Activate takes one step, and each finished step calls NextStep, which re-runs Activate
 * while the counter raised by Inc stays positive. An empty cell is walked into, a crate is popped
 * instead, and any other token is swapped with the dog.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class DogPathMechanicNode : MechanicNode<DogPathMechanicNode>, IActivatableMechanic
    {
        [PoolIt(Preload = 30)]
        public Transform[] Covers;

        [PoolIt]
        public DogTreatToken DogTreatToken;

        [PoolIt]
        public DogBoneToken DogBoneToken;

        public DogToken DogToken;

        RectPoint[] _path;

        /// <summary>
        /// Computed on first read and then reused; nothing in this class clears _path. It needs a
        /// DogToken and a DogBoneToken in core.tokens, and it treats only cells with PathCell above
        /// 0 as passable.
        /// </summary>
        public RectPoint[] Path
        {
            get
            {
                if (_path == null)
                {
                    var dog = (DogToken) Singleton<M3Core>.Instance.tokens.Values
                        .FirstOrDefault(token => token is DogToken);
                    var bone =
                        (DogBoneToken) Singleton<M3Core>.Instance.tokens.Values.FirstOrDefault(
                            token => token is DogBoneToken);
                    var path = Algorithms.AStar(Singleton<M3Core>.Instance.CellsRectGrid, dog.Point, bone.Point,
                        (p1, p2) => p1.DistanceFrom(p2),
                        cell => cell["PathCell"] > 0,
                        (p1, p2) => p1.DistanceFrom(p2));
                    _path = path.ToArray();
                }
                return _path;
            }
        }

        public void Activate()
        {
            var core = Singleton<M3Core>.Instance;
            var dogToken = (DogToken)core.tokens.Values.FirstOrDefault(token => token is DogToken);
            if (dogToken != null)
            {
                AbstractToken tokenB;
                var current = dogToken.Point;
                // If the dog is not on the path, IndexOf gives -1, so the next cell is Path[0]. At
                // the last entry, or with an empty path, the method returns without NextStep and
                // the counter stays as it is.
                var index = System.Array.IndexOf(Path, current);
                if (index >= Path.Length - 1) return;
                var next = Path[index + 1];
                core.tokens.TryGetValue(next, out tokenB);
                if (tokenB == null)
                {
                    // The model moves first, so the dog holds next at once while the tween catches
                    // up.
                    core.RemoveTokenFromModel(dogToken.Point);
                    core.AddTokenToModel(next, dogToken);
                    dogToken.transform.DOLocalMove(core.map[next], core.simulationDurationPerCell).OnComplete(NextStep);
                    return;
                }
                else
                {
                    // A crate blocks the step: it is locked and popped, the dog stays put, and
                    // NextStep runs when the pop finishes.
                    if (tokenB["Crate"] > 0)
                    {
                        var popContext = new M3Core.PopContext
                        {
                            tokens = core.Lock(new HashSet<AbstractToken> {tokenB}, "Lock")
                        };
                        core.PopTokens(
                            popContext).OnComplete(NextStep);
                        return;
                    }
                    else
                    {
                        Singleton<M3Core>.Instance.MarkAsMoving(dogToken, "dog swap");
                        ButterflyToken.SimplySwap(dogToken, tokenB, null, () =>
                        {
                            // Reaching the bone removes it and adds 1 to the DogBone target.
                            if (tokenB is DogBoneToken)
                            {
                                core.RemoveByPoint(tokenB.Point);
                                core.PuzzleValues.IncTarget(PuzzleTargetType.DogBone,
                                    MeldeFen.Match3.Token.TokenColor.All, 1);
                            }
                            Singleton<M3Core>.Instance.ClearMovingMark(dogToken, "dog stop");
                            NextStep();
                        },-1);
                        return;
                    }
                }
            }
            
        }

        /// <summary>
        /// Example: after two Inc calls and one Activate, the first step drops the count to 1 and
        /// starts another, and the second drops it to 0 and stops.
        /// </summary>
        private void NextStep()
        {
            _count--;
            if (_count > 0)
            {
                Activate();
            }
        }

        private int _count;

        /// <summary>
        /// This only raises the count; a first Activate call is still needed to start moving.
        /// </summary>
        public void Inc()
        {
            _count++;
        }
    }
}
