using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using TMPro;
using UnityEngine;
using View.M3.DLS;

namespace View.Challenge
{
    /// <summary>
    /// The wins event's popup: the wins so far and one chest slot per ChestLevels entry, holding
    /// the matching ChestProducts prize. Opened after a win it gives the chest whose level was just
    /// reached, and the start view opens once it is closed; opened with the "rulesView" flag it
    /// only shows the rules and the progress.
    /// </summary>
    public class WinLevelsChallengeView : AbstractAnimatedView
    {
        /// <summary>
        /// Wins needed for each chest, in rising order; the last one ends the event.
        /// </summary>
        public static readonly IEnumerable<int> ChestLevels = new[] { 3, 6, 10 };

        public ChestSlotItems ChestSlots;
        public DLSProduct[] ChestProducts;
        public TextMeshPro WonText;
        public GameObject Rules;

        private int _won;
        private bool _isRulesView;

        public void OpenWithArgs(JsonChallenge challenge)
        {
            challenge.Args.ints.TryGetValue("won", out _won);
            bool isRulesView;
            challenge.Args.flags.TryGetValue("rulesView", out isRulesView);
            _isRulesView = isRulesView;

            Open();

            if (_isRulesView)
            {
                return;
            }
            // Each win count is passed once, so a chest is given only on the win that reaches it.
            var chest = ChestLevels.ToList().IndexOf(_won);
            if (chest >= 0)
            {
                ChestProducts[chest].Acquire();
                Constants.ShakeScale(1, ChestSlots.Items[chest].transform);
                Analytics.GATracker.Instance.LogEvent("Balance", "LevelsChallengeChest", _won.ToString(), 1);
            }
        }

        protected override void InitContent()
        {
            WonText.text = _won.ToString();
            Rules.SetActive(_isRulesView);

            ChestSlots.Clear();
            int i = 0;
            foreach (var level in ChestLevels)
            {
                var slot = ChestSlots.AddOne();
                slot.Init(ChestSlots, ChestProducts[i++]);
                slot.textMesh.text = Mathf.Min(_won, level) + "/" + level;
            }
        }

        protected override void DoWhenClosed()
        {
            if (!_isRulesView)
            {
                Views.Get<M3StartViewHandler>().Open();
            }
        }
    }
}
