/*
 * Drives the pre-level screen of the match-3 game: it loads the current puzzle, shows its targets,
 * boosters, difficulty badge, lives and offers, and starts the board when the player taps play.
 * Open stores an IM3StartBehaviour in bhv and passes the same object on to the board. That object
 * supplies the puzzle name and file, the life checks, the back and win handling and the per-frame
 * button updates, with M3StartBehaviour as the default. Lives, offers and challenge state live in
 * the shared save, which these methods read and write directly. Close must run before the board
 * starts, because Open subscribes handlers and bindings that Close removes, and play starts from
 * Close's completion callback.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using MeldeFen.Match3.Code;
using MeldeFen.TK2DEasyBinding.MonoView;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Ads;
using Assets.Scripts.Domain;
using Assets.Scripts.Json;
using Assets.Scripts.Utils;
using Assets.Scripts.View.Attribute;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Analytics;
using Fx;
using State;
using UnityEngine;
using Random = UnityEngine.Random;
using TMPro;
using View.Challenge;
using View.M3;
using View.M3.Items;
using View.MonoView;


namespace Assets.Scripts.View
{
    [BindingValue("M3StartView")]
    public class M3StartViewHandler : MyViewHandler<M3StartViewHandler> {
        public tk2dTextMesh lifeTextMesh;
        public tk2dTextMesh lifeCountTextMesh;
        public tk2dUIItem addLivesButton;
        public tk2dUIItem restoreLifeButton;
        public AudioClip CrownClip;
        public Transform Center;
        public Transform hardLevelBadge;
        public Transform superHardLevelBadge;
        public Transform normalLevelBadge;

        /// <summary>
        /// Loaded puzzle data, paired with loadedPuzzleName so InitPuzzle reloads the file only
        /// when the puzzle name changes.
        /// </summary>
        private NewPuzzleJson _puzzle;
        private string loadedPuzzleName;

        public TargetItemsController TargetItems;

        [SerializeField]
        private GameObject DLSButton;
        [SerializeField]
        // ReSharper disable once NotAccessedField.Local
        private GameObject AdMsg;
        [SerializeField]
        private tk2dUIItem SpecialOfferButton;
        [SerializeField]
        private TextMeshPro SpecialOfferTimeText;
        [SerializeField]
        private TextMeshPro levelTitle;

		public Transform HintsIcon;
		public tk2dTextMesh HintsText;
	    public Transform upperLeft;    
		/// <summary>
		/// The lambda hands the helper the binding member M3StartView.Boosters rather than a value.
		/// </summary>
		private M3StartViewBoosters _boosters = new M3StartViewBoosters(()=>M3StartView.Boosters);

	    /// <summary>
	    /// Set at the start of each Open. Update tests it for null because Update can run before
	    /// the first Open.
	    /// </summary>
	    private IM3StartBehaviour bhv;
        /// <summary>
        /// Pending delayed popup for the super offer. It is cleared by the sequence's OnKill, so it
        /// is non-null only while that popup is still waiting.
        /// </summary>
        private Sequence _superOffer;
        /// <summary>
        /// Each Open call runs and removes just one queued action and then returns without opening
        /// the screen. Three queued actions therefore take three Open calls before the screen
        /// itself opens.
        /// </summary>
        public Queue<Action> preOpenActions = new Queue<Action>();

        protected override Expression<Func<object>> propertyExpression
        {
            // Visibility is bound to M3StartView.IsVisible, so this expression decides when the
            // screen shows.
            get { return () => M3StartView.IsVisible; }
        }

	    public override bool OnBackButton ()
	    {
		    bhv.BackButton ();
		    return true;
	    }

	    /// <summary>
	    /// Lets Open and the board change where the puzzle comes from, how lives are checked and
	    /// spent, and what happens on back and on a win.
	    /// </summary>
	    public interface IM3StartBehaviour {
		    string GetPuzzleName ();
		    NewPuzzleJson LoadPuzzleFile (string puzzleName);
		    bool HasLivesToPlay ();
		    void OutOfLives ();

		    void BackButton ();
		    void SpendLife ();
		    void Win ();

		    void UpdateDLSButton ();
		    void Open ();

		    void UpdateRestoreLiveButton ();
		    void Close ();
	    }

        public class M3StartBehaviour : IM3StartBehaviour {
            private M3StartViewHandler view;
		    public M3StartBehaviour (M3StartViewHandler view) {
			    this.view = view;
		    }
		    public string GetPuzzleName () {
			    return "puzzle-" + save.currentM3Puzzle;
		    }
		    public NewPuzzleJson LoadPuzzleFile (string puzzleName) {
			    return M3EditorUtils.LoadPuzzleFile(puzzleName);
		    }
		    public bool HasLivesToPlay () {
			    // Play is allowed with zero lives while unlimited-lives time remains.
			    return save.lives > 0 || save.UnlimitedLivesSecondsLeft () > 0;
		    }

		    public void OutOfLives () {
                Views.Get<M3OutOfLivesViewHandler>().Open();
		    }

		    public void BackButton () {
				view.UnbindAll();
                M3Core.Instance.Clear();

                
                
                Fader.Instance.LoadScene("TreeScene");
		    }

		    public void SpendLife () {
                // A life is only taken when no unlimited-lives time is left.
                if (save.UnlimitedLivesSecondsLeft() <= 0) {
                    // At full lives no regeneration timer is running. Stamping the time here
                    // starts the countdown from this spend, so 5 lives become 4 with a fresh
                    // timer. At 0 lives the clamp keeps the count at 0.
                    if (save.lives >= 5) {
                        save.lastSpentLifeDate = DateTime.UtcNow;
                    }
                    save.lives = Mathf.Clamp(save.lives - 1, 0, 5);
			    }
		    }

		    public void Win ()
            {
                 // Difficulty is read before the puzzle counter is advanced below.
                 var isSuperHard = AbstractLazySingleton<StateHolder>.Instance.IsSuperHardLevel();
                var isHard = AbstractLazySingleton<StateHolder>.Instance.IsHardLevel();

			    // A win returns a life, up to the cap of 5.
			    InputController.save.lives = Mathf.Clamp (InputController.save.lives + 1, 0, 5);
                InputController.save.currentM3Puzzle++;

                InputController.save.MetaStars += isSuperHard ? 2 : 1;
				int levelNumber = M3Core.Instance.GetLevelNumber ();
				int attempts;
				// TryGetValue leaves the out value at 0 when the level has no entry, so the events
				// below report 0 for levels with no recorded attempts, hints or purchases.
				InputController.save.attempts.TryGetValue (levelNumber.ToString (), out attempts);
				int conversion;
				InputController.save.spentHints.TryGetValue (levelNumber.ToString (), out conversion);
				int iapConversion;
				InputController.save.iapConversions.TryGetValue (levelNumber.ToString (), out iapConversion);
                if (!Application.isEditor) {
                    // Attempts are mapped to a 0 to 1000 scale as (attempts - 1) * 1000 /
                    // attempts. One attempt gives 0, and four attempts give 3000 / 4 = 750.
                    var d = (long)((float)((attempts - 1) * 1000) / attempts);
                    string category = "Balance";
                    // The level number is padded to five digits, so level 42 is logged as "00042".
                    string levelLabel = levelNumber.ToString ("D5");
                    GATracker.Instance.LogEvent (category, "Difficulty", levelLabel, d);
                    GATracker.Instance.LogEvent (category, "Attempts", levelLabel, attempts);
                    GATracker.Instance.LogEvent (category, "Conversion", levelLabel, conversion);
                    GATracker.Instance.LogEvent (category, "IAPConversion", levelLabel, iapConversion);
                }

			    
			    AbstractLazySingleton<StateHolder>.Instance.SaveGame();
			    AbstractLazySingleton<StateHolder>.Instance.UpdateLocalNotification();

			    // Coins are 30 for super hard, 20 for hard and 10 otherwise, matching the two meta
			    // stars shown at ±50 on x for super hard and one in the centre otherwise.
			    int reward = isSuperHard ? 30 : isHard ? 20 : 10;
			    BlackiesM3UIController.AddReward(reward, 0);
			    if (isSuperHard)
			    {
				    BlackiesM3UIController.ShowMetaStarAppearance(Vector3.forward + Vector3.left * 50f);
				    BlackiesM3UIController.ShowMetaStarAppearance(Vector3.forward + Vector3.right * 50f);
			    }
			    else
			    {
				    BlackiesM3UIController.ShowMetaStarAppearance(Vector3.forward);
			    }

        }
		    public void UpdateDLSButton () {
			    // Update calls this every frame. The activeSelf check makes the pop-in play only
			    // once, on the frame the button first becomes available. Open hides the button
			    // again, so it can pop in once more after each open.
			    if (!view.DLSButton.activeSelf && save.IsDLSAvailable ()) {
				    view.DLSButton.SetActive (true);
				    // Scales from 0.1 to full size over 0.5 s with a bounce.
				    view.DLSButton.transform.SetScaleXYZ (0.1f, 0.1f, 1);
				    view.DLSButton.transform.DOScale (new Vector3 (1, 1, 1), 0.5f).SetEase (Ease.OutBounce);
			    }
		    }

		    public void Open () {
				AbstractMonoView<M3StartViewHandler>.Instance.upperLeft.gameObject.SetActive (true);
		        InitCrownChallenge();
				InitLevelsChallenge();
		    }


		    public void UpdateRestoreLiveButton () {
                Constants.UpdateRestoreLiveButton ();
            }

            public void Close () {}
	    }


		public override int ZOrder {
		    get {
			    return 2;
		    }
	    }

        public override void Open ()
        {
            Open(new M3StartBehaviour(this));
        }

        public void Open (IM3StartBehaviour behaviour) {

            // Stored before the early returns below, so the back button and Update use this
            // behaviour even when the queue or the mountain view stops the open.
            bhv = behaviour;
		    if (preOpenActions.Count > 0) {
			    preOpenActions.Dequeue()();
                return;
		    }

		    // With the mountain-challenge intent, the sibling mountain view is opened in place of
		    // this screen unless it is already showing.
		    if ("MountainChallenge".Equals(AbstractLazySingleton<StateHolder>.Instance.intent))
		    {
			    var mountainView = transform.parent.Find("M3MountainView").GetComponent<MountainView>();
			    if (!mountainView.gameObject.activeSelf)
			    {
				    mountainView.Open();
				    return;
			    }
            }


            base.Open();

            behaviour.Open();
		    // Close removes this handler. Without that pairing, every reopen would add one more
		    // handler, and one click would open the offer several times.
		    SpecialOfferButton.OnClick += ShowSpecialOffer;

		    Constants.ShakeScale(1.0f, gameObject.transform.Find("Center"));
		    Constants.ShakeScale(1.0f, gameObject.transform.Find("UpperLeft/LifeBlock"));

		    Views.Get<M3BoardViewHandler> ().Init (new String[0], behaviour);

		    AdMob.Instance.HideBanner ();
            if (!AdMob.Instance.IsRewardedAdLoaded) {
				AdMob.Instance.CreateAndLoadRewardedAd();
		    }

            InitOffer();
            InitSuperOffer();
            DLSButton.SetActive(false);

            // If the file loads as null, the player is sent back to the tree scene before any of
            // the puzzle-dependent setup below runs.
            InitPuzzle (behaviour);

            if (_puzzle == null)
            {
                Fader.Instance.LoadScene("TreeScene");
                return;
            }

		    InitHardLevels(M3Core.Instance.puzzleName);
            _boosters.Clear();
            _boosters.UpdateItems();
		    int i = 0;
		    foreach (var booster in _boosters.Items) {
			    var sprite = booster.transform.Find ("Sprite");
			    sprite.DOComplete ();
			    sprite.SetScaleXYZ (0.8f, 0.8f, 1f);
			    // Booster icons pop in one after another, each 0.07 s after the last, starting at
			    // 0.4 s. The third icon starts at 0.4 + 2 * 0.07 = 0.54 s.
			    sprite.DOScale (new Vector3 (1, 1, 1), 0.35f).SetEase (Ease.OutCubic).SetDelay (0.4f + i++ * 0.07f);
		    }

            SetUpTargets();
		    SetOnClick(()=>M3StartView.Back, () => OnBackButton());
		    SetOnClick(()=>M3StartView.OpenDSLView, OpenDSLView);
            SetOnClick(()=>M3StartView.AddLives, () => behaviour.OutOfLives ());
            // Play flow: without lives the out-of-lives view opens. Otherwise the close animation
            // runs, and only when it completes is a life spent and the board started with the
            // puzzle and the chosen boosters.
            SetOnClick(()=>M3StartView.Click, () => {
                if (!behaviour.HasLivesToPlay()) {
                    behaviour.OutOfLives();
                    return;
                }
                bhv.Close();
			    Close().OnComplete(() =>
			    {
				    behaviour.SpendLife();

				    Views.Get<M3BoardViewHandler>().StartGame(_puzzle, _boosters.Get(), behaviour);

                });
		    });
            SetOnClick(()=>M3StartView.RestoreLife, () => WatchRewardedVideo());

            behaviour.UpdateRestoreLiveButton();

            SetOnClick(() => LevelsView.OpenShop, ()=> Views.Get<ShopViewHandler>().Open(false));

            Constants.UpdateResourcesView();
        }

	    public void InitPuzzle (IM3StartBehaviour behaviour) {
		    string puzzleName = behaviour.GetPuzzleName ();
		    // A repeat Open for the same puzzle keeps the cached _puzzle and does not touch
		    // M3Core's puzzle name.
		    if (puzzleName != loadedPuzzleName) {
			    M3Core.Instance.puzzleName = puzzleName;
			    _puzzle = behaviour.LoadPuzzleFile(M3Core.Instance.puzzleName);
			    loadedPuzzleName = puzzleName;
		    }
	    }

        private void InitHardLevels(string puzzleName)
        {
            var isHard = AbstractLazySingleton<StateHolder>.Instance.IsHardLevel();
            var isSuperHard = AbstractLazySingleton<StateHolder>.Instance.IsSuperHardLevel();

            hardLevelBadge.gameObject.SetActive(isHard);
            superHardLevelBadge.gameObject.SetActive(isSuperHard);
            // If both flags are true, both badges show, and the title uses "hard_level" because
            // isHard is tested first.
            normalLevelBadge.gameObject.SetActive(!isHard && !isSuperHard);
            string difficultyType = isHard ? "hard_level" : (isSuperHard ? "super_hard_level" : "level");
            // Takes the text after the first '-', so "puzzle-12" gives "12". Names from the
            // default behaviour always have this form.
            var levelNumber = puzzleName.Split('-')[1];
            levelTitle.text = StateHolder.GetTranslation(difficultyType) + " " + levelNumber;
        }

        private void ShowSpecialOffer()
        {
            AbstractLazySingleton<StateHolder>.Instance.SendFirebaseEvent("superoffer_clicked");
            AbstractMonoView<SpecialOfferViewHandler>.Instance.Open();
        }
        
        public void SetUpTargets()
        {
            TargetItems.Clear();
            // Rebuilds the target list from scratch so targets from an earlier puzzle don't
            // remain.
            foreach (PuzzleTarget target in _puzzle.targets)
            {
                var item = TargetItems.AddOne();
                item.Init(PuzzleTargetInst.GetByJson(target), TargetItemController.TargetItemType.Start);
            }
        }

        private static void InitCrownChallenge() {

            // Three cases: no challenge, an expired challenge, or a running one. Expired means its
            // TillDate is before now. If TillDate equals the current time exactly, neither branch
            // runs.
            JsonChallenge currentChallenge = save.CurrentChallenge;

            bool challengeRunning = currentChallenge != null;
            bool challengeRunningAndExpired = challengeRunning && currentChallenge.TillDate < DateTime.UtcNow;
            

            if (!challengeRunning || challengeRunningAndExpired)
            {
                if (challengeRunning)
                {
                    // The end date of an expired challenge is saved before a new one may start.
                    AbstractLazySingleton<StateHolder>.Instance.Save.lastCrownChallengeDate = 
                        currentChallenge.TillDate;

                    AbstractLazySingleton<StateHolder>.Instance.SaveGame();
                }
                // not opened 
                var enabled = AbstractLazySingleton<StateHolder>.Instance.GetConfigBooleanValue(Constants.RemoteKeys.ENABLE_CROWN_CHALLENGE.ToString());
	            // In the editor the remote flag is ignored and the challenge is always allowed.
	            if (Application.isEditor)
	            {
		            enabled = true;
	            }

                print("CROWN CHALLENGE: " + enabled);
                if (enabled) {
                    CrownChallenge.TryInit();
                }
            }
            else if (currentChallenge.TillDate > DateTime.UtcNow && currentChallenge.Name.Equals("CrownChallenge"))
            {
                // A running challenge is reloaded only if its name is "CrownChallenge".
                AbstractResourceSingleton<CrownChallenge>.Instance.Load(currentChallenge);
            }
        }

        private static void InitLevelsChallenge()
        {
            // Same flow as InitCrownChallenge, but it uses the second challenge slot,
            // lastLevelsChallengeDate, its own remote flag and the name "LevelsChallenge".
            JsonChallenge currentChallenge = save.CurrentChallenge2;

            bool challengeRunning = currentChallenge != null;
            bool challengeRunningAndExpired = challengeRunning && currentChallenge.TillDate < DateTime.UtcNow;
            

            if (!challengeRunning || challengeRunningAndExpired)
            {
                if (challengeRunning)
                {
                    AbstractLazySingleton<StateHolder>.Instance.Save.lastLevelsChallengeDate = 
                        currentChallenge.TillDate;

                    AbstractLazySingleton<StateHolder>.Instance.SaveGame();
                }
                // not opened 
                var enabled = AbstractLazySingleton<StateHolder>.Instance.GetConfigBooleanValue(Constants.RemoteKeys.ENABLE_LEVELS_CHALLENGE.ToString());
	            if (Application.isEditor)
	            {
		            enabled = true;
	            }
                print("LEVELS CHALLENGE: " + enabled);
                if (enabled)
                {
                    LevelsChallenge.TryInit();
                }
            }
            else if (currentChallenge.TillDate > DateTime.UtcNow && currentChallenge.Name.Equals("LevelsChallenge"))
            {
                AbstractResourceSingleton<LevelsChallenge>.Instance.Load(currentChallenge);
            }
        }


		private void OpenDSLView()
		{
            Views.Get<M3DSLViewHandler>().Open();
        }
        
        

        private void InitOffer()
        {
            int levelNumber = save.currentM3Puzzle;
            // A new offer is made only on levels that are multiples of 20 and only when none is
            // held. Level 40 qualifies and level 41 does not.
            if (levelNumber % 20 == 0 && AbstractLazySingleton<StateHolder>.Instance.Offer == null)
            {
                // The repeats give 1 and 2 two entries each among the five, and 0 one entry.
                int[] randomness = { 0, 1, 1, 2, 2 };
               
                int number = randomness.RandomItem();
                
                var newOffer = new JsonOffer
                {
                    number = number,
                    ends = DateTime.UtcNow.AddHours(12)
                };
                
                save.currentOffer = newOffer;
                AbstractLazySingleton<StateHolder>.Instance.SaveGame();
                // Stored in both the save and the state holder, with the "offer" notification flag
                // reset.
                AbstractLazySingleton<StateHolder>.Instance.Offer = newOffer;
                AbstractLazySingleton<StateHolder>.Instance.Notifications["offer"] = false;

            }
        }

        private void InitSuperOffer() {
            int superOfferType = AbstractLazySingleton<StateHolder>.Instance.GetConfigIntegerValue(Constants.RemoteKeys.FIRST_SPECIAL_OFFER_TYPE.ToString());
	        if (Application.isEditor)
	        {
		        // In the editor the type is forced to 0, which fails the type > 0 test below, so
		        // the super offer never starts there.
		        superOfferType = 0;
	        }
		    // Eligible when no super offer has ever existed, or when the last one ended more than
		    // 14 days ago.
		    if (save.superOffer == null || (DateTime.UtcNow - save.superOffer.ends).TotalDays > 14)
            {
                if (save.purchases == 0 && save.currentM3Puzzle > 17 && superOfferType > 0)
                {
                    var superOffer = new JsonOffer
                    {
                        number = superOfferType,
                        ends = DateTime.UtcNow.AddHours(12)
                    };

                    // The offer is written to the save and shown only after a 1 s delay. Close
                    // kills this sequence, so leaving within that second means the offer is
                    // neither saved nor shown.
                    _superOffer = DOTween.Sequence().SetDelay(1).OnComplete(() =>
                    {
                        save.superOffer = superOffer;
                        AbstractLazySingleton<StateHolder>.Instance.SaveGame();
                        AbstractMonoView<SpecialOfferViewHandler>.Instance.Open();
                    }).OnKill(() => { _superOffer = null; });
                }
            }
        }
        
        private void UpdateSuperOffer()
	    {
            if (save.superOffer != null && save.superOffer.ends > DateTime.UtcNow)
            {
                SpecialOfferButton.gameObject.SetActive(true);
                // Shows the remaining seconds of the super offer while it lasts, and otherwise
                // hides its button. Update calls this every frame.
                var timeText = TimeFormat.Format((int) (save.superOffer.ends - DateTime.UtcNow).TotalSeconds);
                SpecialOfferTimeText.text = timeText;
            }
            else
            {
                SpecialOfferButton.gameObject.SetActive(false);
            }
        }


        private void WatchRewardedVideo() {
            // The button is hidden first so the player can't tap it twice.
            SetRestoreLiveButtonVisible(false);

			// In the editor the life is granted at once, with no ad shown.
			if (Application.isEditor) {
				OnWatchedVideo();
				return;
			}
			// When no ad is ready, the button state is refreshed from the shared helper, the miss
			// is logged and a new ad load is requested.
			if (!StateHolder.IsRewardedVideoLoaded) {
				FxUtils.ShowFloatingText("Video is not available.");
				Constants.UpdateRestoreLiveButton();
				GATracker.Instance.LogEvent("UI", "WatchRewardedVideo", "VideoNotAvailable", 0);
				AdMob.Instance.CreateAndLoadRewardedAd();
				return;
			}
	        GATracker.Instance.LogEvent("UI", "WatchRewardedVideo", "StartWatching", 1);
			AbstractLazySingleton<StateHolder>.Instance.ShowRewardedVideo();
        }

        public void OnWatchedVideo() {

            // Grants nothing by itself. The life is added only when the player presses the
            // message's button.
            Views.Get<MessageViewHandler>().Open(
            StateHolder.GetTranslation("restored_life"),
            false,
            new[] {
            new ButtonValues
            {
                action = () =>
                {
                    save.lives = Mathf.Clamp(save.lives + 1, 0, 5);
                    // Resetting this time restarts the regeneration countdown from now.
                    save.lastSpentLifeDate = DateTime.UtcNow;
                    save.watchedRewardedVideosToday++;
                    AbstractLazySingleton<AudioManager>.Instance.PlayOneShot(CrownClip, 1);
                    Constants.UpdateRestoreLiveButton();
					AbstractLazySingleton<StateHolder>.Instance.SaveGame();


                    // Animates one "Lives" resource flying from the screen centre to the life
                    // counter.
                    AbstractMonoView<ResourceEmitterView>.Instance.EmitResources(
                        new Vector3(0.0f, 0.0f, -10.0f),
                        lifeCountTextMesh.transform.position,
                        "Lives",
                        1,
                        true,
                        false,
                        () => { });

                    AbstractLazySingleton<StateHolder>.Instance.UpdateLocalNotification();

                    GATracker.Instance.LogEvent("In-Game Store", "WatchRewardedVideo", "RestoreOneLife", 1);
                },
                hasPriceText = true,
                priceIconSprite = "LifeSmall"
            }
            },
            true,
            false
            );
            
        }



        /// <summary>
        /// Returns the close animation so callers can chain work on its completion, as the play
        /// button does to start the board.
        /// </summary>
        public Sequence Close () {
		    if (_superOffer != null) {
			    _superOffer.Kill ();
			    
		    }
		    SpecialOfferButton.OnClick -= ShowSpecialOffer;
			UnbindAll ();
		    // Top elements slide up by 350 and bottom elements slide down by 350, while the centre
		    // fades and scales to 0.8, over 0.45 s. base.Close runs only when the animation
		    // finishes.
		    Sequence seq = Constants.ShowCloseAnimation (
			    new List<AnimationBundle> {
				    new YOffsetAnimationBundle () { Transform = transform.Find ("UpperLeft/LifeBlock"), Y = 350 },
				    new YOffsetAnimationBundle () { Transform = restoreLifeButton.transform, Y = 350 },
				    new YOffsetAnimationBundle () { Transform = transform.Find ("UpperRight/Resources"), Y = 350 },
				    new YOffsetAnimationBundle () { Transform = transform.Find ("BottomRight/ShopButton"), Y = -350 },
				    new YOffsetAnimationBundle () { Transform = transform.Find ("BottomRight/SpecialOfferButton"), Y = -350 },
				    new YOffsetAnimationBundle () { Transform = transform.Find ("BottomLeft/DLSButton"), Y = -350 },
				    new FadeInAnimationBundle () { Transform = transform.Find ("Center") },
				    new ScaleAnimationBundle () { Transform = transform.Find ("Center"), Scale = 0.8f },
			    }, (() => {
					base.Close();
			    }),
			    0.45f
		    );
		    return seq;
	    }


		private void UpdateLivesText() {

			// With full lives no countdown is shown, and neither text is refreshed here.
			if (save.lives >= 5)
				return;

			// The next life comes at lastSpentLifeDate + FreeLifeEverySeconds. With an interval of
			// 1800 s and a life spent 600 s ago, 1200 s remain.
			DateTime date = save.lives >= 5 ? DateTime.UtcNow.AddMinutes(1) : save.lastSpentLifeDate.AddSeconds(Constants.FreeLifeEverySeconds);
			double seconds = (date - DateTime.UtcNow).TotalSeconds;

			SetLivesTimeText( TimeFormat.Format( (int) seconds ) );
			SetLivesCountText();
		}

		public void SetRestoreLiveButtonVisible(bool isVisible) {

            // While unlimited lives last, the restore button stays hidden whatever isVisible asks
            // for.
            if (save.UnlimitedLivesSecondsLeft() > 0) {
                restoreLifeButton.gameObject.SetActive(false);
                return;
            }

            restoreLifeButton.gameObject.SetActive(isVisible);
        }

		public void SetLivesTimeText(string text) {
			// Unlimited-lives time takes priority over the given text, and a null or empty text
			// leaves the current label unchanged.
			if (save.UnlimitedLivesSecondsLeft() > 0) {
				lifeTextMesh.text = TimeFormat.Format ((int) save.UnlimitedLivesSecondsLeft ());
				return;
			}
			if (!String.IsNullOrEmpty(text))
				lifeTextMesh.text = text;
		}

		public void SetLivesCountText() {
			if (save.UnlimitedLivesSecondsLeft () > 0) {
                // While unlimited lives last, the counter shows "8" turned a quarter turn.
                // Otherwise it shows the life count upright.
                lifeCountTextMesh.text = "8";
				lifeCountTextMesh.transform.SetRotationZ (-90);
			} else {
				lifeCountTextMesh.text = save.lives.ToString ();
				lifeCountTextMesh.transform.SetRotationZ (0);
			}
		}

		public void UpdateLivesButtonVisiblity() {

			if (save.UnlimitedLivesSecondsLeft() > 0) {
				addLivesButton.gameObject.SetActive (false);
				return;
			}

			// The add-lives button appears only at zero lives and while no unlimited-lives time is
			// left.
			addLivesButton.gameObject.SetActive (save.lives <= 0);
		}


        /// <summary>
        /// Runs every frame: refreshes hint notifications, life texts, the DLS button through the
        /// current behaviour and the super-offer timer.
        /// </summary>
        void Update() {
	        Constants.UpdateFreeHintNotification ();
            UpdateLivesText();
            if (bhv != null) {
                bhv.UpdateDLSButton();
            }

            UpdateSuperOffer();
	        Constants.UpdateLivesCountInM3StartView();
        }

        public void UpdateBoosters () {
            _boosters.UpdateItems();
		}

	    public void UpdateLivesCountView()
	    {
	    }
    }

    public class M3TryAgainView{
		
        /// <summary>
        /// Static fields declared without initializers, so each starts as null.
        /// </summary>
        public static object IsVisible;
		public static object Click;
		public static object ClickText;
		public static object Click1;
		public static object Click1Text;
		public static object Back;
		public static object Text;
		public static object HasPriceText;
		public static object HasTextAndPrice;
        public static object ClickColor;
		public static object Has2Buttons;
        public static object IsBallonFlewAway;
        public static object IsBombsBlew;
        public static object IsSimple;

        public static object Boosters;
	} 
}
