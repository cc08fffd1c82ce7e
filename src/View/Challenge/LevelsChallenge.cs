/*
 * Runs a 48-hour levels challenge on the match-3 start screen. Each click on the victory view's
 * next button queues a step that raises the win count without a cap, plays a sound, opens the win
 * view and saves the state. The state goes to the save's CurrentChallenge2, a slot separate from
 * the crown challenge's. The start button opens the same win view in rules mode. The challenge
 * ends when time runs out, or when the start view is visible and the win count has reached the
 * last chest level; it then fades the button, clears its save slot and deactivates itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using DG.Tweening;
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
using UnityEngine.Serialization;

namespace View.Challenge
{
    public class LevelsChallenge : AbstractResourceSingleton<LevelsChallenge>
    {
        [FormerlySerializedAs("Button")]
        public tk2dUIItem button;
        [FormerlySerializedAs("TimeText")]
        public tk2dTextMesh timeText;
        [FormerlySerializedAs("WinView"), FormerlySerializedAs("OnWinView")]
        public WinLevelsChallengeView winView;
        [FormerlySerializedAs("GetCrownSound")]
        public AudioClip getCrownSound;

        /// <summary>
        /// UTC end time, set by InitNew or Load and counted down in Update.
        /// </summary>
        DateTime till;
        private KeyListener _keyListener;

        /// <summary>
        /// Levels won during this challenge; compared with MaxWon to end the challenge early.
        /// </summary>
        private int _won;

        
        void Awake()
        {
            button.transform.SetParent(M3StartViewHandler.Instance.Center);
            button.gameObject.SetActive(true);
            winView.gameObject.SetActive(false);
            _keyListener = KeyListener.Instance;

            button.OnClick += OpenRulesView;
        }


        /// <summary>
        /// Sends the current state snapshot with the rulesView flag set, so the win view receives
        /// the current win count plus that flag.
        /// </summary>
        private void OpenRulesView()
        {
            var args = ToJson();
            args.Args.flags["rulesView"] = true;
            winView.OpenWithArgs(args);
        }


        private void OnEnable()
        {
            _keyListener.EscapeButtonEvent += Escape;
            SimpleSingleton<M3VictoryViewBehavior>.Instance.M3VictoryClickNextEvent += ClickNext;
        }


        private void OnDisable()
        {
            _keyListener.EscapeButtonEvent -= Escape;
            SimpleSingleton<M3VictoryViewBehavior>.Instance.M3VictoryClickNextEvent -= ClickNext;
        }


        /// <summary>
        /// Closes the win view if it is open and records it in the list the escape event passes in.
        /// </summary>
        private void Escape(List<object> obj)
        {
            var views = new SimpleView[]
            {
                winView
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
            if (button.gameObject.activeInHierarchy)
            {
                // Example: a till 30.9 seconds away shows 30 seconds; once till has passed, the
                // clamp holds 0 and the challenge ends.
                int left = Mathf.Clamp((int)(till - DateTime.UtcNow).TotalSeconds, 0, int.MaxValue);
                timeText.text = TimeFormat.Format(left);

                // True once the start view is visible and the win count is at or above MaxWon.
                var playFromAnotherPlace = M3StartViewHandler.Instance.IsVisible && !(_won < MaxWon);
                if (left <= 0 || playFromAnotherPlace)
                    ChallengeIsOver();
            }
        }

        /// <summary>
        /// Last entry of WinLevelsChallengeView.ChestLevels, used as the win count that finishes
        /// the challenge.
        /// </summary>
        static int MaxWon => WinLevelsChallengeView.ChestLevels.Last();

        void ChallengeIsOver()
        {
            if (winView.gameObject.activeSelf)
                winView.Close();

            // Awake moved the button under the start view's Center, so deactivating this object
            // leaves the button shown; the fade's OnKill hides it instead.
            Constants.FancyFadeUp(button.transform, 1, 1.5f).OnKill(() =>
            {
                button.gameObject.SetActive(false); 
            });
            StateHolder.Instance.Save.CurrentChallenge2 = null;
            // Storing till makes TryInit wait 3 days from this end time before the next challenge.
            SetLastLevelsChallengeDate(till);
            StateHolder.Instance.SaveGame();
            
            gameObject.SetActive(false);
            GATracker.Instance.LogEvent("Balance", "LevelsChallengeOver", M3Core.Instance.GetLevelLabel(), 1);
        }

        void ClickNext()
        {
            M3StartViewHandler.Instance.preOpenActions.Enqueue(() =>
            {
                // Counting up before OpenWinView and Commit lets both of them see the new total.
                IncWon();

                AudioManager.Instance.PlayOneShot(getCrownSound, 1);
                OpenWinView();
                Commit();
            });
        }

        public void IncWon()
        {
            // Only the range of an int limits the count, unlike the crown challenge's cap of 3.
            _won = Mathf.Clamp(_won + 1, 0, int.MaxValue);
            GATracker.Instance.LogEvent("Balance", "LevelsChallengeInc", M3Core.Instance.GetLevelLabel(), 1);
        }

        public void OpenWinView()
        {
            winView.OpenWithArgs(ToJson());
        }

        public void Commit()
        {
            StateHolder.Instance.Save.CurrentChallenge2 = ToJson();
            StateHolder.Instance.SaveGame();
            UpdateText();
        }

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
                    {"won", _won}
                }
            };
        }

        JsonChallenge ToJson()
        {
            return new JsonChallenge()
            {
                Name = GetType().Name,
                TillDate = till,
                Args = GetArgs()
            };
        }

        void UpdateText()
        {
        }

        void InitNew()
        {
            var args = new JsonArgs();
            // Resets both the field and the saved value to 0 in one step.
            args.ints.Add("won", _won = 0);

            double hours = 48;
            // The end time also goes into lastLevelsChallengeDate at the start, so the wait for
            // the next challenge is measured from this end time even before it is reached.
            till = DateTime.UtcNow.AddHours(hours);
            SetLastLevelsChallengeDate(till);

            LoadArgs(args);

            StateHolder.Instance.Save.CurrentChallenge2 = ToJson();
            StateHolder.Instance.SaveGame();
        }

        public static void TryInit()
        {
            var days = (DateTime.UtcNow - GetLastChallengeDate()).TotalDays;
            var enoughTimePassed = days >= 3;
            int level = StateHolder.Instance.Save.currentM3Puzzle;
            var levelected = level > 40;

            // Starts only when at least 3 days have passed since the stored date and the puzzle
            // index is above 40. For example, 2.9 days or puzzle 40 keeps it off.
            if (enoughTimePassed && levelected)
                Instance.InitNew();
        }


        /// <summary>
        /// Reads the save's lastLevelsChallengeDate field; SetLastLevelsChallengeDate below writes
        /// it.
        /// </summary>
        private static DateTime GetLastChallengeDate()
        {
            return StateHolder.Instance.Save.lastLevelsChallengeDate;
        }


        private static void SetLastLevelsChallengeDate(DateTime till)
        {
            StateHolder.Instance.Save.lastLevelsChallengeDate = till;
        }


        /// <summary>
        /// Restores the end time and win count from a saved JsonChallenge.
        /// </summary>
        public void Load(JsonChallenge challenge)
        {
            till = challenge.TillDate;
            LoadArgs(challenge.Args);
        }
    }
}
