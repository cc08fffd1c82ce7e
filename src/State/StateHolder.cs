/*
 * Holds the game's one persistent state object, built once through the lazy singleton. Setup loads
 * dev settings, the level index, the player save and the hard-level lists, then starts purchases,
 * platform services, open-app analytics and Firebase. The save is the state nearly every method
 * reads or writes, and SaveGame is the only place shown that persists it. Every frame, Update
 * refills regular and challenge lives from elapsed time; when a count changes, it saves and
 * reschedules local notifications. Remote config values come from Firebase once it is initialised,
 * and from local defaults until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts;
using Assets.Scripts.Ads;
using Assets.Scripts.Domain;
using Assets.Scripts.View;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Json;
using UnityEngine;
using View.Challenge;
using DependencyStatus = Firebase.DependencyStatus;
using FirebaseApp = Firebase.FirebaseApp;

namespace State
{
    /// <summary>
    /// Lives on a GameObject kept across scene loads, so this state and its event handlers outlive
    /// any single scene.
    /// </summary>
    public class StateHolder : AbstractLazySingleton<StateHolder>
    {
        public JsonSave Save { get; private set; }
        public JsonIndex Index { get; private set; }
        public JsonDevSettings DevSettings { get; private set; }
        JsonHardLevels HardLevels { get; set; }
        public JsonOffer Offer;
        public Dictionary<string, bool> Notifications = new Dictionary<string, bool>();
        /// <summary>
        /// Values are seconds until each notification fires and are read by
        /// UpdateLocalNotifications; the starting 0 means nothing is scheduled, since only values
        /// above 60 are sent.
        /// </summary>
        public Dictionary<string, int> LocalNotifications = new Dictionary<string, int> { { "lives", 0 }, { "dls", 0 }, { "missYou", 0 } };
        public int HopoverLevelNumber;
        public Texture HopoverTexture;
        public AudioClip HopoverSounscape;
        public JsonPuzzle HopoverPuzzle { get; set; }
        public JsonBuildValues BuildValues { get; private set; }
        private IAB.Purchaser _purchaser;
        private bool _mobileAdsInitialized;
        public bool IsFirebaseEnabled { get; private set; }
        /// <summary>
        /// The check uses &lt;=, so it still passes after the eighth video and allows up to nine
        /// views per day. ApplySave resets the count when the UTC date changes.
        /// </summary>
        public bool CanWatchRewardedVideo => Save.watchedRewardedVideosToday <= 8;

        [NonSerialized]
        public string intent = null;

        /// <summary>
        /// Order matters here. DevSettings must load before LoadSave because SaveGame reads
        /// DevSettings.canSaveGame. SetLanguage must run after LoadSave because it reads
        /// Save.Language.
        /// </summary>
        protected override void Setup()
        {
            gameObject.AddComponent<OpenApparelsPatcher>();
            DontDestroyOnLoad(gameObject); //Persistent gameobject that persists among all scenes, always at the same time

            Application.targetFrameRate = 60;

            //Hopefully this will catch type 4 exceptions and also on Android!
            Application.logMessageReceived += HandleException;

            Core.KeyListener.Instance.Setup();
            AudioManager.OnSetupComplete += UpdateAudioSettings;
            DOTween.Init();
            DOTween.SetTweensCapacity(212, 57);

            LoadDevSettings();
            LoadIndex();
            LoadSave();
            SetLanguage();
            LoadHardLevels();
            _purchaser = gameObject.AddComponent<IAB.Purchaser>();
            Platform.Platf.Inst.Init();
            Platform.Platf.Inst.InitGameServicesAsk(true);
            // The open-app event is sent after a short delay through Unity's Invoke, not
            // synchronously inside Setup.
            Invoke(nameof(SendOpenAppEvent_GA), 1.25F);
            PrepareFirebase();
            print("SaveBackup: " + PlayerPrefs.GetString("save_backup"));
        }

        public void SendFirebaseEvent(string eventName)
        {
            if (!IsFirebaseEnabled) return;
            Firebase.Analytics.FirebaseAnalytics.LogEvent(eventName);
        }
        private static void SendOpenAppEvent(long isByNotification)
        {
            GATracker.Instance.GA.LogEvent(new EventHitBuilder()
                .SetEventAction("OpenApp")
                .SetEventCategory("UI")
                .SetEventLabel("IsByNotification")
                .SetEventValue(isByNotification)
            );
        }
        private void UpdateOffer()
        {
            var offer = Save.currentOffer;
            // An offer is kept only while EndsIn still has positive time left; a missing or
            // expired offer leaves Offer null.
            Offer = offer != null && offer.EndsIn().TotalSeconds > 0 ? offer : null;
        }
        private void LoadSave()
        {
            // LoadGame returns null when reading fails, and ValidateSave may then fill Save from
            // the PlayerPrefs backup. A fresh save is created only when both sources yield
            // nothing.
            Save = LoadGame();
            ValidateSave();

            if (Save == null)
            {
                Save = new JsonSave();
                SaveGame();
            }

            ApplySave();
        }
        private void ValidateSave()
        {
            //Check that we are not loading older version
            var backupSaveString = PlayerPrefs.GetString("save_backup");
            if (!string.IsNullOrEmpty(backupSaveString)) //probably first time launching IAB test
            {
                var backupSave = FileUtils_M3Core.Deserialize<JsonSave>(backupSaveString);
                if (backupSave != null)
                {
                    long realVersion = Save == null ? -1 : Save.Version;
                    // The backup wins when there is no file save or its Version is strictly
                    // greater; on equal versions the file save is kept. Example: file Version 41
                    // and backup 42 load the backup and log "42/41".
                    if (Save == null || backupSave.Version > Save.Version)
                    {
                        Save = backupSave;
                        var logStr = backupSave.Version + "/" + realVersion;
                        Debug.Log("Using backupSave with better version: " + logStr);
                        GATracker.Instance.LogEvent("Utils", "UsingBackupSave", logStr, 1);
                    }
                }
            }
        }

        private void ApplySave()
        {
            // The day key uses UTC, so the daily video count resets at UTC midnight rather than
            // local midnight.
            var today = DateTime.UtcNow.ToString("yyyy-MM-dd");
            if (!today.Equals(Save.today))
            {
                Save.watchedRewardedVideosToday = 0;
                Save.today = today;
                SaveGame();
            }

            // Cloud save is switched on for every load that has no recorded google_auth_ask event.
            if (!Save.Events.Contains("google_auth_ask"))
            {
                Save.IsCloudSaveEnabled = true;
            }

            UpdateOffer();
            UpdateAudioSettings();
            // SendMessage reaches components on this same GameObject, such as the
            // OpenApparelsPatcher added in Setup.
            SendMessage("ApplyOpenApparelsPatch", Save);
        }

        private void UpdateAudioSettings()
        {
            AudioManager.Instance.EnableMusic(!Save.isMusicOff);
            AudioManager.Instance.EnableFx(!Save.isSoundOff);
        }
        private void LoadHardLevels()
        {
            var hardLevels = DeserializeFile<JsonHardLevels[]>("Analytics - hard-levels.json");
            // Only the first entry of the file's array is used.
            print(hardLevels[0].ToString());
            HardLevels = hardLevels[0];
        }
        private void LoadIndex()
        {
            Index = DeserializeFile<JsonIndex>("index.json");

            // In the editor only, a mismatch between the puzzle count in Constants and the index
            // regenerates index.json and reloads it.
            if (Application.isEditor && Constants.GetTotalM3PuzzlesCount() != Index.totalM3Puzzles)
            {
                InputController.UpdateIndex_M3(Index);
                Index = DeserializeFile<JsonIndex>("index.json");
                Debug.Log("INDEX UPDATED. M3 LEVELS: " + Index.totalM3Puzzles);
            }

            BuildValues = FileUtils_Blackies.LoadAndDeserializeFromAsset<JsonBuildValues>(Resources.Load<TextAsset>("build-values"));
        }
        private void LoadDevSettings()
        {
            var loadedSave = FileUtils_Blackies.LoadAndDeserialize<JsonDevSettings>("dev.json");
            
            // In the editor, a missing dev.json is written out with defaults so it exists on the
            // next run; builds just use defaults in memory.
            if (Application.isEditor && loadedSave == null)
                FileUtils_Blackies.SafeWriteToFile(new JsonDevSettings(), "dev.json");

            DevSettings = loadedSave ?? new JsonDevSettings();
        }

        public static JsonSave LoadGame()
        {
            try
            {
                // The lambda scores each candidate copy; a null copy scores -1.
                return NewFileUtils.GetBestPersistentFile<JsonSave>("save.json", s => s == null ? -1 : s.GetValue());
            }
            catch (System.IO.IOException ex)
            {
                //Its most likely a cloud save file
                Debug.LogError(ex.StackTrace);
            }
            return null;
        }
        
        public void SaveGame()
        {
            // When saving is disabled, nothing is written and Version is not bumped either.
            if (!DevSettings.canSaveGame) return;

            // Version is bumped before serializing, so both the PlayerPrefs backup and save.json
            // carry the new number that ValidateSave compares on the next launch.
            Save.Version++;
            
            string serialized = FileUtils_Blackies.Serialize(Save);
            PlayerPrefs.SetString("save_backup", serialized);
            FileUtils_Blackies.SafeWrite<JsonSave>(NewFileUtils.persistentDataPath + "/" + "save.json", serialized);
        }

        /// <summary>
        /// In the editor, the loose file is tried first. Otherwise, or when that yields null, the
        /// Resources TextAsset is loaded by the name without ".json", so "index.json" becomes
        /// "index".
        /// </summary>
        public static T DeserializeFile<T>(string fileName) 
        {
            var response = default(T);
            if (Application.isEditor)
                response = FileUtils_Blackies.LoadAndDeserialize<T>(fileName);
            if (response == null)
                response = FileUtils_Blackies.LoadAndDeserializeFromAsset<T>(Resources.Load<TextAsset>(fileName.Replace(".json", string.Empty)));
            return response;
        }

        public void SetLanguage()
        {
            var languages = I2.Loc.LocalizationManager.GetAllLanguages();
            // The stored language is used only when it is set and I2 lists it. Otherwise the
            // system language name is used if listed, else English.
            if (string.IsNullOrEmpty(Save.Language) || !languages.Contains(Save.Language))
            {
                I2.Loc.LocalizationManager.CurrentLanguage = languages.Contains(Application.systemLanguage.ToString()) ? Application.systemLanguage.ToString() : "English";
            }
            else
            {
                I2.Loc.LocalizationManager.CurrentLanguage = Save.Language;
            }
        }

        public void ResetSave()
        {
            // Only purchases carry over to the new save. Nothing is written here until a later
            // SaveGame.
            var left = new JsonSave()
            {
                purchases = Save.purchases,
            };
            Save = left;
        }

        static void HandleException(string condition, string stackTrace, LogType type)
        {
            // Only LogType.Exception messages are forwarded to analytics; errors, warnings and
            // logs are ignored.
            if (type != LogType.Exception)
                return;
            GATracker.Instance.LogException($"{type}_{condition}_{stackTrace}");
        }

        void UpdateLivesCount()
        {
            bool dirty = false;
            if (Save != null && Save.lives < 5)
            {
                Save.ClampLastSpentLifeDate();
                var nextLifeLimit = Save.lastSpentLifeDate.AddSeconds(Constants.FreeLifeEverySeconds);
                var oldLives = Save.lives;
                // Catches up on lives earned while the app was away, one step per interval of
                // FreeLifeEverySeconds = 1500 s (25 min). Example: 2 lives, last spent 80 min ago;
                // the loop adds 3 lives and moves the date forward 3 * 25 min, stopping at 5.
                while (nextLifeLimit < DateTime.UtcNow)
                {
                    // The date advances only while below the cap, so at 5 lives lastSpentLifeDate
                    // stays at the last refill.
                    if (Save.lives < 5)
                        Save.lastSpentLifeDate = Save.lastSpentLifeDate.AddSeconds(Constants.FreeLifeEverySeconds);
                    Save.lives = Mathf.Clamp(Save.lives + 1, 0, 5);
                    // Once lives reach 5, the limit is set one minute into the future, which ends
                    // the loop on the next check.
                    nextLifeLimit = Save.lives >= 5 ? DateTime.UtcNow.AddMinutes(1) : Save.lastSpentLifeDate.AddSeconds(Constants.FreeLifeEverySeconds);
                }
                dirty = oldLives != Save.lives;
            }

            // The null-conditional gives a null challenge when there is no save, which skips the
            // block below.
            var challenge = Save?.CurrentChallenge3;
            // Challenge lives refill only while the challenge is running, and they use their own
            // slower step of FreeLifeEverySecondsMountain = 2100 s (35 min).
            if (Save != null && challenge != null && challenge.TillDate > DateTime.UtcNow) // it may happen before original challenge restore lives
            {
                challenge.ClampLastSpentLifeDate();
                var nextLifeLimit = challenge.lastSpentLifeDate.AddSeconds(Constants.FreeLifeEverySecondsMountain);
                var oldLives = challenge.lives;
                while (nextLifeLimit < DateTime.UtcNow)
                {
                    if (challenge.lives < 5)
                        challenge.lastSpentLifeDate = challenge.lastSpentLifeDate.AddSeconds(Constants.FreeLifeEverySecondsMountain);
                    challenge.lives = Mathf.Clamp(challenge.lives + 1, 0, 5);
                    nextLifeLimit = challenge.lives >= 5 ? DateTime.UtcNow.AddMinutes(1) : challenge.lastSpentLifeDate.AddSeconds(Constants.FreeLifeEverySecondsMountain);
                }
                dirty = dirty || oldLives != challenge.lives;
            }

            // Saving and rescheduling happen only when a count changed, so Update does not write
            // the save every frame.
            if (dirty)
            {
                SaveGame();
                UpdateLocalNotification();
            }
        }
        private int GetSecondsTillAllLivesRestored()
        {
            // Full refill time is the last spent date plus one interval per missing life, so 3
            // lives means two intervals. The result is negative once that moment has passed.
            var nextLifeLimit = Save.lastSpentLifeDate.AddSeconds(Constants.FreeLifeEverySeconds * (5 - Save.lives));
            return (int)((nextLifeLimit - DateTime.UtcNow).TotalSeconds);
        }

        private void Update()
        {
            UpdateLivesCount();
        }

        /// <summary>
        /// The event is static, so subscribers need no reference to the instance.
        /// </summary>
        public static event System.Action CloudSaveChangedEvent;
        public void SetCloudSaveEnabled(bool isEnabled)
        {
            Save.IsCloudSaveEnabled = isEnabled;
            OnCloudSaveChangedEvent();
        }
        static void OnCloudSaveChangedEvent()
        {
            CloudSaveChangedEvent?.Invoke();
        }

        //This is usefull to apply loaded save or if you need some crazy update of everything in current save (like updating lastSpentLifeDate)
        public void ReplaceSave(JsonSave loadedSave)
        {
            // The loaded save is written first, bumping its Version, then reapplied, and the tree
            // scene is reloaded to show it.
            Save = loadedSave;
            SaveGame();
            ApplySave();
            Fx.Fader.Instance.LoadScene("TreeScene");
        }

        public void UpdateLocalNotification()
        {
            if (!Save.IsNotificationsEnabled)
                return;
            // The lives entry changes only when lives are below 5; at full lives it keeps whatever
            // value it had. Each delay gets 5 extra seconds and is clamped to 0.
            if (Save.lives <= 4)
                LocalNotifications["lives"] = Mathf.Clamp(GetSecondsTillAllLivesRestored() + 5, 0, int.MaxValue);
            LocalNotifications["dls"] = Mathf.Clamp(Save.SecondsTillDLS() + 5, 0, int.MaxValue);
            LocalNotifications["missYou"] = Mathf.Clamp(Save.SecondsTillWeMissU() + 5, 0, int.MaxValue);

            UpdateLocalNotifications();
        }
        void UpdateLocalNotifications()
        {
            // clear all notificatios
            // add them again if they are actual
            Platform.Platf.Inst.CancelAllNotifications();
            // Every pending notification is cancelled first, and only entries above 60 seconds are
            // scheduled again.
            string nType = "lives";
            int nTime = LocalNotifications[nType];
            if (nTime > 60)
            {
                string _hello = "hello";
                Platform.Platf.Inst.SendWithAppIcon(TimeSpan.FromSeconds(nTime), GetTranslation(_hello), GetTranslation("lives_are_restored"),
                    new Color(1, 0.22F, 0.07f), Assets.SimpleAndroidNotifications.NotificationIcon.Heart);
                print("Lives notification will be in " + TimeSpan.FromSeconds(nTime));

            }

            nType = "dls";
            nTime = LocalNotifications[nType];
            if (nTime > 60)
            {
                Platform.Platf.Inst.SendWithAppIcon(TimeSpan.FromSeconds(nTime), GetTranslation("lucky_boxes"), GetTranslation("lucky_boxes_waiting"),
                    new Color(1f, 0.96f, 0.4f), Assets.SimpleAndroidNotifications.NotificationIcon.Bell);
                print("DLS notification will be in " + TimeSpan.FromSeconds(nTime));
            }

            nType = "missYou";
            nTime = LocalNotifications[nType];
            if (nTime > 60)
            {
                Platform.Platf.Inst.SendWithAppIcon(TimeSpan.FromSeconds(nTime), GetTranslation("hello"), GetTranslation("we_miss_you"),
                    new Color(1, 0.22F, 0.07f), Assets.SimpleAndroidNotifications.NotificationIcon.Heart);
                // The miss-you message is sent twice, at nTime and at four times nTime; for
                // example, 86400 s gives one day and four days.
                Platform.Platf.Inst.SendWithAppIcon(TimeSpan.FromSeconds(nTime * 4), GetTranslation("hello"), GetTranslation("we_miss_you"),
                    new Color(1, 0.22F, 0.07f), Assets.SimpleAndroidNotifications.NotificationIcon.Heart);
                print("Miss you notification will be in " + TimeSpan.FromSeconds(nTime) + ": " + GetTranslation("we_miss_you"));
            }
        }
        
        public static string GetTranslation(string termKey) => I2.Loc.LocalizationManager.GetTranslation(termKey);

        public void InitializeAdMob()
        {
            string appId = "YOUR_ADMOB_APP_ID";
            GoogleMobileAds.Api.MobileAds.Initialize(appId);
            _mobileAdsInitialized = true;

            UpdateAdsVolume();
        }

        public void UpdateAdsVolume()
        {
            // Ads are initialised on first use, so this can be called before InitializeAdMob.
            if (!_mobileAdsInitialized)
                InitializeAdMob();
            // Ads are muted only when both sound effects and music are off.
            GoogleMobileAds.Api.MobileAds.SetApplicationMuted(Save.isSoundOff && Save.isMusicOff);
        }

        public void PrepareFirebase()
        {
            // The dependency check result is cached as "yes" or "no" in PlayerPrefs, so it runs
            // only once per install. A cached "no" is not checked again here.
            string firebaseAvailable = PlayerPrefs.GetString("firebase_available"); // just to prevent overhead on resolving dependencies
            if (string.IsNullOrEmpty(firebaseAvailable))
            {
                DependencyStatus dependencyStatus = FirebaseApp.CheckDependencies();
                firebaseAvailable = dependencyStatus == DependencyStatus.Available ? "yes" : "no";
                PlayerPrefs.SetString("firebase_available", firebaseAvailable);
            }
            if (!firebaseAvailable.Equals("yes"))
                return;

            InitializeFirebase();
        }

        void SendOpenAppEvent_GA()
        {
            SendOpenAppEvent(Platform.Platf.Inst.IsOpenByNotification());
        }


        void FixFirebaseDependencies()
        {
            // The continuation runs after the async fix completes. It checks dependencies again
            // and initialises Firebase only when they are available.
            FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
            {
                var dependencyStatus = FirebaseApp.CheckDependencies();
                if (dependencyStatus == DependencyStatus.Available)
                {
                    InitializeFirebase();
                }
                else
                {
                    Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
                }
            });
        }

        void InitializeFirebase()
        {
            Firebase.FirebaseApp.LogLevel = Firebase.LogLevel.Warning;

            // Once this is set, SendFirebaseEvent logs events and the config getters read Firebase
            // instead of the local defaults.
            IsFirebaseEnabled = true;
            View.TitleViewHandler.UpdateShareView();

            Firebase.RemoteConfig.FirebaseRemoteConfig.SetDefaults(Assets.Scripts.Constants.RemoteConfigDefaults);

            // In the editor, the fetch passes a 10-second cache expiry, so repeated editor runs
            // get fresh values.
            var fetchTask = Application.isEditor ? Firebase.RemoteConfig.FirebaseRemoteConfig.FetchAsync(new TimeSpan(0, 0, 10)) : Firebase.RemoteConfig.FirebaseRemoteConfig.FetchAsync();
            fetchTask.ContinueWith(t =>
            {
                if (t.IsCanceled || t.IsFaulted)
                {
                    print("error fetching");
                    print(t.Exception);
                    return;
                }
                // Fetched values become visible to GetValue only after a successful fetch is
                // activated; on failure, the defaults set above stay in effect.
                Firebase.RemoteConfig.FirebaseRemoteConfig.ActivateFetched();
                print("activated fetched");
            });
        }

        public void PurchaseProduct(string productId)
        {
            _purchaser.BuyProductID(productId);
        }

        public string GetProductPriceText(string productId)
        {
            var regionalPrice = _purchaser.GetProductPrice(productId);
            if (String.IsNullOrEmpty(regionalPrice))
            {
                // When the store gives no localised price, the shop's dummy price for the matching
                // sku is shown instead, or for a special offer's sku its dollar price.
                var item = Assets.Scripts.View.ShopViewHandler.items.Find(data => productId.Equals(data.skuId));
                // First throws when no special offer has a matching sku, so a product must exist
                // in the shop list or the offers.
                return item != null ? item.dummyPrice : "$" + SpecialOfferViewHandler.Offers.Values.First(data => productId.Equals(data.skuId)).newDummyDollarPrice;
            }
            else
            {
                return regionalPrice;
            }
        }

        public static void OnPurchaseDone(string purchaseProductId, string purchaseOrderId)
        {
            var shopViewHandler = Assets.Scripts.View.Attribute.Views.Get<Assets.Scripts.View.ShopViewHandler>();
            shopViewHandler.OnPurchaseDone(purchaseProductId);
            var specialOfferViewHandler = AbstractMonoView<SpecialOfferViewHandler>.Instance;
            specialOfferViewHandler.OnPurchaseDone(purchaseProductId);
            // Analytics are logged only for order ids starting with "GPA". The price drops the
            // first character of the dummy price and parses the rest with the invariant culture,
            // so "$4.99" becomes 4.99, and an empty dummy price becomes 0.
            if (purchaseOrderId != null && purchaseOrderId.StartsWith("GPA"))
            {
                var shopItemData = shopViewHandler.GetItemByProductIdForAnalytics(purchaseProductId);
                double price = string.IsNullOrEmpty(shopItemData.dummyPrice) ? 0 : double.Parse(shopItemData.dummyPrice.Substring(1, shopItemData.dummyPrice.Length - 1), System.Globalization.CultureInfo.InvariantCulture);
                GATracker.Instance.GA.LogItem(purchaseOrderId, shopItemData.values[0] + " Hints", purchaseProductId, "Items", price, 1);
                GATracker.Instance.GA.LogTransaction(purchaseOrderId, "In-Game Store", price, 0, 0);
            }
        }

        public static bool IsRewardedVideoLoaded => AdMob.Instance.IsRewardedAdLoaded;
        public void ShowRewardedVideo()
        {
            // Nothing happens when no rewarded ad is loaded, so callers get no feedback in that
            // case.
            if (AdMob.Instance.IsRewardedAdLoaded)
                AdMob.Instance.ShowRewardedAd();
        }

        public void SetDevSave(JsonSave save)
        {
            Save = save;
        }

        public bool GetConfigBooleanValue(string key)
        {
            if (!IsFirebaseEnabled)
            {
                // Before Firebase is ready, the value comes from the defaults dictionary; a key
                // missing there throws KeyNotFoundException.
                return (bool)Assets.Scripts.Constants.RemoteConfigDefaults[key];
            }
            return Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(key).BooleanValue;
        }
        public int GetConfigIntegerValue(string key)
        {
            if (!IsFirebaseEnabled)
            {
                return (int)Assets.Scripts.Constants.RemoteConfigDefaults[key];
            }
            // Firebase stores integers as long, and the value is narrowed to int here.
            return (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(key).LongValue;
        }

        bool IsHardLevelsEnabled
        {
            get
            {
                // The editor always enables hard levels, regardless of remote config.
                if (Application.isEditor) return true;
                return GetConfigBooleanValue(Assets.Scripts.Constants.RemoteKeys.ENABLE_HARD_LEVELS.ToString());
            }
        }

        public bool IsHardLevel()
        {
            // A level counts as hard only when the feature is enabled and the current M3 puzzle is
            // in the loaded Hard list.
            return IsHardLevelsEnabled && HardLevels.Hard.Contains(Save.currentM3Puzzle);
        }
        public bool IsSuperHardLevel()
        {
            return IsHardLevelsEnabled && HardLevels.SuperHard.Contains(Save.currentM3Puzzle);
        }
    }
}
