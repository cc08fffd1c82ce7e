/*
 * Runs the settings screen. SettingsView's static fields act only as binding keys that lambdas
 * point at. Start shows the achievements button when Play Games is authenticated, then opens the
 * view itself. Open binds every button, refreshes the sound buttons and the cloud-save and
 * notification labels, and starts game services when cloud save is on. Each toggle flips a flag on
 * the shared save, updates its label, and writes the save at once. Back loads the tree scene
 * instead of closing the view.
 */
using System;
using MeldeFen.TK2DEasyBinding.MonoView;
using Platform;
using State;

namespace View
{
    public class SettingsView
    {
        public static object IsVisible;
        public static object Play;
        public static object Back;
        public static object PackName;
        public static object IsSoundOff;
        public static object IsMusicOff;

        public static object SoundButton;
        public static object MusicButton;
        public static object LanguageButton;

        public static object AchievmentsButton;
        public static object ResetGameProgress;
        public static object CheckAllGames;

        public static object CloudSaveButtonText;
        public static object CloudSaveDate;
        public static object CloudSaveHopover;
        public static object CloudSaveM3;
    
        public static object ToggleCloudSave;
        public static object ToggleNotifications;
        public static object NotificationsButtonText;

        public static object LanguageSprite;
        public static object IsLanguageSelect;

        public static object IsShareVisible;
    }
    
    [Assets.Scripts.View.Attribute.BindingValue("SettingsView")]
    public class SettingsViewHandler : Assets.Scripts.View.MyViewHandler<SettingsViewHandler>
    {
        public UnityEngine.GameObject SyncButton;
        public UnityEngine.GameObject CloudSaveBlock;
        public tk2dUIItem BackButton;
        public tk2dUIItem AchievmentButton;
        
        void Start()
        {
            // Achievements stay hidden unless Play Games is authenticated when the view starts.
            AchievmentButton.gameObject.SetActive(Platf.Inst.IsPlayGamesAuthenticated);
            Open();

            //Dev control buttons
            Platf.Inst.OnSettingsOpen_DEV();
        }

        void OnEnable()
        {
            BackButton.OnClick += GoBack;
        }

        private void GoBack()
        {
            OnBackButton();
        }

        protected override System.Linq.Expressions.Expression<Func<object>> propertyExpression
        {
            get { return () => SettingsView.IsVisible; }
        }

        public override bool OnBackButton()
        {
            // Going back replaces the scene through the fader rather than hiding this view, and
            // reports the press as handled.
            Fx.Fader.Instance.LoadScene("TreeScene");
            return true;
        }

        public override void Open()
        {
            base.Open();
            
            Assets.Scripts.Constants.SetupSoundButtonsBinding();
            Assets.Scripts.Constants.UpdateSoundButtonsView();
            
            UpdateCloudSaveBlockView();

            // Game services start on open only when the save already has cloud save enabled.
            if (save.IsCloudSaveEnabled)
            {
                Platf.Inst.InitGameServicesAsk(false);
            }

            binding.SetOnClick(() => View.SettingsView.Back, () => { OnBackButton(); });
            binding.SetOnClick(() => TitleVM.ShareTheGame, TitleViewHandler.ShareTheGame);

            binding.SetOnClick(() => View.SettingsView.CheckAllGames,
                () => { UnityEngine.Application.OpenURL("https://play.google.com/store/apps/dev?id=DEVELOPER_ID"); });

            binding.SetOnClick(() => View.SettingsView.ResetGameProgress, () =>
            {
                // The confirmation dialog has a red Reset button that calls ResetSave and a Cancel
                // button whose action does nothing.
                Assets.Scripts.View.Attribute.Views.Get<Assets.Scripts.View.MessageViewHandler>().Open(StateHolder.GetTranslation("are_you_sure_reset"), false,
                    new[]
                    {
                        new Assets.Scripts.View.ButtonValues()
                        {
                            action = () => { AbstractLazySingleton<StateHolder>.Instance.ResetSave(); },
                            color = UnityEngine.Color.red,
                            text = StateHolder.GetTranslation("reset")
                        },
                        new Assets.Scripts.View.ButtonValues()
                        {
                            action = () => { },
                            text = StateHolder.GetTranslation("cancel")
                        }
                    }, false, false);
                
            });
            
            UpdateCloudSaveButton();
            UpdateNotificationsButton();

            binding.SetOnClick(() => View.SettingsView.ToggleCloudSave, ToggleCloudSave);
            binding.SetOnClick(() => View.SettingsView.ToggleNotifications, ToggleNotifications);
            
            binding.SetOnClick(() => View.SettingsView.LanguageButton, () => { AbstractMonoView<LanguageSelectViewHandler>.Instance.Open(); });
            
            binding.SetOnClick(() => View.SettingsView.AchievmentsButton, () =>
            {
                UnityEngine.Social.ShowAchievementsUI();
            });
        }

        private void UpdateCloudSaveBlockView()
        {
        }

        private void UpdateSyncButtonView() {
            // The sync button shows only when the StateHolder feature flag is on and the save
            // reports that sync is available.
            if (!AbstractLazySingleton<StateHolder>.Instance.IsFirebaseEnabled || !save.IsSyncAvailable()) {
                SyncButton.SetActive(false);
            }
            else {
                SyncButton.SetActive(true);
            }
        }

        private void ToggleNotifications()
        {
            save.IsNotificationsEnabled = !save.IsNotificationsEnabled;

            // Turning notifications off also cancels every notification already scheduled with the
            // platform.
            if (!save.IsNotificationsEnabled) {
                Platf.Inst.CancelAllNotifications();
            }

            UpdateNotificationsButton();
            AbstractLazySingleton<StateHolder>.Instance.SaveGame();
        }

        private static void UpdateCloudSaveButton()
        {
            // Builds a label from translated parts, such as the "cloud_save" text, then ": ", then
            // the "on" or "off" text.
            binding.SetText(
                () => SettingsView.CloudSaveButtonText, 
                StateHolder.GetTranslation("cloud_save") + ": "
                                                         + (save.IsCloudSaveEnabled ? StateHolder.GetTranslation("on") : StateHolder.GetTranslation("off"))
            );
        }

        private static void UpdateNotificationsButton()
        {
            binding.SetText(
                () => SettingsView.NotificationsButtonText, 
                StateHolder.GetTranslation("notifications") + ": "
                                                            + (save.IsNotificationsEnabled ? StateHolder.GetTranslation("on") : StateHolder.GetTranslation("off"))
            );
        }

        public void OnSyncButton() {
            print("Not implemented");
        }

        void ToggleCloudSave()
        {
            save.IsCloudSaveEnabled = !save.IsCloudSaveEnabled;

            if (save.IsCloudSaveEnabled)
            {
                // Enabling cloud save first clears the recorded auth-ask event from the save, then
                // starts game services.
                save.Events.Remove("google_auth_ask");
                Platf.Inst.InitGameServicesAsk(false);
            }
            
            UpdateCloudSaveButton();
            AbstractLazySingleton<StateHolder>.Instance.SaveGame();
        }

        public void SetLoadedSaveMeta(Assets.Scripts.Domain.JsonSave loadedSave)
        {
            // Shows the loaded save's completed-level count and its current match-3 puzzle number.
            binding.SetText(() => SettingsView.CloudSaveHopover, loadedSave.completed.Count.ToString());
            binding.SetText(() => SettingsView.CloudSaveM3, loadedSave.currentM3Puzzle.ToString());

            // The date is shown only when the loaded save has a cloud timestamp; otherwise the
            // label keeps its previous text.
            if (loadedSave.CloudTimestamp != null) {
                binding.SetText(() => SettingsView.CloudSaveDate, loadedSave.CloudTimestamp.Value.ToShortDateString());
            }
        }
    }
}
