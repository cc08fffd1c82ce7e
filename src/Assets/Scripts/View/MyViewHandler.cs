/*
 * Shared base for the game's view handlers. It offers static shortcuts to the save data, the
 * current puzzle and the level names, along with walkthrough bookkeeping and click-binding
 * tracking. The per-level walkthrough counter lives in the save's solutionOnLevels map, keyed by
 * level name; AddOneWalkthroughStep advances it and the Has* queries read it. Click handlers bound
 * through SetOnClick are remembered so UnbindAll can clear them.
 */
using MeldeFen.TK2DEasyBinding.MonoView;
using Assets.Scripts.Domain;
using System.Linq.Expressions;
using System.Collections.Generic;
using System;
using DG.Tweening;
using Gamelogic.Extensions;
using Assets.Scripts.View.Handler;
using State;
using UnityEngine;

namespace Assets.Scripts.View
{
    public abstract class MyViewHandler<T> : AbstractViewHandler<T> where T : MonoAchetype
    {
        /// <summary>
        /// Every expression bound through SetOnClick, in binding order.
        /// </summary>
        private List<Expression<Func<object>>> _onClickBindings = new List<Expression<Func<object>>>();

        protected static Dictionary<string, int> solutionOnLevels
        {
            get
            {
                return InputController.save.solutionOnLevels;
            }
        }

        protected static JsonSave save
        {
            get
            {
                return StateHolder.Instance.Save;
            }
        }

        protected static string levelName
        {
            get { return Settings.Instance.GetLevelName(); }
        }

        protected static string baseLevelName
        {
            get { return Settings.Instance.GetBaseLevelName(); }
        }

        protected static JsonPuzzle puzzle
        {
            get { return StateHolder.Instance.HopoverPuzzle; }
        }

        protected static void print(object obj)
        {
            Debug.Log(obj);
        }

        public virtual void Open()
        {
            OpenSelf();
        }

        public void AddOneWalkthroughStep()
        {
            if (!HasSolution)
            {
                // A level gets its counter entry on its first purchase, starting at 0.
                solutionOnLevels.Add(levelName, 0);
            }
            // The upper bound is the solution step count plus the not-jumping entities; e.g. 5
            // steps and 2 entities cap it at 7, so a purchase at 7 leaves 7.
            solutionOnLevels[levelName] = Mathf.Clamp(solutionOnLevels[levelName] + 1, 0, puzzle.solution.Count + Singleton<InputController>.Instance.GetNotJumpingMapEntities().Count);
            print("current solution state: " + solutionOnLevels[levelName]);

            Constants.UpdateHintsText();
            StateHolder.Instance.SaveGame();

            Analytics.GATracker.Instance.LogEvent(
                                    "In-Game Store", 
                                    "Purchase", 
                                    "HopoverWalkthroughStep", 
                                    1);

            // Level number padded to five digits, e.g. 42 becomes "00042".
            Analytics.GATracker.Instance.LogEvent("ItemsUsed", "HopoverWalkthroughStep", Settings.Instance.levelNumber.ToString("D5"), 1);
        }

        public bool HasSolutionAndAlreadyOpened
        {
            get
            {
                // True only once the counter exceeds the not-jumping entity count; e.g. with 2
                // entities, a counter of 3 or more.
                return HasSolution && solutionOnLevels[levelName] > Singleton<InputController>.Instance.GetNotJumpingMapEntities().Count;
            }
        }

        public bool HasSolution
        {
            get
            {
                return solutionOnLevels.ContainsKey(levelName);
            }
        }

        public bool HasSolutionOnStep(int stepNumber)
        {
            // The comparison is inclusive, so a counter of 3 satisfies any stepNumber up to 3.
            return HasSolution && solutionOnLevels[levelName] >= stepNumber;
        }

        public static void ShowWalkthrough()
        {
            var inputCont = Singleton<InputController>.Instance;
            inputCont.HighlightSolutionStep();
        }

        public static void DoKill(Transform win)
        {
            // Kills tweens on tk2d sprites and text meshes under the window; TextMeshPro children
            // are not touched.
            var sprites = win.GetComponentsInChildren<tk2dBaseSprite>();
            foreach (var s in sprites)
            {
                s.DOKill();
            }
            var texts = win.GetComponentsInChildren<tk2dTextMesh>();
            foreach (var t in texts)
            {
                t.DOKill();
            }
        }

        protected void SetOnClick(Expression<Func<object>> exp, Action action)
        {
            binding.SetOnClick(exp, action);
            _onClickBindings.Add(exp);
        }

        protected void UnbindAll()
        {
            foreach (var item in _onClickBindings)
            {
                binding.SetOnClick(item, null);
            }
        }

        protected Sequence ShowOpenAnimation(List<AnimationBundle> animationBundles, Action openCallback, float duration = 0.45f)
        {
            var sequence = DOTween.Sequence();
            foreach (var animationBundle in animationBundles)
            {
                // Duration is set before Tween() because each bundle reads it while building its
                // tween.
                animationBundle.Duration = duration;
                sequence.Join(animationBundle.Tween());
            }
            if (openCallback != null)
            {
                // Runs right after the tweens are built, not when they finish.
                openCallback();
            }

            // DOTween kills a finished sequence by default, so the bundle resets run on completion
            // as well as on an early kill.
            sequence.OnKill(() =>
            {
                foreach (var animationBundle in animationBundles)
                {
                    animationBundle.OnKill();
                }
            });

            return sequence;
        }
    }
}
