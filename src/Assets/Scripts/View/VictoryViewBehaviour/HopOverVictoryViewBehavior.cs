/*
 * Victory behaviour for the hop-over game. Next either leaves for the level list after the last
 * level of a pack, or closes the victory view and fades into the next puzzle. It also plays the
 * crown sound and offers a rate-us prompt on three fixed levels.
 */
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Ads;
using Assets.Scripts.Domain;
using Assets.Scripts.View.Attribute;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using Platform;
using State;

namespace Assets.Scripts.View.VictoryViewBehaviour
{
    public class HopOverVictoryViewBehavior : SimpleSingleton<HopOverVictoryViewBehavior>, IVictoryViewBehavior
    {
        public void OnClickNext() {
            // Ignored while the board disallows actions.
            if(!InGameMouseHandler.canDoActions) {
                return;
            }
            
            if(AbstractLazySingleton<Settings>.Instance.IsLastLevelInPack(InputController.save)) {
                // All tweens are killed before the scene change.
                DOTween.KillAll();
                Constants.BackToHopoverLevelsScene();
            }else {
                Views.Get<VictoryViewHandler>().Close();
                global::Fx.Fader.Instance.FadeInOut(Singleton<InputController>.Instance.LoadNextPuzzle, 0.2f);
            }
        }

        public void PlayCrownSound() {
            if(StateHolder.Instance.HopoverPuzzle != null) {
                AbstractMonoView<BoardViewHandler>.Instance.PlayStar(3);
            }
        }

        public void TryToShowRateUsPrompt()
        {
            string currentLevelName = AbstractLazySingleton<Settings>.Instance.GetLevelName();
            JsonSave save = InputController.save;

            bool ShowRateUS = currentLevelName.Equals("2-1-0")
                              || currentLevelName.Equals("3-1-0")
                              || currentLevelName.Equals("4-1-0");
            // The prompt shows only on those levels, and only if the player has not opted out.
            if (ShowRateUS && !save.dontAskRateUs)
            {
                Constants.ShowRateUsPrompt();
                return;
            }
        }

        public void OnOpen()
        {
        }
    }
}
