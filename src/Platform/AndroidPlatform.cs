/*
 * Android implementation backed by Google Play Games and a local notifications library. Init must
 * run first, because it clears pending notifications and creates the saved-game handler that the
 * game-service and cloud-save calls forward to. Notifications carry callback data that
 * IsOpenByNotification later checks. A fixed pair of account ids unlocks developer tools and
 * settings.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using MeldeFen.TK2DEasyBinding.MonoView;
using Assets.Scripts.View;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using Assets.SimpleAndroidNotifications;
using View.MonoView;

namespace Platform
{
    public class AndroidPlatform : AbstractPlatform
    {
        private Platform.SavedGame.SavedGameHandler _savedGameHandler;

        public override void Init()
        {
            NotificationManager.CancelAll();
            _savedGameHandler = new Platform.SavedGame.SavedGameHandler();
        }

        public override void InitGameServicesAsk(bool skipLoading = false)
        {
            _savedGameHandler.InitGameServicesAsk(new Platform.SavedGame.BlackiesViewHandler(), skipLoading);
        }

        public override void SaveGameInCloud()
        {
            // Cloud saving is skipped when the player's save has it turned off.
            if(!AbstractLazySingleton<State.StateHolder>.Instance.Save.IsCloudSaveEnabled) return;
            _savedGameHandler.SaveGameInCloud();
        }

        public override void TrackGameEvent(string eventId, int value)
        {
            // Events are recorded only for a signed-in player, and value is cast to uint for the
            // increment.
            if(!PlayGamesPlatform.Instance.IsAuthenticated()) return;
            PlayGamesPlatform.Instance.Events.IncrementEvent(eventId, (uint) value);
        }


        public override int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
        {
            // The notification is sent with a fixed Id, and the method returns whatever SendCustom
            // gives back; CallbackData is the marker IsOpenByNotification looks for.
            return NotificationManager.SendCustom(new NotificationParams
            {
                Id = 1984,
                Delay = delay,
                Title = title,
                Message = message,
                Ticker = message,
                Sound = true,
                Vibrate = false,
                Light = false,
                SmallIcon = smallIcon,
                SmallIconColor = smallIconColor,
                LargeIcon = "app_icon",
                CallbackData = "openedByNotification",
            });
        }

        public override void CancelAllNotifications()
        {
            NotificationManager.CancelAll();
        }

        public override void UpdateShopView()
        {
            AbstractMonoView<ShopViewHandler>.Instance.EnableRemoveAdsNote();
        }

        /// <summary>
        /// Returns 1 when NotificationManager reports a callback with non-empty data, otherwise 0.
        /// </summary>
        public override long IsOpenByNotification()
        {
            var notificationCallback = NotificationManager.GetNotificationCallback();

            if (notificationCallback == null || string.IsNullOrEmpty(notificationCallback.Data)) return 0;
            
            return 1;
        }

        /// <summary>
        /// For a signed-in account matching one of the listed ids, attaches a handler that loads
        /// the Dev scene to the settings dev button and then shows the button.
        /// </summary>
        public override void OnSettingsOpen_DEV()
        {
            if (IsPlayGamesAuthenticated)
            {
                if (PlayGamesPlatform.Instance.localUser != null)
                {
                    if (PlayGamesPlatform.Instance.localUser.id.Equals("g00000000000000000001") || PlayGamesPlatform.Instance.localUser.id.Equals("g00000000000000000002"))
                    {
                        MonoBehaviour.print("DEV HERE");
                        var devButton = GameObject.Find("UI/SettingsView/DevTestButton");
                            
                        devButton.GetComponent<tk2dUIItem>().OnClick += () =>
                        {
                            Fx.Fader.Instance.LoadScene("Dev");
                        };

                        devButton.gameObject.SetActive(true);
                    }
                }
            }
        }


        /// <summary>
        /// Uses the same account check as the dev settings, exposed as a flag.
        /// </summary>
        public override bool IsDev
        {
            get
            {
                if (IsPlayGamesAuthenticated)
                {
                    if (PlayGamesPlatform.Instance.localUser != null)
                    {
                        if (PlayGamesPlatform.Instance.localUser.id.Equals("g00000000000000000001") || PlayGamesPlatform.Instance.localUser.id.Equals("g00000000000000000002"))
                            return true;
                    }
                }

                return false;

            }
        }

        public override bool IsPlayGamesAuthenticated
        {
            get { return PlayGamesPlatform.Instance.IsAuthenticated(); }
        }

        public override void InitGameServices(bool skipLoading)
        {
            _savedGameHandler.InitGameServices(skipLoading);
        }


        /// <summary>
        /// Logs the signed-in user id and, for the listed accounts, sets MetaStars to 600.
        /// </summary>
        public override void ApplyDevSettings()
        {
            if (IsPlayGamesAuthenticated)
            {
                if (PlayGamesPlatform.Instance.localUser != null)
                {
                    MonoBehaviour.print("GOOGLE UserID: " + PlayGamesPlatform.Instance.localUser.id);
                    if (PlayGamesPlatform.Instance.localUser.id.Equals("g00000000000000000001") || PlayGamesPlatform.Instance.localUser.id.Equals("g00000000000000000002"))
                    {
                        MonoBehaviour.print("DEV HERE");
                        AbstractLazySingleton<State.StateHolder>.Instance.Save.MetaStars = 600;
                    }
                }
            }
        }

        /// <summary>
        /// Loads a bundled test save from Resources, installs it through SetDevSave and shows a
        /// confirmation message.
        /// </summary>
        public static void LoadMySave_DEV()
        {
            var text = Resources.Load<TextAsset>("Test/save-top1".Replace(".json", string.Empty));
			var save = FileUtils_Blackies.Deserialize<JsonSave>(text.text);
			
			AbstractLazySingleton<State.StateHolder>.Instance.SetDevSave(save);
            AbstractMonoView<MessageViewHandler>.Instance.Open("Save is loaded!");
        }
    }
}
