/*
 * Pause-menu actions for the hop-over mode: leaving to the levels scene and restarting the current
 * puzzle.
 */
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using DG.Tweening;
using Fx;
using Gamelogic.Extensions;
using UnityEngine;

namespace View.PauseViewBahaviour
{
    public class HopOverPauseViewBehaviour : SimpleSingleton<HopOverPauseViewBehaviour>, IPauseViewBehaviour
    {
        public void OpenLevelsView()
        {
            // Stops every running tween before leaving, so none keeps acting during the scene
            // change.
            DOTween.KillAll();
            Constants.BackToHopoverLevelsScene();
        }

        public void Restart()
        {
            // Restart is ignored while in-game actions are blocked.
            if (!InGameMouseHandler.canDoActions)
            {
                return;
            }

            Views.Get<PauseViewHandler>().Close();
            // The puzzle is reloaded in the fader's callback, with 0.2 as the timing argument.
            Fader.Instance.FadeInOut(() =>
            {
                Singleton<InputController>.Instance.LoadPuzzle();
            }, .2f);
        }
    }
}
