/*
 * Drives the title screen. Open shows the progress texts, binds the buttons, sound toggles and
 * share action, schedules the update reward, and starts or resumes the mountain challenge. The
 * play buttons lead to three games: hop-over through a cached downloadable bundle and a level
 * scene, match-three through its scene, and digger through its board view.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Assets.MeldeFen.Common;
using Assets.Scripts;
using Assets.Scripts.Ads;
using Assets.Scripts.Domain;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using Assets.Scripts.View.Handler;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Fx;
using Gamelogic.Extensions;
using Platform;
using State;
using Tree;
using Tree.DLC;
using View.MonoView;
using View.Challenge;
using UnityEngine;
using UnityEngine.Networking;

namespace View {
    /// <summary>
    /// Binding keys referred to through lambda expressions in binding calls.
    /// </summary>
    public class TitleVM {
        public static object IsVisible = null;
        public static object Play = null;
        public static object M3Puzzle = null;
        public static object OpenSettings = null;
        public static object IsEnglish = null;
        public static object ProgressText = null;
        public static object PlayDigger = null;
        public static object M3Lives = null;
        public static object M3Progress = null;
        public static object ShareTheGame=null;
    }

    [BindingValue("TitleView")]
    public class TitleViewHandler : MyViewHandler<TitleViewHandler> {
        public AudioClip BgMusic;
        
        public tk2dUIItem HopoverPlayButton;
        public tk2dUIItem M3PlayButton;
        
        public ChallengeButtons challengeButtons;

        /// <summary>
        /// Static, so a bundle loaded once stays available to later title screens; LoadDLC checks
        /// it first.
        /// </summary>
        private static AssetBundle hopoverBundle;

        protected override Expression<Func<object>> propertyExpression => () => 
            TitleVM.IsVisible;

        /// <summary>
        /// The handler opens itself on scene start and starts the background music.
        /// </summary>
        void Start() {
            Views.Get<TitleViewHandler>().Open();
            AbstractLazySingleton<AudioManager>.Instance.PlayInBackground(0, BgMusic);
        }

        /// <summary>
        /// Stops the analytics session and kills all tweens before returning true.
        /// </summary>
        public override bool OnBackButton() {
            Analytics.GATracker.StopSession();
            DG.Tweening.DOTween.KillAll();
            return true;
        }

        public override void Open() {
            base.Open();

            // The hop-over button appears only after at least one level is completed. Removing
            // PlayM3 before adding it keeps a single subscription when Open runs again.
            HopoverPlayButton.gameObject.SetActive(save.completed.Count > 0);
            M3PlayButton.OnClick -= PlayM3;
            M3PlayButton.OnClick += PlayM3;
            
            UptadeTexts();
            UpdateShareView();

            // The language flag is visible only when the title_no_eng translation equals the fixed
            // title text. Digger uses a click-once binding.
            binding.SetVisible(() => TitleVM.IsEnglish, "Blackies".Equals(StateHolder.GetTranslation("title_no_eng")));
            binding.SetOnClick(() => TitleVM.Play, Play);
            binding.SetOnClickOnce(() => TitleVM.PlayDigger, PlayDigger);
            binding.SetOnClick(() => TitleVM.ShareTheGame, ShareTheGame);

            Constants.SetupSoundButtonsBinding();
            Constants.UpdateSoundButtonsView();

            // The update reward waits 0.3 seconds after opening.
            DOTween.Sequence().SetDelay(.3f).AppendCallback(GiveUpdateReward);

            InitMountainChallenge();
        }

        /// <summary>
        /// If there is no challenge, or it has expired, an expired one has its end date recorded
        /// and saved, and a new one starts only if the remote flag allows. An unexpired challenge
        /// named MountainChallenge is loaded. A TillDate exactly equal to now matches neither
        /// branch.
        /// </summary>
        private static void InitMountainChallenge()
        {
            var challengeValue = MountainChallenge.ChallengeValue;

            if (challengeValue == null || challengeValue.TillDate < DateTime.UtcNow)
            {
                if (challengeValue != null)
                {
                    // if we have challenge value, then challenge ended
                    MountainChallenge.SetLastChallengeDate(challengeValue.TillDate);
                    StateHolder.Instance.SaveGame();
                }
                bool mountainChallengeEnabled =
                    StateHolder.Instance.GetConfigBooleanValue(Constants.RemoteKeys.ENABLE_MOUNTAIN_CHALLENGE.ToString());
                print("MountainChallenge: " + mountainChallengeEnabled);
                if (mountainChallengeEnabled)
                {
                    MountainChallenge.TryInit();
                }
            }
            else if (challengeValue.TillDate > DateTime.UtcNow)
            {
                if (challengeValue.Name.Equals("MountainChallenge"))
                {
                    AbstractResourceSingleton<MountainChallenge>.Instance.Load(challengeValue);
                }
            }
        }

        /// <summary>
        /// Opens a one-button message whose button only prints the text.
        /// </summary>
        private static void OpenMsg(string text)
        {
            AbstractMonoView<MessageViewHandler>.Instance.Open(new MessageViewParams
            {
                Text = text,
                Values = new []
                {
                    new ButtonValues
                    {
                        action = () => print("click "+text)
                    }
                }
            });
        }

        private static void SendInvite()
        {

        }

        /// <summary>
        /// Shows the invite_friends message with one button that calls SendInvite.
        /// </summary>
        public static void ShareTheGame()
        {
            AbstractMonoView<MessageViewHandler>.Instance.Open(StateHolder.GetTranslation("invite_friends"), false, new[] {
                new ButtonValues {
                    action = () => {
                        SendInvite();
                    }, hasPriceText = true
                }
            }, false, false);
        }

        public static void UpdateShareView()
        {
        }

        /// <summary>
        /// Hop-over progress is completed entries over total stars, so 12 of 48 shows "12/48
        /// (25%)". Match-three progress counts the puzzles before the current one: current 11 of 40
        /// gives floor(10*100/40) = 25. A translation containing {0} gets the number substituted
        /// and must carry its own percent sign; otherwise " 25%" is appended.
        /// </summary>
        public static void UptadeTexts()
        {
            var solvedNumber = save.completed.Count;
            var totalNumber = StateHolder.Instance.Index.GetStarsNumber();
            var numPercent = Mathf.RoundToInt(((float)solvedNumber / totalNumber) * 100);
            binding.SetText(() => TitleVM.ProgressText, solvedNumber + "/" + totalNumber + " (" + numPercent + "%)");
            binding.SetText(() => TitleVM.M3Puzzle, save.currentM3Puzzle.ToString());
            binding.SetText(() => TitleVM.M3Lives, save.lives.ToString());

            var str = StateHolder.GetTranslation("completed_text");
            var numCompleted = Math.Floor((double)((save.currentM3Puzzle - 1) * 100f / StateHolder.Instance.Index.totalM3Puzzles));
            binding.SetText(() => TitleVM.M3Progress, str.Contains("{0}") ? String.Format(str, numCompleted) : str + " " + numCompleted + "%");
        }

        /// <summary>
        /// Acts when the build code is newer than the saved one. Players with progress get a
        /// thank-you message, and the saved code is updated only when its button is pressed, which
        /// also grants a hint. New players just have the code stored and saved.
        /// </summary>
        private static void GiveUpdateReward() {
            var build = StateHolder.Instance.BuildValues.bundleVersionCode;

            if(build>save.bunldeVersionCode) {
                if(save.completed.Count>0 || save.currentM3Puzzle>1) {
                    var text = StateHolder.GetTranslation("thank_you_for_update") + "\n" + StateHolder.GetTranslation("we_love_you");
                    Views.Get<MessageViewHandler>().Open(text, false, new[] {
                        new ButtonValues {
                            action = () => 
                            {
                                save.bunldeVersionCode = build;
                                TitleViewHandler.AcquireRewardedHint();
                                
                            }, hasPriceText = true
                        }
                    }, true, false);
                }else {
                    save.bunldeVersionCode = build;
                    StateHolder.Instance.SaveGame();
                }
            }
        }

        /// <summary>
        /// Adds one hint, saves, and flies one hint icon from near the centre to (800, -400).
        /// </summary>
        public static void AcquireRewardedHint() {
            int addedHints = 1;
            save.AddHints(addedHints);

            StateHolder.Instance.SaveGame();

            ResourceEmitterView.Instance.EmitResources(new Vector3(0, 0, -10),
                new Vector3(800, -400, -10), "Hints", addedHints, false, false, () => {
                });
        }

        /// <summary>
        /// Ignored while the tree is locked, and past the last puzzle it shows the coming-soon
        /// message instead. Otherwise the handler is removed so a second tap cannot start another
        /// load, the intent is cleared, and all tweens are killed before the scene loads.
        /// </summary>
        private void PlayM3() {
            if(TreeView.IsLocked) {
                return;
            }
            
            if(save.currentM3Puzzle>StateHolder.Instance.Index.totalM3Puzzles){
                ShowComingSoonMessage();
                return;
            }
                
            M3PlayButton.OnClick -= PlayM3;

            StateHolder.Instance.intent = null;

            DG.Tweening.DOTween.KillAll();
            Fader.Instance.LoadScene("M3Scene");
        }

        private static void ShowComingSoonMessage() {
            Views.Get<MessageViewHandler>().Open(StateHolder.GetTranslation("new_levels_coming_soon"), false, new[] {
                new ButtonValues {
                    action = () => {
                    }, text = "OK"
                }
            }, false, false);
        }

        void Play() {
            if(TreeView.IsLocked) {
                return;
            }
            LoadDLC();
        }

        /// <summary>
        /// A bundle loaded earlier is reused. Otherwise an available hop-over DLC is read from the
        /// cache by a coroutine, stored in hopoverBundle and opened. An available but uncached one
        /// shows the new-data message, and an unavailable one does nothing.
        /// </summary>
        void LoadDLC() {
            if(hopoverBundle != null) {
                LoadHopoverFromBundle();
                return;
            }
            
            // Download hopver bundle
            var dlcId = "hopover";
            if(DLCBehaviour.IsDLCAvailable(dlcId))
            {
                if(DLCBehaviour.IsVersionCached(dlcId))
                {
                    StartCoroutine(TreeView.GetCachedAssetBundle(dlcId, (www) => {
                        hopoverBundle = (www.downloadHandler as DownloadHandlerAssetBundle).assetBundle;
                        LoadHopoverFromBundle();
                    }));
                }
                else
                {
                    print("no cached DLC " + dlcId);
                    TreeView.ShowNewDataMessage(dlcId, null);
                }
            }
            return;
        }

        /// <summary>
        /// A player with no completed levels starts level 1 directly; others go to the level
        /// selection scene.
        /// </summary>
        private void LoadHopoverFromBundle() {
            if(save.completed.Count == 0) {
                AbstractLazySingleton<Settings>.Instance.levelNumber = 1;
                // Skip level selection screen
                Fader.Instance.LoadScene("HopoverScene");
            }else {
                // Open level selection screen
                Fader.Instance.LoadScene("HopoverLevelsScene");
            }
        }

        void PlayDigger() {
            // Closing the title and opening digger both happen inside the fade.
            Fader.Instance.FadeInOut(() => {
                Close();
                Views.Get<DiggerBoardViewHandler>().Open();
            }, 0.2f);
        }
    }
}
