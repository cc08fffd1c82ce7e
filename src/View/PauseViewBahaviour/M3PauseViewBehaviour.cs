/*
 * Pause-menu actions for the match-three mode: returning to TreeScene, and restarting the board
 * behind a fade, after which M3RestartEvent notifies subscribers.
 */
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.View;
using Assets.Scripts.View.Attribute;
using MeldeFen.TK2DEasyBinding.MonoView;
using Fx;
using Gamelogic.Extensions;
using System;
using UnityEngine;

namespace View.PauseViewBahaviour
{
    public class M3PauseViewBehaviour : SimpleSingleton<M3PauseViewBehaviour>, IPauseViewBehaviour
    {
        public event Action M3RestartEvent;

        public void OpenLevelsView()
        {
            // Stopping the music and clearing the core are handed to the fader as its callback for
            // the scene load.
            Fader.Instance.LoadScene("TreeScene",
                        () =>
                        {
                            AudioManager.Instance.StopAllMusic();
                            Singleton<M3Core>.Instance.Clear();
                        });
        }

        public void Restart()
        {
            // The reset runs inside the FadeIn callback; the board is closed and reopened before
            // FadeOut is called.
            Fader.Instance.FadeIn(() =>
            {
                Singleton<M3Core>.Instance.Clear();
                AudioManager.Instance.StopAllMusic();
                Views.Get<M3BoardViewHandler>().Close();
                Views.Get<PauseViewHandler>().CloseNoAnimation();
                Views.Get<M3BoardViewHandler>().Open();
                Fader.Instance.FadeOut();
                // Raised last, after the fresh board is open.
                OnM3RestartEvent();
            });
        }

        protected virtual void OnM3RestartEvent()
        {
            // Copying the delegate first keeps the null check and the call on the same list, even
            // if a subscriber detaches in between.
            var handler = M3RestartEvent;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
