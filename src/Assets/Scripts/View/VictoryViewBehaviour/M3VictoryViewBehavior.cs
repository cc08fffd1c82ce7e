/*
 * Victory behaviour for match-three. Next advances the board's puzzle name, then either loads the
 * tree scene after the last puzzle or resets the board, raises M3VictoryClickNextEvent, reopens
 * the start view, closes the victory view and may show an interstitial ad. OnOpen saves the game.
 */
using System;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Ads;
using Assets.Scripts.Domain;
using Assets.Scripts.View.Attribute;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Fx;
using Gamelogic.Extensions;
using Platform;
using State;

namespace Assets.Scripts.View.VictoryViewBehaviour
{
    public class M3VictoryViewBehavior : SimpleSingleton<M3VictoryViewBehavior>, IVictoryViewBehavior
    {
        public void OnClickNext()
        {
            M3BoardViewHandler m3BoardViewHandler = Views.Get<M3BoardViewHandler>();
            // The next name is set even when the tree scene is loaded instead.
            m3BoardViewHandler.m3Core.puzzleName = m3BoardViewHandler.m3Core.EditorUtils.GetNextName();

            JsonSave save = StateHolder.Instance.Save;

            int value0;

            // A currentM3Puzzle at or above totalM3Puzzles takes the exit to the tree scene.
            if (save.currentM3Puzzle >= StateHolder.Instance.Index.totalM3Puzzles)
            {
                DOTween.KillAll();
                global::Fx.Fader.Instance.LoadScene("TreeScene");
            }
            else
            {
                Gamelogic.Extensions.Singleton<M3Core>.Instance.Clear();

                if (M3VictoryClickNextEvent != null)
                {
                    M3VictoryClickNextEvent();
                }

                m3BoardViewHandler.OpenStartView();
                
                m3BoardViewHandler.HidePiggyBank();
                
                
                Views.Get<VictoryViewHandler>().Close();
                AbstractLazySingleton<global::MeldeFen.TK2DEasyBinding.MonoView.AudioManager>.Instance.SmoothStopAllMusic();


                value0 = StateHolder.Instance.GetConfigIntegerValue(Constants.RemoteKeys.IINTERSTITIAL_INTERVAL_M3.ToString());
                // Shows an ad every value0 played games, for example games 3, 6 and 9 with a value
                // of 3; dev builds always show it.
                if (save.playedM3Games % value0 == 0 || Platform.Platf.Inst.IsDev)
                {
                    SimpleSingleton<AdMob>.Instance.ShowInterstitial();
                }
            }
        }

        public void PlayCrownSound()
        {
            AbstractLazySingleton<global::MeldeFen.TK2DEasyBinding.MonoView.AudioManager>.Instance.PlayOneShot(AbstractMonoView<M3BoardViewHandler>.Instance.M3Victory, 0.4f);
        }

        public void TryToShowRateUsPrompt()
        {
            M3BoardViewHandler m3BoardViewHandler = Views.Get<M3BoardViewHandler>();
            string currentPuzzzleName = m3BoardViewHandler.m3Core.puzzleName;

            // The level number is the second dash-separated part of the puzzle name, so a name
            // without a dash throws. For example "x-34" gives 34, and 34 % 17 == 0 shows the
            // prompt unless the player opted out.
            int currentLevelNumber = int.Parse(
                currentPuzzzleName.Split('-')[1]
            );
            
            bool ShowRateUS = currentLevelNumber % 17 == 0;
            if (ShowRateUS && !AbstractLazySingleton<StateHolder>.Instance.Save.dontAskRateUs)
            { 
                Constants.ShowRateUsPrompt();
                return;
            }
        }

        /// <summary>
        /// Raised in OnClickNext after the board is cleared and before the start view opens.
        /// </summary>
        public event Action M3VictoryClickNextEvent;

        public void OnOpen()
        {
            AbstractLazySingleton<StateHolder>.Instance.SaveGame();
        }
    }
}
