/*
 * Runs a timed crown challenge on the match-3 start screen. A start button opens the rules. Each
 * click on the victory view's next button raises the crown count, up to three, and each crown adds
 * one more booster when the next puzzle loads. Leaving the out-of-moves view with crowns first
 * shows a warning; a second exit, or a restart, resets the count. Commit writes progress and the
 * end time to the save's CurrentChallenge, and when the timer runs out the challenge clears that
 * slot, records its end time and deactivates itself.
 */
using System;
using System.Collections.Generic;
using Analytics;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts;
using Assets.Scripts.Json;
using Assets.Scripts.Utils;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using Assets.Scripts.View.VictoryViewBehaviour;
using MeldeFen.TK2DEasyBinding.MonoView;
using Core;
using Gamelogic.Extensions;
using State;
using UnityEngine;
using View.PauseViewBahaviour;
using Object = UnityEngine.Object;

namespace View.Challenge
{
    public class CrownChallenge : AbstractResourceSingleton<CrownChallenge>
    {
        public tk2dUIItem Button;
        public tk2dTextMesh ButtonText;
        public tk2dSprite ButtonSprite;
        public tk2dSprite WarningSprite;
        public GameObject Warning;
        public tk2dTextMesh TimeText;
        public CrownChallengeRulesView RulesView;
        public NewCrownView NewCrownView;
        public AudioClip GetCrownSound;
        public GameObject[] Boosters;

        /// <summary>
        /// UTC end time of the current challenge; Update counts down to it.
        /// </summary>
        public DateTime Till;

        M3StartViewHandler _startView;
        M3OutOfMovesViewHandler _outOfMovesView;
        M3BoardViewHandler _boardView;
        private KeyListener _keyListener;

        /// <summary>
        /// Crowns held, kept between 0 and 3; it decides both the booster reward and the button
        /// icon.
        /// </summary>
        private int _won;
        /// <summary>
        /// Victories counted since the last reset, without the cap of 3, and sent to analytics when
        /// progress resets.
        /// </summary>
        private int _wonPerRound;

        /// <summary>
        /// The view singletons are cached here because OnEnable, which Unity calls after Awake,
        /// subscribes to their events. The button click is wired once here and is not removed in
        /// OnDisable.
        /// </summary>
        void Awake()
        {
            Button.transform.SetParent(M3StartViewHandler.Instance.Center);
            Button.gameObject.SetActive(true);
            RulesView.gameObject.SetActive(false);
            NewCrownView.gameObject.SetActive(false);

            _startView = M3StartViewHandler.Instance;
            _outOfMovesView = M3OutOfMovesViewHandler.Instance;
            _boardView = M3BoardViewHandler.Instance;
            _keyListener = KeyListener.Instance;

            Button.OnClick += OpenRulesView;
        }

        private void OpenRulesView()
        {
            RulesView.Open();
        }

        private void OnEnable()
        {
            _outOfMovesView.ExitEvent += OnExitEvent;
            _outOfMovesView.ContinueEvent += OnContinueEvent;
            _boardView.PuzzleLoadedEvent += OnPuzzleLoaded;
            _keyListener.EscapeButtonEvent += OnEscape;
            SimpleSingleton<M3VictoryViewBehavior>.Instance.M3VictoryClickNextEvent += OnClickNext;
            SimpleSingleton<M3PauseViewBehaviour>.Instance.M3RestartEvent += OnClickRestart;
        }


        private void OnDisable()
        {
            _outOfMovesView.ExitEvent -= OnExitEvent;
            _outOfMovesView.ContinueEvent -= OnContinueEvent;
            _boardView.PuzzleLoadedEvent -= OnPuzzleLoaded;
            _keyListener.EscapeButtonEvent -= OnEscape;
            SimpleSingleton<M3VictoryViewBehavior>.Instance.M3VictoryClickNextEvent -= OnClickNext;
            SimpleSingleton<M3PauseViewBehaviour>.Instance.M3RestartEvent -= OnClickRestart;
        }


        /// <summary>
        /// Hiding the warning here means the next exit asks again instead of leaving at once.
        /// </summary>
        private void OnContinueEvent()
        {
            if (Warning.gameObject.activeSelf)
                Warning.SetActive(false);
        }


        private void OnClickRestart()
        {
            ResetProgress();
        }


        /// <summary>
        /// Closes only the first open view, checking NewCrownView before RulesView, and records it
        /// in the list the escape event passes in.
        /// </summary>
        private void OnEscape(List<object> obj)
        {
            var views = new SimpleView[]
            {
                NewCrownView,
                RulesView
            };

            foreach (var view in views)
            {
                if (view.gameObject.activeSelf)
                {
                    view.Close();
                    obj.Add(view);
                    return;
                }
            }
        }

        void Update()
        {
            if (Button.gameObject.activeInHierarchy)
            {
                // Seconds left, truncated and clamped so that a past Till shows 0; for example,
                // Till 90.7 seconds ahead gives 90.
                int left = Mathf.Clamp((int)(Till - DateTime.UtcNow).TotalSeconds, 0, int.MaxValue);
                TimeText.text = TimeFormat.Format(left);

                if (left <= 0)
                    ChallengeIsOver();
            }
        }

        /// <summary>
        /// Clearing CurrentChallenge and storing Till as lastCrownChallengeDate makes TryInit wait
        /// 7 days from this end time before it starts another challenge. Deactivating the object
        /// also runs OnDisable, which drops the event handlers.
        /// </summary>
        void ChallengeIsOver()
        {
            if (RulesView.gameObject.activeSelf)
                RulesView.Close();

            if (NewCrownView.gameObject.activeSelf)
                NewCrownView.Close();

            if (Warning.gameObject.activeSelf)
                Warning.SetActive(false);

            Button.gameObject.SetActive(false);
            StateHolder.Instance.Save.CurrentChallenge = null;
            StateHolder.Instance.Save.lastCrownChallengeDate = Till;
            StateHolder.Instance.SaveGame();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Rewards add up: 1 crown gives BombMatch5, 2 crowns also give RainbowToken, and 3 crowns
        /// add SmartRocketPackToken as well. A count of 0 gives nothing.
        /// </summary>
        void OnPuzzleLoaded()
        {
            if (_won == 1)
                M3Core.Instance.AddBoosterByName("BombMatch5");
            else if (_won == 2)
            {
                M3Core.Instance.AddBoosterByName("BombMatch5");
                M3Core.Instance.AddBoosterByName("RainbowToken");
            }
            else if (_won == 3)
            { 
                M3Core.Instance.AddBoosterByName("BombMatch5");
                M3Core.Instance.AddBoosterByName("RainbowToken");
                M3Core.Instance.AddBoosterByName("SmartRocketPackToken");
            }
        }

        /// <summary>
        /// Exit takes two steps when crowns are held. The first call shows a warning with the
        /// current crown sprite. Only a call made while that warning is showing, or any call with
        /// no crowns, really exits and wipes progress.
        /// </summary>
        void OnExitEvent()
        {
            if (Warning.activeSelf || _won == 0)
            {
                _outOfMovesView.Exit();
                Warning.SetActive(false);
                ResetProgress();
                return;
            }

            WarningSprite.SetSprite("Crown" + _won);
            Warning.SetActive(true);
        }

        /// <summary>
        /// Zeroes the crowns and logs the round's victory count only when it is positive. It then
        /// saves and refreshes the button through Commit.
        /// </summary>
        private void ResetProgress()
        {
            _won = 0;

            if (_wonPerRound > 0)
            {
                GATracker.Instance.LogEvent("Balance", "CrownRoundComplete", M3Core.Instance.GetLevelLabel(), _wonPerRound);
                _wonPerRound = 0;
            }

            Commit();
        }

        void OnClickNext()
        {
            // The update is queued on the start view's preOpenActions instead of running inside
            // the victory click handler.
            M3StartViewHandler.Instance.preOpenActions.Enqueue(() =>
            {
                int oldVal = _won;
                // Example: with 3 crowns the clamp keeps 3, so oldVal equals _won. No crown view
                // opens and nothing is saved; the start view opens directly.
                _won = Mathf.Clamp(_won + 1, 0, 3);
                _wonPerRound++;

                if (oldVal != _won)
                {
                    AudioManager.Instance.PlayOneShot(GetCrownSound, 1);
                    NewCrownView.Open(_won);
                    Commit();
                }
                else
                    Views.Get<M3StartViewHandler>().Open();
            });
        }

        void Commit()
        {
            StateHolder.Instance.Save.CurrentChallenge = ToJson();
            StateHolder.Instance.SaveGame();
            UpdateText();
        }

        /// <summary>
        /// If args has no "won" entry, TryGetValue leaves won at its default of 0.
        /// </summary>
        public void LoadArgs(JsonArgs args)
        {
            int won;
            args.ints.TryGetValue("won", out won);

            _won = won;
            UpdateText();
        }

        JsonArgs GetArgs()
        {
            return new JsonArgs
            {
                ints =
                {
                    {"won", _won},
                    {"wonPerRound", _wonPerRound}
                }
            };
        }

        public JsonChallenge ToJson()
        {
            return new JsonChallenge()
            {
                Name = GetType().Name,
                TillDate = Till,
                Args = GetArgs()
            };
        }

        /// <summary>
        /// Zero crowns shows the generic icon at scale 1.7; counts 1 to 3 show the matching
        /// numbered crown sprite at scale 1.
        /// </summary>
        void UpdateText()
        {
            ButtonText.text = "Won: " + _won;
            string frameName = _won <= 0 ? "Crown_Icon" : "Crown" + _won;
            float scale = _won <= 0 ? 1.7f : 1;

            ButtonSprite.SetSprite(frameName);
            ButtonSprite.scale = Vector3.one * scale;
        }

        /// <summary>
        /// Starts a 4-hour challenge with zero crowns and saves it at once. The end time goes into
        /// lastCrownChallengeDate right at the start.
        /// </summary>
        void InitNew()
        {
            var args = new JsonArgs();
            args.ints.Add("won", 0);
            args.ints.Add("wonPerRound", 0);

            double hours = 4;
            Till = DateTime.UtcNow.AddHours(hours);
            StateHolder.Instance.Save.lastCrownChallengeDate = Till;

            LoadArgs(args);

            StateHolder.Instance.Save.CurrentChallenge = ToJson();
            StateHolder.Instance.SaveGame();
        }

        public static void TryInit()
        {
            // Days since the stored challenge end date.
            var days = (DateTime.UtcNow - StateHolder.Instance.Save.lastCrownChallengeDate).TotalDays;
            var enoughTimePassed = days >= 7;
            int level = StateHolder.Instance.Save.currentM3Puzzle;
            var levelected = level > 50;

            print("try init crown challenge: days passed " + days + " level: " + (levelected ? "enabled" : "disabled"));

            // A new challenge starts only when at least 7 days have passed and the current puzzle
            // index is above 50. For example, 7.5 days with puzzle 51 qualifies, but puzzle 50
            // does not.
            if (enoughTimePassed && levelected)
                Instance.InitNew();
        }

        /// <summary>
        /// Restores a saved challenge's end time and crown count.
        /// </summary>
        public void Load(JsonChallenge challenge)
        {
            Till = challenge.TillDate;
            LoadArgs(challenge.Args);
        }
    }

    /// <summary>
    /// Saved form of a challenge: its type name, end time and argument bag, plus a life count and
    /// the time a life was last spent.
    /// </summary>
    public class JsonChallenge
    {
        public string Name;
        public DateTime TillDate;
        public DateTime lastSpentLifeDate;
        public int lives;
        public JsonArgs Args;

        /// <summary>
        /// Pulls a last-spent-life time that lies in the future back to the current UTC time.
        /// </summary>
        public void ClampLastSpentLifeDate()
        {
            if (lastSpentLifeDate > DateTime.UtcNow)
                lastSpentLifeDate = DateTime.UtcNow;
        }
    }
}
