/*
 * Adds a 2048 challenge button to the title view only when three conditions hold: at least
 * Constants.Mini2048EveryDays days have passed since the last launch, the saved puzzle level is
 * above 15, and the remote ENABLE_2048 flag is on, which is forced on in the editor. Clicking the
 * button records the current UTC time as the last launch, restarting the cooldown, and loads the
 * 2048 scene.
 */
using System;
using Assets.Scripts;
using MeldeFen.TK2DEasyBinding.MonoView;
using State;
using Tree;
using UnityEngine;
using View;
using View.Challenge;

namespace _2048 {
    public class Launcher2048 : MonoBehaviour {
        public ChallengeButton button;
        
        private void Start() {
            TryInit();
        }

        private void Init() {
            AbstractMonoView<TitleViewHandler>.Instance.challengeButtons.AddInstance(Instantiate(button)).uiItem.OnClick += Click;
        }

        private void Click() {
            AbstractLazySingleton<StateHolder>.Instance.Save.last2048Date = DateTime.UtcNow;
            TreeView.LoadScene("2048");
        }

        public void TryInit() {
            // TotalDays is fractional, so 36 hours after the last launch gives 1.5.
            double daysPassed = (DateTime.UtcNow - AbstractLazySingleton<StateHolder>.Instance.Save.last2048Date).TotalDays;
            bool isCooldownPassed = daysPassed >= Constants.Mini2048EveryDays;
            int level = AbstractLazySingleton<StateHolder>.Instance.Save.currentM3Puzzle;
            bool is2048OpenedByLevel = level > 15;
            bool isRemoteValueEnabled =
                AbstractLazySingleton<StateHolder>.Instance.GetConfigBooleanValue(Constants.RemoteKeys.ENABLE_2048.ToString());
            if (Application.isEditor) {
                isRemoteValueEnabled = true;
            }
            print("try init 2048: days passed " + daysPassed + " level: " + (is2048OpenedByLevel ? "enabled" : "disabled"));
            if (isCooldownPassed && is2048OpenedByLevel && isRemoteValueEnabled) {
                Init();
            }
        }
    }
}
