/*
 * Runs the match-3 board screen. Start finds the board holder, switches to background music and
 * opens the view; Open wires the button bindings and shows the start view. StartGame counts the
 * play, asks for an interstitial ad if none is loaded, records an attempt, logs the screen and
 * saves. It then calls Init, loads the puzzle and raises PuzzleLoadedEvent. The m3Core field is
 * the shared state: while it is null, Init looks up the board components and wires M3Core again,
 * and Close sets it back to null. The show and hide methods slide the top and bottom panels by 375
 * units and change the UI-visible binding when their animation ends.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Analytics;
using Assets.MeldeFen.Common.Utils;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Ads;
using Assets.Scripts.Json;
using Assets.Scripts.View.Attribute;
using Assets.Scripts.View.Handler;
using Assets.Scripts.View.Pickaxe;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Localization;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using State;
using UnityEngine;
using View.M3;
using View.PauseViewBahaviour;

namespace Assets.Scripts.View
{
    [BindingValue("M3BoardView")]
    public class M3BoardViewHandler : MyViewHandler<M3BoardViewHandler>
    {
        public AudioClip BgMusic;
        public AudioClip[] M3MusicList;
        public AudioClip M3Victory;
        public AudioClip MetalAudioClip;
        public PickaxeController Pickaxe;
        public tk2dUIItem boardUIItem;
        public GameObject M3;
        public GameObject M3Root;
        public Transform Crystal;
        public tk2dSprite MetaStar;
        public M3Core m3Core;
        public Transform MovesTarget;
        public M3SoundController soundController;
        public PiggyBankController PiggyBank;
        public Transform TopPanel;
        public Transform BottomPanelLeft;
        public Transform BottomPanelRight;

        /// <summary>
        /// Counts half-steps, so each track plays twice in a row: with three tracks the index runs
        /// 0 to 5 and picks tracks 0,0,1,1,2,2.
        /// </summary>
        private int _currentM3MusicIndex;

        /// <summary>
        /// NonSerialized keeps Unity from saving this field with the object; StartGame sets it back
        /// to 0 for each game.
        /// </summary>
        [NonSerialized]
        public int Attempt;

        protected override Expression<Func<object>> propertyExpression
        {
            get { return () => M3BoardView.IsVisible; }
        }

        void Start()
        {
            // Replaces any inspector value for M3 with the child named M3 under the scene object
            // M3_HOLDER, so that object must exist when Start runs.
            M3 = GameObject.Find("M3_HOLDER").transform.Find("M3").gameObject;
            AbstractLazySingleton<AudioManager>.Instance.StopAllMusic();
            AbstractLazySingleton<AudioManager>.Instance.PlayInBackground(0, BgMusic);
            Open();
        }

        public override bool OnBackButton()
        {
            Views.Get<PauseViewHandler>().Open(SimpleSingleton<M3PauseViewBehaviour>.Instance);
            return true;
        }

        public override void Open()
        {
            base.Open();

            // The board UI starts hidden and opens only when ShowTopPanel's slide-in animation
            // completes.
            binding.Close(() => M3BoardView.IsUIVisible);
            binding.SetOnClick(() => M3BoardView.Pause, () => OnBackButton());

            binding.SetOnClick(() => M3BoardView.OpenStartView, OpenStartView);
            binding.SetOnClick(() => M3BoardView.OpenOutOfMovesView, OpenOutOfMovesView);
            binding.SetOnClick(() => M3BoardView.OpenTryAgainView, OpenTryAgainView);

            binding.SetSprite(() => M3BoardView.PickaxeSprite, "LeftRightButtonBG");
            // With at least one pickaxe the core's UI controller opens the pop view; at zero the
            // out-of-pickaxes view opens instead.
            binding.SetOnClick(() => M3BoardView.Pickaxe, () =>
            {
                if (save.pickaxes > 0)
                {
                    m3Core.UIController.OpenPopView();
                }
                else
                {
                    Views.Get<M3OutOfPickaxesViewHandler>().Open();
                }
            });

            // Empties the targets container and resets its position so targets from a previous
            // board are not left behind.
            binding.Clear(() => M3BoardView.Targets);
            binding.Transform(() => M3BoardView.Targets).ResetLocalPosition();

            UpdatePickaxeCount();
            Views.Get<M3StartViewHandler>().Open();
        }

        public void UpdatePickaxeCount()
        {
            binding.SetText(() => M3BoardView.PickaxeCount, save.pickaxes.ToString());
        }

        public void OpenTryAgainView()
        {
            Views.Get<M3TryAgainViewHandler>().Open();
        }

        public void StartGame(NewPuzzleJson jsonPuzzle, string[] boosters, M3StartViewHandler.IM3StartBehaviour behaviour)
        {
            // Closes any victory view still open by calling its back-button handler.
            AbstractMonoView<VictoryViewHandler>.Instance.OnBackButton();
            save.playedM3Games++;

            if (!SimpleSingleton<AdMob>.Instance.IsInterstitialLoaded)
            {
                SimpleSingleton<AdMob>.Instance.RequestInterstitial();
            }
            
            // Reads the level from the M3Core singleton rather than the m3Core field, which may
            // still be null until Init runs below.
            var levelNumber = Singleton<M3Core>.Instance.GetLevelNumber();
            InputController.save.IncAttemptAndGet(levelNumber);
            // D5 pads to five digits, so level 42 is logged as "M3_00042".
            GATracker.Instance.LogScreen("M3_" + levelNumber.ToString("D5"));
            AbstractLazySingleton<StateHolder>.Instance.SaveGame();
            AbstractLazySingleton<StateHolder>.Instance.UpdateLocalNotification();

            // Init must come before the flags and LoadPuzzle below, because it is what assigns
            // m3Core when the field is null.
            Init(boosters, behaviour);

            m3Core.allowChecks = true;
            m3Core.allowMatch3 = true;

            m3Core.LoadPuzzle(m3Core.puzzleName, jsonPuzzle);
            // Raised only after LoadPuzzle returns, so subscribers see the loaded puzzle.
            OnPuzzleLoadedEvent();

            Attempt = 0;

            PlayM3Music();

            // The time-limit display is shown only when the puzzle sets a positive maxTime.
            binding.SetVisible(() => M3BoardView.HasTimeLimit, m3Core.maxTime > 0);
        }

        public event Action PuzzleLoadedEvent;

        private void PlayM3Music()
        {
            var track = _currentM3MusicIndex / 2;
            // Wraps at twice the list length; an empty M3MusicList makes this modulo by zero.
            _currentM3MusicIndex = (_currentM3MusicIndex + 1) % (M3MusicList.Length * 2);
            AbstractLazySingleton<AudioManager>.Instance.PlayInBackground(0, M3MusicList[track]);
        }

        public void OpenOutOfMovesView()
        {
            Views.Get<M3OutOfMovesViewHandler>().Open();
        }

        public void OpenStartView()
        {
            Views.Get<M3StartViewHandler>().Open();
        }

        /// <summary>
        /// Clearing m3Core makes the next Init find the components and run InitM3 again.
        /// </summary>
        public override void Close()
        {
            m3Core = null;
            M3.SetActive(false);
            M3Root.SetActive(false);

            base.Close();
        }

        public void Init(string[] boosters, M3StartViewHandler.IM3StartBehaviour behaviour)
        {
            if (m3Core == null)
            {
                var container = M3.transform;
                boardUIItem = container.Find("M3_BoardUIItem").GetComponent<tk2dUIItem>();
                soundController = container.Find("M3_SOUND").GetComponent<M3SoundController>();
                m3Core = container.Find("M3_CORE").GetComponent<M3Core>();

                M3.SetActive(true);
                
                InitM3(boosters, behaviour);
            }
            else
            {
                // A core that is already wired only receives the new boosters and keeps its other
                // collaborators.
                m3Core.SetBoosters(boosters);
            }
        }

        public void InitM3(string[] boosters, M3StartViewHandler.IM3StartBehaviour behaviour)
        {
            
            // Initializes DOTween with recycling and safe mode on, then sets room for 500 tweeners
            // and 312 sequences.
            DOTween.Init(true, true, LogBehaviour.Default);
            DOTween.SetTweensCapacity(500, 312);

            m3Core.showLocks = false;
            // Mouse handlers are attached to the board's UI item before the core's own Init
            // receives the boosters.
            m3Core.InitMouseHandlers(boardUIItem);
            m3Core.Init(boosters);

            m3Core.Logger = new global::MeldeFen.Match3.Code.Standalone.NullLogger();
            m3Core.Pool = new global::MeldeFen.Match3.Code.Pool.Prime31Pool();
            m3Core.Control = new global::MeldeFen.Match3.Code.Control.ClassicM3Control(m3Core);

            // M3Root is activated before its transform is handed to the core as its root.
            M3Root.SetActive(true);
            m3Core.Transform = M3Root.transform;
            m3Core.LocalizationProvider = new BlackiesLocalizationProvider();
            // The UI controller keeps the start behaviour passed in from StartGame.
            m3Core.UIController = new BlackiesM3UIController(behaviour);
            m3Core.UITargets = new InGameTargetWrappedItems();
            m3Core.SoundController = soundController;
            m3Core.EditorUtils = new global::MeldeFen.Match3.Code.M3EditorUtils(m3Core);
            m3Core.Gravity = new M3Gravity(m3Core);
            m3Core.Scanner = new M3Scanner(m3Core);

            m3Core.PiggyBankController = PiggyBank;
        }

        public void ShowTopPanel()
        {
            // The panels are placed at local Y 0 first, so each animation starts from a known
            // position.
            TopPanel.SetLocalY(0);
            BottomPanelLeft.SetLocalY(0);
            BottomPanelRight.SetLocalY(0);

            // Each bundle has IsBackward set and an offset of 375, upward for the top panel and
            // downward for both bottom panels.
            var animationts = new List<AnimationBundle>()
            {
                new YOffsetAnimationBundle()
                {
                    Transform = TopPanel,
                    Y = 375,
                    IsBackward = true
                },
                new YOffsetAnimationBundle()
                {
                    Transform = BottomPanelLeft,
                    Y = -375,
                    IsBackward = true
                },
                new YOffsetAnimationBundle()
                {
                    Transform = BottomPanelRight,
                    Y = -375,
                    IsBackward = true
                },
            };

            // The UI-visible flag opens only after the 0.5 open animation finishes.
            ShowOpenAnimation(animationts, () => { binding.Open(() => M3BoardView.IsUIVisible); }, 0.5f);
        }
        
        public void HidePiggyBank()
        {
            // Returns at once if the piggy bank is already hidden, so its close animation is not
            // replayed.
            if (!PiggyBank.gameObject.activeSelf)
            {
                return;
            }
            var animationts = new List<AnimationBundle>()
            {
                new YOffsetAnimationBundle()
                {
                    Transform = PiggyBank.transform,
                    Y = -375,
                },
            };

            // The piggy bank is deactivated only when its 0.7 close animation ends.
            Constants.ShowCloseAnimation(animationts, () => {
                PiggyBank.gameObject.SetActive(false);
            }, 0.7f);
        }

        public void HideTopPanel()
        {
            var animationts = new List<AnimationBundle>()
            {
                new YOffsetAnimationBundle()
                {
                    Transform = TopPanel,
                    Y = 375,
                },
                new YOffsetAnimationBundle()
                {
                    Transform = BottomPanelRight,
                    Y = -375,
                }
            };

            // The left panel is added only while it is active, because HideTopPanelLeft may
            // already have slid it away and deactivated it.
            if (BottomPanelLeft.gameObject.activeSelf)
            {
                animationts.Add(new YOffsetAnimationBundle()
                {
                    Transform = BottomPanelLeft,
                    Y = -375,
                });
            }

            // The UI-visible flag closes only after the panels finish sliding out.
            Constants.ShowCloseAnimation(animationts, () => { binding.Close(() => M3BoardView.IsUIVisible); }, 0.7f);
        }

        /// <summary>
        /// Moves only the bottom-left panel, 375 units down, and deactivates it when the animation
        /// ends.
        /// </summary>
        public void HideTopPanelLeft()
        {
            var animationts = new List<AnimationBundle>()
            {
                new YOffsetAnimationBundle()
                {
                    Transform = BottomPanelLeft,
                    Y = -375,
                }
            };

            Constants.ShowCloseAnimation(animationts, () => { BottomPanelLeft.gameObject.SetActive(false); }, 0.7f);
        }

        protected virtual void OnPuzzleLoadedEvent()
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null call.
            var handler = PuzzleLoadedEvent;
            if (handler != null) handler();
        }
    }

    /// <summary>
    /// Localization for the match-3 core that passes each key to the platform-dependent lookup in
    /// Constants.
    /// </summary>
    public class BlackiesLocalizationProvider : ILocalizationProvider
    {
        public string Get(string key)
        {
            return Constants.GetPlatformDependentLocalization(key);
        }
    }
}
