using System;
using Assets.Scripts;
using Assets.Scripts.Json;
using Assets.Scripts.Utils;
using Assets.Scripts.View;
using Fx;
using State;
using TMPro;
using UnityEngine;

namespace View.Challenge
{
    /// <summary>
    /// The mountain event's screen in the match-three scene, which the start view opens first while
    /// the intent is "MountainChallenge": the time left, the event's lives and the wins climbed.
    /// OK opens the start view with the mountain rules; closing it otherwise leaves the event for
    /// the tree scene.
    /// </summary>
    public class MountainView : AbstractAnimatedView
    {
        public TextMeshPro TimeText;
        public TextMeshPro LivesText;
        public TextMeshPro WonText;

        private bool _isPlaying;

        private static bool IsRunning
        {
            get
            {
                var challenge = MountainChallenge.ChallengeValue;
                return challenge != null && challenge.TillDate > DateTime.UtcNow;
            }
        }

        protected override void InitContent()
        {
            _isPlaying = false;
            UpdateTexts();
        }

        void Update()
        {
            UpdateTexts();
        }

        private void UpdateTexts()
        {
            var challenge = MountainChallenge.ChallengeValue;
            if (challenge == null)
                return;
            int won;
            challenge.Args.ints.TryGetValue("won", out won);
            TimeText.text = TimeFormat.Format(Mathf.Clamp((int)(challenge.TillDate - DateTime.UtcNow).TotalSeconds, 0, int.MaxValue));
            LivesText.text = challenge.lives.ToString();
            WonText.text = won.ToString();
        }

        /// <summary>
        /// The start view is opened while this view is still active, which lets it go on. With no
        /// event life left the lives only shake; an ended event is left.
        /// </summary>
        protected override void OkButtonClick()
        {
            if (IsRunning && MountainChallenge.ChallengeValue.lives <= 0)
            {
                Constants.ShakeScale(1, LivesText.transform);
                return;
            }
            _isPlaying = IsRunning;
            if (_isPlaying)
            {
                var startView = M3StartViewHandler.Instance;
                startView.Open(new MountainBehaviour(new M3StartViewHandler.M3StartBehaviour(startView), this));
            }
            Close();
        }

        protected override void DoWhenClosed()
        {
            if (_isPlaying)
                return;
            StateHolder.Instance.intent = null;
            M3Core.Instance.Clear();
            Fader.Instance.LoadScene("TreeScene");
        }

        /// <summary>
        /// The usual start rules, but a game costs one of the event's lives instead of the player's
        /// own, a win gives it back and counts one more win climbed.
        /// </summary>
        private class MountainBehaviour : M3StartViewHandler.IM3StartBehaviour
        {
            private readonly M3StartViewHandler.IM3StartBehaviour _inner;
            private readonly MountainView _view;

            public MountainBehaviour(M3StartViewHandler.IM3StartBehaviour inner, MountainView view)
            {
                _inner = inner;
                _view = view;
            }

            private static JsonChallenge Challenge
            {
                get { return MountainChallenge.ChallengeValue; }
            }

            public string GetPuzzleName() { return _inner.GetPuzzleName(); }
            public NewPuzzleJson LoadPuzzleFile(string puzzleName) { return _inner.LoadPuzzleFile(puzzleName); }
            public void UpdateDLSButton() { _inner.UpdateDLSButton(); }
            public void Open() { _inner.Open(); }
            public void UpdateRestoreLiveButton() { _inner.UpdateRestoreLiveButton(); }
            public void Close() { _inner.Close(); }

            public bool HasLivesToPlay()
            {
                return IsRunning && Challenge.lives > 0;
            }

            /// <summary>
            /// Back to the mountain view, which shows the lives and when the event ends.
            /// </summary>
            public void OutOfLives()
            {
                M3StartViewHandler.Instance.Close();
                _view.Open();
            }

            public void BackButton()
            {
                StateHolder.Instance.intent = null;
                _inner.BackButton();
            }

            public void SpendLife()
            {
                // As with the player's lives, the refill countdown starts at a spend from full.
                if (Challenge.lives >= 5)
                    Challenge.lastSpentLifeDate = DateTime.UtcNow;
                Challenge.lives = Mathf.Clamp(Challenge.lives - 1, 0, 5);
            }

            public void Win()
            {
                Challenge.lives = Mathf.Clamp(Challenge.lives + 1, 0, 5);
                int won;
                Challenge.Args.ints.TryGetValue("won", out won);
                Challenge.Args.ints["won"] = won + 1;
                // The usual win gives back a life of the player's own, which this game never took:
                // taking one first leaves the count unchanged (the usual win clamps it to 0..5).
                StateHolder.Instance.Save.lives--;
                _inner.Win();
            }
        }
    }
}
