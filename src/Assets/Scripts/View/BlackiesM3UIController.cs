/*
 * Implements the match-3 board's UI callbacks for this game mode by sending board events to view
 * handlers, bindings and DOTween animations. Board state is read from the M3Core singleton. Coins,
 * hints, pickaxes and the piggy bank value are written into the save and persisted through
 * StateHolder. Several callbacks have empty bodies. Reward and piggy-bank flows hand the final
 * steps to animation callbacks, so FinalizePiggy reaches the win screen only after its hints
 * emission finishes. The Steps label is shared: it shows moves left in normal levels and the clock
 * in timed ones.
 */
using System;
using System.Collections.Generic;
using Assets.MeldeFen.Common.Utils;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Domain;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using Assets.Scripts.View.VictoryViewBehaviour;
using Assets.TK2DEasyBinding.Core;
using DG.Tweening;
using UnityEngine;
using MeldeFen.Match3;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Mechanic;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Puzzle;
using MeldeFen.Match3.Token;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using State;
using UnityEngine.Purchasing;

namespace Assets.Scripts.View
{
    public class BlackiesM3UIController : IM3UIController
    {
        /// <summary>
        /// Maps each target type to a text key, with several collection-style types sharing
        /// "collect_n".
        /// </summary>
        public static Dictionary<PuzzleTargetType, string> StartTextTemplates = new Dictionary
            <PuzzleTargetType, string>
        {
            {PuzzleTargetType.Blackies, "save_n_blackies"},
            {PuzzleTargetType.Tiles, "collect_n_golds"},
            {PuzzleTargetType.Nuts, "collect_n_gold_nuggets"},
            {PuzzleTargetType.Eggs, "save_n_eggs"},
            {PuzzleTargetType.CollectTokens, "collect_n"},
            {PuzzleTargetType.Cones, "collect_n"},
            {PuzzleTargetType.Treasures, "collect_n"},
            {PuzzleTargetType.Butterfly, "collect_n"},
            {PuzzleTargetType.Honey, "remove_n"},
        
        };

        /// <summary>
        /// Text keys for the plural genitive name of each of the five token colors.
        /// </summary>
        public static Dictionary<TokenColor, string> ColorsPluralsGenetive = new Dictionary<TokenColor, string>
        {
            {TokenColor.Red, "color_plural_genetive_red"},
            {TokenColor.Yellow, "color_plural_genetive_yellow"},
            {TokenColor.Green, "color_plural_genetive_green"},
            {TokenColor.Blue, "color_plural_genetive_blue"},
            {TokenColor.Purple, "color_plural_genetive_purple"}
        };

        /// <summary>
        /// Out-of-moves summary keys per target type: saved, collected or left, with Honey reported
        /// by what is left.
        /// </summary>
        public static Dictionary<PuzzleTargetType, string> OutOfMovesTextTemplates = new Dictionary<PuzzleTargetType, string>
        {
            {PuzzleTargetType.Blackies, "saved_n"},
            {PuzzleTargetType.Eggs, "saved_n"},
            {PuzzleTargetType.Tiles, "collected_n"},
            {PuzzleTargetType.Nuts, "collected_n"},
            {PuzzleTargetType.CollectTokens, "collected_n"},
            {PuzzleTargetType.Cones, "collected_n"},
            {PuzzleTargetType.Treasures, "collected_n"},
            {PuzzleTargetType.Butterfly, "collected_n"},
            {PuzzleTargetType.Honey, "left_n"},
        };

        /// <summary>
        /// Mode behaviour passed in by the caller, used here only by OnWin.
        /// </summary>
        private readonly M3StartViewHandler.IM3StartBehaviour behaviour;

        public BlackiesM3UIController(M3StartViewHandler.IM3StartBehaviour behaviour)
        {
            this.behaviour = behaviour;
        }
        
        /// <summary>
        /// True exactly when the cell chooser's handler is visible; OpenPopView uses this to
        /// toggle.
        /// </summary>
        public bool IsPopViewOpen { 
            get { return Views.Get<M3ChooseCellViewHandler>().IsVisible; }
        }
        public bool IsGloveViewOpen { get { return false; } }

        /// <summary>
        /// Hot keys are honoured only when running inside the Unity editor.
        /// </summary>
        public bool CanListenHotKeys
        {
            get { return Application.isEditor; }
        }

        public void SetLevelText(string puzzleName)
        {
        }

        public void SetRainbowValue(int currentRainbowValue, int maxRainbowValue)
        {
            var bar = EasyBinding.Instance
                .GameObject(() => M3BoardView.Rainbow)
                .GetComponent<tk2dUIProgressBar>();

            // Cast to float so the ratio is fractional: 3 of 12 gives 0.25, where integer division
            // would give 0.
            var endValue = currentRainbowValue / (float)maxRainbowValue;

            // Tweens the bar from its current value to the new ratio over one second instead of
            // jumping.
            DOTween.To(() => bar.Value, value => bar.Value = value, endValue, 1);
        }

        public void SetSteps(int currentStep, int maxSteps)
        {
            // In timed levels the Steps label holds the clock written by UpdateTimeView, so move
            // counts are not written over it.
            if (Singleton<M3Core>.Instance.maxTime > 0)
            {
                return;
            }

            // Shows moves remaining, e.g. current step 7 of max 20 displays "13".
            EasyBinding.Instance.SetText(() => M3BoardView.Steps, (maxSteps - currentStep).ToString());
        }

        public void SetTargetText(List<PuzzleTargetInst> targets, PuzzleValues values)
        {
            Singleton<M3Core>.Instance.UITargets.UpdateItems(targets);
        }

        public void UpdateColorsText()
        {
        }

        public void UpdateColorBonusText()
        {
        }

        public void OnChange()
        {
        }

        public void Clear()
        {
            Singleton<M3Core>.Instance.UITargets.Clear();
        }

        public void OnBack()
        {
        }

        public void OnLoad()
        {
            Views.Get<M3BoardViewHandler>().ShowTopPanel();
        }

        /// <summary>
        /// Notifies the mode behaviour first, then hides the top panel and opens the victory view
        /// with a fixed three-star result and a forced crown.
        /// </summary>
        public void OnWin()
        {
            behaviour.Win();

            Views.Get<M3BoardViewHandler>().HideTopPanel();
             
            Views.Get<VictoryViewHandler>().Open(new VictoryViewArgs
            {
                amount = 3,
                currentStar = 3,
                forceCrown = true
            }, SimpleSingleton<M3VictoryViewBehavior>.Instance);
        }

        /// <summary>
        /// Spawns a meta star on the victory plate: after a 1 s delay it drops to local Y -500
        /// while growing from 0.3 to full scale over 2 s, waits 0.5 s, then fades over 1 s while
        /// moving toward world (0, 100, 0).
        /// </summary>
        public static void ShowMetaStarAppearance(Vector3 starLocalPosition)
        {
            var star = UnityEngine.Object.Instantiate(M3BoardViewHandler.Instance.MetaStar, AbstractMonoView<VictoryViewHandler>.Instance.VictoryPlate);
            star.transform.localPosition = starLocalPosition;
            star.scale = Vector3.one * 0.3f;
            var seq = DOTween.Sequence();
            var duration = .5f * 4;
            seq.SetDelay(1);
            seq.Append(star.transform.DOLocalMoveY(-500, duration));
            seq.Join(star.DOScale(Vector3.one, duration));
            seq.AppendInterval(.5f);
            seq.Append(star.DOFade(0, duration/2));
            seq.Join(star.transform.DOMove(Vector3.up * 100, duration/2));
            // The star is destroyed when the sequence is killed, which DOTween does on completion
            // by default, so the instance does not linger.
            seq.OnKill(() =>
            {
                UnityEngine.Object.Destroy(star.gameObject);
            });
        }

        public void OnOutOfMoves()
        {
            Views.Get<M3OutOfMovesViewHandler>().Open();
        }

        /// <summary>
        /// Adds hints at once, animates the coin counter, stores the new coins, saves, then emits
        /// coin and hint particles toward the coins icon.
        /// </summary>
        public static void AddReward(int coinsAmount, int hintsAmount)
        {
            var save = InputController.save;
            save.AddHints(hintsAmount);
            Views.Get<BoardResourcesViewHandler>().Open(450, "IconGold", () => save.coins);
            Views.Get<BoardResourcesViewHandler>().Close(2);

            // The counter runs from the current total to the new one, so it must start before
            // coins are added below; e.g. 100 plus 25 counts from 100 to 125.
            ShopViewHandler.RunNumbers(save.coins, 
                save.coins + coinsAmount, 
                EasyBinding.Instance.bindings.Get("BoardResourcesView.Amount")
                    .GetComponent<tk2dTextMesh>());

            save.coins += coinsAmount;
            AbstractLazySingleton <StateHolder>.Instance.SaveGame();

            Vector3 coinsTarget = AbstractMonoView <BoardResourcesViewHandler>.Instance.M3CoinsTarget.position;

            AbstractMonoView<global::View.MonoView.ResourceEmitterView>.Instance.EmitResources(new Vector3(0, 0, -10),
                coinsTarget,
                "Coins",
                coinsAmount);

            // Hint particles start from a lower-left offset, fly to the same coins target and are
            // emitted only when there are any.
            if (hintsAmount > 0)
            {
                AbstractMonoView<global::View.MonoView.ResourceEmitterView>.Instance.EmitResources(new Vector3(-350, -350, -10),
                coinsTarget,
                "Hints",
                hintsAmount);
            }
        }

        /// <summary>
        /// Toggles the cell chooser: pressing while it is open closes it instead of reopening.
        /// </summary>
        public void OpenPopView()
        {
            if (IsPopViewOpen)
            {
                Views.Get<M3ChooseCellViewHandler>().Close();
                return;
            }
            Views.Get<M3ChooseCellViewHandler>().Open();
            
        }

        public void OnPopComplete()
        {
            // Uses one pickaxe without going below zero: 3 becomes 2, and 0 stays 0 because both
            // clamp bounds are then 0.
            InputController.save.pickaxes = (Mathf.Clamp(InputController.save.pickaxes - 1, 0, InputController.save.pickaxes));
            // Records spent hints for the current level; 14 / 3.0 is about 4.67, which Math.Round
            // turns into 5.
            AbstractLazySingleton<StateHolder>.Instance.Save.IncSpentHints (Singleton<M3Core>.Instance.GetLevelNumber(), (int)Math.Round (14 / 3.0));
            AbstractLazySingleton<StateHolder>.Instance.SaveGame();

            Views.Get<M3BoardViewHandler>().UpdatePickaxeCount();
            // The level number is zero-padded to five digits, e.g. 42 becomes "00042".
            Analytics.GATracker.Instance.LogEvent("ItemsUsed", "UsePickaxe", Singleton<M3Core>.Instance.GetLevelNumber().ToString("D5"), 1);
        }

        /// <summary>
        /// Plays the pickaxe hit at the chosen cell's world position with z -5, runs the pop
        /// callback after 0.7 s, and closes the chooser immediately.
        /// </summary>
        public void PopByPickaxe(RectPoint point, Action callback)
        {
            var pickaxe = UnityEngine.Object.Instantiate(M3BoardViewHandler.Instance.Pickaxe);
            var spherePosition = Singleton<M3Core>.Instance.map[point];

            pickaxe.Hit();
            pickaxe.transform.position = new Vector3(spherePosition.x, spherePosition.y, -5);
            
            DOTween.Sequence()
                .AppendInterval(.7f)
                .AppendCallback(() => callback.Invoke());

            Views.Get<M3ChooseCellViewHandler>().Close();
        }

        public void OnPrepareToKillTwins()
        {
            Views.Get<BoardResourcesViewHandler>().Clear();
        }

        /// <summary>
        /// Writes the remaining time as mm:ss into the Steps label, in timed levels only.
        /// </summary>
        public void UpdateTimeView()
        {
            if (Singleton<M3Core>.Instance.maxTime <= 0)
            {
                return;
            }

            // Adding the seconds left to DateTime.MinValue lets the standard format render them,
            // e.g. 75 seconds gives "01:15".
            var dateTime = DateTime.MinValue;
            var secondsLeft = Singleton<M3Core>.Instance.maxTime - Singleton<M3Core>.Instance.currentTime;
            // Once time has passed the limit, the label keeps its last value.
            if (secondsLeft < 0)
            {
                return;
            } 
            dateTime = dateTime.AddSeconds(secondsLeft);

            EasyBinding.Instance.SetText(() => M3BoardView.Steps, dateTime.ToString("mm:ss"));
        }

        public void UpdateMechanicsView()
        {
            
        }

        public void HideNextButton()
        {
            
        }


        public void ChangePitch(float pitchChange)
        {
        }

        public void ResetPitch ()
        {
        }

        public void OnButterflyGone()
        {           
            Views.Get<M3TryAgainViewHandler>().OpenWithBalloon();
        }

        public void OnBombsReady()
        {
        }

        public void OnBombsBlow()
        {
            Views.Get<M3TryAgainViewHandler>().OpenWithBombs();
        }

        /// <summary>
        /// Returns the target's UI item position moved 5 units toward the camera, or Vector3.zero
        /// when no item is found.
        /// </summary>
        public UnityEngine.Vector3 GetFlightTarget(PuzzleTargetInst puzzleTargetInst)
        {
            var targetTransform = Singleton<M3Core>.Instance.UITargets.GetGOByPuzzleTargetType(puzzleTargetInst);
            var flightTarget = Vector3.zero;
            
            if (targetTransform != null)
            {
                flightTarget = targetTransform.transform.position + new Vector3(0f,0f,-5f);
            }

            return flightTarget;
        }

        public Transform GetRainbowUIItem()
        {
            return M3BoardViewHandler.Instance.Crystal;
        }

        public Transform GetStepsTarget()
        {
            return M3BoardViewHandler.Instance.MovesTarget;
        }

        public void OnGlovePopComplete()
        {
        }

        /// <summary>
        /// Loads the saved piggy value, hides the left top panel, starts a backward Y-offset slide
        /// of -375 over 0.7 s, then activates the piggy bank.
        /// </summary>
        public void PiggyBankShow(PiggyBankController piggyBankController)
        {
            piggyBankController.Value = AbstractLazySingleton <StateHolder>.Instance.Save.piggyBankValue;

            AbstractMonoView<M3BoardViewHandler>.Instance.HideTopPanelLeft();

            var animationBundles = new List<AnimationBundle>
            {
                new YOffsetAnimationBundle
                {
                    IsBackward = true,
                    Transform = piggyBankController.gameObject.transform,
                    Y = -375
                }
            };

            Constants.ShowCloseAnimation(animationBundles, () => { }, .7f);

            piggyBankController.gameObject.SetActive(true);
        }

        /// <summary>
        /// Stores the piggy value and hint reward in the save, then flies hints from the piggy bank
        /// to the hints icon; the win flow and text refresh wait for that emission to complete.
        /// </summary>
        public void FinalizePiggy(PiggyBankController piggyBankController, int hintsAmount)
        {
            // Adding Vector3.back puts the flight end one unit nearer the camera on z.
            var target = Vector3.back;

            // The hints counter is shown, and set to close after 2, only when hints are added.
            if (hintsAmount > 0)
            {
                AbstractMonoView<BoardResourcesViewHandler>.Instance.ShowHints();
                AbstractMonoView<BoardResourcesViewHandler>.Instance.CloseHints(2);
            }

            target += AbstractMonoView<BoardResourcesViewHandler>.Instance.HintsTarget.position;

            var save = AbstractLazySingleton<StateHolder>.Instance.Save;
            save.piggyBankValue = piggyBankController.Value;
            save.hints += hintsAmount;

            AbstractMonoView<global::View.MonoView.ResourceEmitterView>.Instance.EmitResources (piggyBankController.transform.position + Vector3.back * 3,
                    target,
                "Hints",
                hintsAmount,
                callback: () =>
                {
                    Singleton<M3Core>.Instance.UIController.OnWin();
                    AbstractMonoView<BoardResourcesViewHandler>.Instance.HintsText.text = save.hints.ToString();
                });
        }

        /// <summary>
        /// Flies effects from startPos to just in front of the piggy bank; each arrival adds one to
        /// the value, punches the hint icon and plays the drop sound, and finalCallback runs after
        /// the whole batch.
        /// </summary>
        public void PiggyIncrement(PiggyBankController piggyBankController, Vector3 startPos, int amount, Action finalCallback)
        {
            MeldeFen.Match3.FxUtils.CreateCoins(AbstractMechanicNode<ClassicM3MechanicNode>.Instance.CrystalEnergySphere, 
                startPos, 
                piggyBankController._initPos + Vector3.back, 
                amount, 
                callback:finalCallback,
                innerCallback:() =>
                {
                    ++piggyBankController.Value;
                   
                    // Killing the running punch first keeps overlapping arrivals from stacking
                    // scale; its OnKill handler restores the icon's initial scale.
                    piggyBankController.HintIcon.DOKill();
                    piggyBankController.HintIcon.DOPunchScale(new Vector2(.35f, .35f), .1f, 5, 1)
                        .OnKill(() =>
                        {
                            piggyBankController.HintIcon.localScale = piggyBankController._initScale;
                        });

                    Singleton<M3Core>.Instance.SoundController.Play(piggyBankController.Drop, 1);
                });
        }

        public void SpendByKey(string boosterKey)
        {
            global::View.M3.M3StartViewBoosters.SpendByKey(boosterKey);
        }

        public void PlayOneShot(AudioClip clip, float scale, float pitchChange = 0)
        {
            AbstractLazySingleton<AudioManager>.Instance.PlayOneShot(clip, scale);
        }
    }
}
