/*
 * Shows one puzzle target as a row. Init takes the picture from the prefab for the target's type
 * and colour, then writes either the start-screen text or the out-of-moves text. Both texts use
 * translation keys looked up per target type on BlackiesM3UIController, with a fallback key. The
 * start text shows only the amount and hides the check mark. The out-of-moves text shows the
 * collected value and turns the check mark on once that value reaches the amount.
 */
using System;
using Assets.MeldeFen.Match3;
using Assets.Scripts;
using Assets.Scripts.View;
using MeldeFen.Match3.Code.Puzzle;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using Items.Common;
using State;
using TMPro;
using UnityEngine;

namespace View.M3.Items
{
    public class TargetItemController : ItemController
    {
        public TextMeshPro Text;
        public GameObject Checked;

        public void Init(PuzzleTargetInst target, TargetItemType type)
        {
            GameObject go = M3Prefabs.Instance.GetGOByTargetTypeInst(target, target.tokenColor);

            M3UIController.SetPrettyPicture(gameObject, go);

            switch (type)
            {
                case TargetItemType.Start:
                    SetStartText(target);
                    break;
                case TargetItemType.OutOfMoves:
                    SetOutOfMovesText(target);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }

        private void SetOutOfMovesText(PuzzleTargetInst target)
        {
            var ptype = target.Type;
            var pv = M3Core.Instance.PuzzleValues;
            var val = pv.GetValue(ptype, target.tokenColor);
            string format;

            // The format is a translation key; a missing or empty template falls back to
            // "collected_n".
            if (!BlackiesM3UIController.OutOfMovesTextTemplates.TryGetValue(ptype, out format) || string.IsNullOrEmpty(format))
            {
                format = "collected_n";
            }

            // One-value types fill {0} with the amount only; other types fill {0} with the
            // collected value and {1} with the amount, for example 3 and 5.
            if (target.IsOneValueTargetType)
            {
                Text.text = string.Format(StateHolder.GetTranslation(format), target.amount);
            }
            else
            {
                Text.text = string.Format(StateHolder.GetTranslation(format), val, target.amount);
            }

            // A collected value of 5 against an amount of 5 shows the check mark; 4 hides it.
            bool active = M3Core.Instance.PuzzleValues.GetValue(target.Type, target.tokenColor) >= target.amount;

            Checked.SetActive(active);
        }

        private void SetStartText(PuzzleTargetInst target)
        {
            string format;

            // Missing or empty start templates fall back to the "collect_n" key.
            if (!BlackiesM3UIController.StartTextTemplates.TryGetValue(target.Type, out format) || string.IsNullOrEmpty(format))
            {
                format = "collect_n";
            }

            // Start text goes through the platform-dependent localization, while the out-of-moves
            // text uses StateHolder translations.
            Text.text = string.Format(Constants.GetPlatformDependentLocalization(format), target.amount);
            Checked.SetActive(false);
        }

        public enum TargetItemType
        {
            Start,
            OutOfMoves,
        }
    }
}
