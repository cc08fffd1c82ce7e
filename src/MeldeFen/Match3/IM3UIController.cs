/*
 * Contract for the match-three screen UI: it shows level name, steps, rainbow meter, targets, time
 * and mechanics, reacts to win, out-of-moves, pop, glove and bomb events, plays clips with pitch
 * control, and animates the piggy bank.
 */
using System.Collections.Generic;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Puzzle;
using UnityEngine;

namespace MeldeFen.Match3
{
    public interface IM3UIController
    {
        bool IsPopViewOpen { get; }
        bool IsGloveViewOpen { get; }
        void SetLevelText(string puzzleName);
        void SetRainbowValue(int currentRainbowValue, int maxRainbowValue);
        void SetSteps(int currentStep, int maxSteps);
        void SetTargetText(List<PuzzleTargetInst> targets, PuzzleValues values);
        void UpdateColorsText();
        void UpdateColorBonusText();
        void OnChange();
        void OnBack();
        void OnLoad();
        void Clear();
        void OnWin();
        void OnOutOfMoves();
        void OpenPopView();
        void OnPopComplete();
        /// <summary>
        /// Takes the grid point to pop and an Action callback.
        /// </summary>
        void PopByPickaxe(Gamelogic.Grids.RectPoint point, System.Action callback);
        void OnPrepareToKillTwins();
        void UpdateTimeView();
        void UpdateMechanicsView();
        void HideNextButton();
        /// <summary>
        /// scale defaults to 1 and pitchChange to 0, so a call with only the clip uses those
        /// values.
        /// </summary>
        void PlayOneShot(AudioClip clip, float scale = 1, float pitchChange = 0f);
        void ChangePitch(float pitchChange);
        void ResetPitch();
        void OnButterflyGone();
        void OnBombsReady();
        void OnBombsBlow();
        Transform GetRainbowUIItem();
        Transform GetStepsTarget();
        void OnGlovePopComplete();
        void PiggyBankShow(PiggyBankController piggyBankController);
        void FinalizePiggy(PiggyBankController piggyBankController, int hintsAmount);
        /// <summary>
        /// Takes a start position, an amount and a final Action callback.
        /// </summary>
        void PiggyIncrement(PiggyBankController piggyBankController, Vector3 startPos, int amount, System.Action finalCallback);
        void SpendByKey(string boosterKey);
    }
}
