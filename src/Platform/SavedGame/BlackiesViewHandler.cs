/*
 * Connects the cloud-save handler to the game's own state and UI. Every query and save goes
 * through the StateHolder lazy singleton, and every prompt is shown through the shared message
 * view. SavedGameHandler drives the flow and calls back here for several jobs: showing or hiding
 * the loading view, turning the local save into UTF-8 bytes, parsing a downloaded one, and asking
 * the player which save to keep. Sign-in answers record a one-time ask event so the question is
 * not repeated. After authentication, local progress is pushed to the platform's achievements.
 */
using Assets.Scripts;
using Assets.Scripts.Domain;
using Assets.Scripts.View;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using State;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using View;
using Assets.MeldeFen.Common.Utils;
using System.Text;
using GooglePlayGames;
using Tree;
using System.Collections.Generic;

namespace Platform.SavedGame
{
    public class BlackiesViewHandler : IViewHandler
    {
        /// <summary>
        /// This is read from the current save on every access, so a change made by SignIn or
        /// OnCancel is seen by the next check.
        /// </summary>
        public bool IsCloudSaveEnabled
        {
            get { return AbstractLazySingleton<StateHolder>.Instance.Save.IsCloudSaveEnabled; }
        }

        /// <summary>
        /// SavedGameHandler calls this with its ask-event key to decide between prompting and
        /// signing in directly.
        /// </summary>
        public bool HasEvent(string eventKey)
        {
            return AbstractLazySingleton<StateHolder>.Instance.Save.Events.Contains(eventKey);
        }

        public void OpenGoogleAuthAskView()
        {
            // Two-button prompt: signing in turns cloud save on and disabling turns it off. Both
            // buttons record the ask event.
            AbstractMonoView<MessageViewHandler>.Instance.Open(StateHolder.GetTranslation("google_auth_ask"), false, new[]
            {
                new ButtonValues
                {
                    text = StateHolder.GetTranslation("sign_in"),
                    action = SignIn
                },
                new ButtonValues
                {
                    text = StateHolder.GetTranslation("disable"),
                    action = OnCancel
                }
            }, false, true);
        }

        static void SignIn()
        {
            // Cloud save is enabled and the ask event stored before services start. The ask flow
            // in SavedGameHandler returns early while cloud save is off, and it prompts again
            // while the event is missing.
            AbstractLazySingleton<StateHolder>.Instance.SetCloudSaveEnabled(true);
            AbstractLazySingleton<StateHolder>.Instance.Save.AddGoogleAuthAskEvent();
            AbstractLazySingleton<StateHolder>.Instance.SaveGame();
            Platf.Inst.InitGameServicesAsk(false);
        }

        static void OnCancel()
        {
            // Declining still records the ask event, so this prompt is not opened by the ask flow
            // again.
            AbstractLazySingleton<StateHolder>.Instance.Save.AddGoogleAuthAskEvent();
            AbstractLazySingleton<StateHolder>.Instance.SetCloudSaveEnabled(false);
            AbstractLazySingleton<StateHolder>.Instance.SaveGame();
        }

        public ISave GetSave()
        {
            return AbstractLazySingleton<StateHolder>.Instance.Save;
        }

        public void OpenBetterVersionView(ISave loadedSave)
        {
            // Shown when the cloud copy has a higher Version than the local save. OK replaces the
            // local state with the cloud copy, and the other button leads to a second
            // confirmation.
            AbstractMonoView<MessageViewHandler>.Instance.Open(StateHolder.GetTranslation("cloud_ask"),
                false, new[]
                {
                    new ButtonValues
                    {
                        text = "OK",
                        action = () => ReplaceSave(loadedSave)
                    },
                    new ButtonValues
                    {
                        text = StateHolder.GetTranslation("cloud_no"),
                        action = () => OnBetterSaveCancel(loadedSave)
                    }
                }, false, false);
        }

        public void ShowLoading()
        {
            // Only the tree and settings scenes get the loading view. In any other scene this
            // returns without doing anything.
            if (!SceneManager.GetActiveScene().name.Equals("TreeScene") && !SceneManager.GetActiveScene().name.Equals("SettingsScene"))
                return;

            AbstractMonoView<LoadingViewHandler>.Instance.Open();
        }

        public void HideLoading()
        {
            if (!SceneManager.GetActiveScene().name.Equals("TreeScene") && !SceneManager.GetActiveScene().name.Equals("SettingsScene"))
                return;

            AbstractMonoView<LoadingViewHandler>.Instance.Close();
        }

        /// <summary>
        /// The cast assumes the current save is a JsonSave and throws InvalidCastException
        /// otherwise. The bytes returned are what gets committed to the cloud slot.
        /// </summary>
        public byte[] GetBytes()
        {
            var save = (JsonSave)GetSave();
            return Encoding.UTF8.GetBytes(FileUtils_Blackies.Serialize(save));
        }

        /// <summary>
        /// Inverse of GetBytes. It receives the UTF-8 text read back from the cloud slot.
        /// </summary>
        public ISave GetObjectByString(string str)
        {
            return FileUtils_Blackies.Deserialize<JsonSave>(str);
        }

        public void ReplaceSave(ISave loadedSave)
        {
            AbstractLazySingleton<StateHolder>.Instance.ReplaceSave((JsonSave)loadedSave);
        }

        /// <summary>
        /// Only the settings scene receives the cloud copy's metadata; in any other scene the call
        /// is ignored.
        /// </summary>
        public void SetLoadedSaveMeta(ISave loadedSave)
        {
            if (!SceneManager.GetActiveScene().name.Equals("SettingsScene"))
                return;

            AbstractMonoView<SettingsViewHandler>.Instance.SetLoadedSaveMeta((JsonSave)loadedSave);
        }

        /// <summary>
        /// Called when opening the cloud save throws NotImplementedException. No completion
        /// callback follows in that case, so the loading view is closed here.
        /// </summary>
        public void OnNotImplementedException(System.NotImplementedException e)
        {
            HideLoading();
        }

        public void OnAuthenticate()
        {
            SyncAchievements();
        }

        static void SyncAchievements()
        {
            // Runs inside the asynchronous achievement-load callback. An achievement is reported
            // at 100 when it is not yet completed and its id is either already in the save's
            // Events or belongs to a fully fixed floor of the current tree.
            Social.LoadAchievements(achievements =>
            {
                var needUnlock = new HashSet<string>();

                JsonTreeState state = AbstractLazySingleton<StateHolder>.Instance.Save.GetCurrentTreeState();
                foreach (string floorKey in RoomHanlder.CurrentTree.FLOORS)
                {
                    JsonFloorState floorState;
                    state.FloorStates.TryGetValue(floorKey, out floorState);
                    // A floor counts as filled when its fixed set holds at least as many entries
                    // as the index floor size, e.g. 12 fixed of 12. A floor with no stored state
                    // is never filled.
                    var floorFilled = floorState != null &&
                                      floorState.Fixed.Count >= AbstractLazySingleton<StateHolder>.Instance.Index.GetFloorSizeByKey(floorKey);
                    if (!floorFilled) continue;

                    needUnlock.Add(RoomHanlder.CurrentTree.__FLOORS[floorKey].achievmentId);
                }

                Debug.Log("all achievements in save: ");
                foreach (var devStar in AbstractLazySingleton<StateHolder>.Instance.Save.Events)
                    Debug.Log("achievement save: " + devStar);

                Debug.Log("all achievements: ");
                foreach (var achievement in achievements)
                {
                    var achievementId = achievement.id;
                    Debug.Log("achievement: " + achievementId);
                    if (achievement.completed)
                        continue;

                    if (AbstractLazySingleton<StateHolder>.Instance.Save.Events.Contains(achievementId) || needUnlock.Contains(achievementId))
                    {
                        Debug.Log("unlock: " + achievementId);
                        Social.ReportProgress(achievementId, 100, (success =>
                        {
                            if (success)
                            {
                                // Only a confirmed report adds the id to Events. A failed report
                                // leaves the achievement incomplete, so it is reported again on
                                // the next sync.
                                AbstractLazySingleton<StateHolder>.Instance.Save.Events.Add(achievementId);
                            }
                        }));
                    }
                }
            });
        }

        void OnBetterSaveCancel(ISave loadedSave)
        {
            // The second confirmation opens from a DOTween sequence after a 0.5 s delay. OK keeps
            // the local save. The other button reopens the first prompt after another 0.5 s, so
            // the player cycles between the two dialogs until choosing.
            DOTween.Sequence()
                .AppendCallback(() =>
                {
                    AbstractMonoView<MessageViewHandler>.Instance.Open(StateHolder.GetTranslation("overwrite_cloud_text"), false, new[]
                    {
                        new ButtonValues
                        {
                            text = "OK",
                            action = UseOldSave
                        },
                        new ButtonValues
                        {
                            text = StateHolder.GetTranslation("cloud_no"),
                            action = () => DOTween.Sequence().SetDelay(.5f).AppendCallback(() => OpenBetterVersionView(loadedSave))
                        }
                    }, false, false);
                }).SetDelay(.5f);
        }

        /// <summary>
        /// Keeping the local save just saves it again through StateHolder; nothing from the cloud
        /// copy is applied.
        /// </summary>
        static void UseOldSave()
        {
            AbstractLazySingleton<StateHolder>.Instance.SaveGame();
        }
    }
}
