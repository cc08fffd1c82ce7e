using System;
using Assets.Scripts;
using Assets.Scripts.Json;
using Fx;
using MeldeFen.TK2DEasyBinding.MonoView;
using State;
using Tree;

namespace View.Challenge
{
    /// <summary>
    /// Mountain event: for Constants.MountainChallengeDurationHours, every
    /// Constants.MountainChallengeEveryDays days, the title view shows a button that starts the
    /// match-three scene in the mountain mode, with the event's own five lives (refilled by
    /// StateHolder) and a count of the wins climbed. Kept in the save's third challenge slot.
    /// </summary>
    public class MountainChallenge : AbstractResourceSingleton<MountainChallenge>
    {
        public ChallengeButton button;

        DateTime till;
        private ChallengeButton _button;

        /// <summary>
        /// The running or last event as saved; null before the first one.
        /// </summary>
        public static JsonChallenge ChallengeValue
        {
            get { return StateHolder.Instance.Save.CurrentChallenge3; }
        }

        void Update()
        {
            if (_button != null && till < DateTime.UtcNow)
                ChallengeIsOver();
        }

        /// <summary>
        /// Removes the button, clears the saved event and starts the wait for the next one from its
        /// end.
        /// </summary>
        void ChallengeIsOver()
        {
            Destroy(_button.gameObject);
            _button = null;
            StateHolder.Instance.Save.CurrentChallenge3 = null;
            SetLastChallengeDate(till);
            StateHolder.Instance.SaveGame();
        }

        void ShowButton()
        {
            if (_button != null)
                return;
            _button = AbstractMonoView<TitleViewHandler>.Instance.challengeButtons.AddInstance(Instantiate(button));
            _button.uiItem.OnClick += Play;
        }

        /// <summary>
        /// The intent makes the start view open the mountain view first.
        /// </summary>
        void Play()
        {
            if (TreeView.IsLocked)
                return;
            StateHolder.Instance.intent = GetType().Name;
            DG.Tweening.DOTween.KillAll();
            Fader.Instance.LoadScene("M3Scene");
        }

        /// <summary>
        /// Starts an event with full lives and stores its end as the last mountain date at once,
        /// so the next wait runs from this end time.
        /// </summary>
        void InitNew()
        {
            till = DateTime.UtcNow.AddHours(Constants.MountainChallengeDurationHours);
            SetLastChallengeDate(till);

            var args = new JsonArgs();
            args.ints.Add("won", 0);
            StateHolder.Instance.Save.CurrentChallenge3 = new JsonChallenge
            {
                Name = GetType().Name,
                TillDate = till,
                lives = 5,
                lastSpentLifeDate = DateTime.UtcNow,
                Args = args
            };
            StateHolder.Instance.SaveGame();
            ShowButton();
        }

        /// <summary>
        /// Starts a new event only when MountainChallengeEveryDays days have passed since the last
        /// end date.
        /// </summary>
        public static void TryInit()
        {
            var days = (DateTime.UtcNow - StateHolder.Instance.Save.lastMountainChallengeDate).TotalDays;
            print("try init mountain challenge: days passed " + days);

            if (days >= Constants.MountainChallengeEveryDays)
                Instance.InitNew();
        }

        public static void SetLastChallengeDate(DateTime date)
        {
            StateHolder.Instance.Save.lastMountainChallengeDate = date;
        }

        public void Load(JsonChallenge challenge)
        {
            till = challenge.TillDate;
            ShowButton();
        }
    }
}
