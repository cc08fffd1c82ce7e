/*
 * Syncs the player's save with a single Google Play Games saved-game slot. InitGameServicesAsk
 * must run first: it stores the view handler that every later step calls, then either prompts for
 * sign-in or activates the platform and authenticates. A load is a chain of callbacks: open the
 * slot with automatic conflict resolution, keep its metadata in _currentSavedGame, read the bytes,
 * and parse them through the view handler. LoadRemoteSave and SaveGameInCloud both load first and
 * compare integer Version values. A commit reuses the metadata from the open just before it.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using State;
using System;
using System.Text;
using UnityEngine;
using View;

namespace Platform.SavedGame
{
    public class SavedGameHandler
    {
        /// <summary>
        /// Event key stored in the save once the sign-in question has been answered.
        /// </summary>
        public const string GoogleAuthAskEvent = "google_auth_ask";


        /// <summary>
        /// Name of the one cloud slot that this class reads and writes.
        /// </summary>
        private const string GooglePlaySaveName = "play_services_save";

        /// <summary>
        /// Metadata of the last slot that was successfully opened or written. CommitUpdate needs
        /// it, so DoSave depends on an open having succeeded first.
        /// </summary>
        ISavedGameMetadata _currentSavedGame;
        IViewHandler _viewHandler;

        public void InitGameServicesAsk(IViewHandler viewHandler, bool skipLoading)
        {
            _viewHandler = viewHandler;

            // Nothing happens while cloud save is off. Once the player has answered the question,
            // the prompt is skipped and services start directly.
            if (!_viewHandler.IsCloudSaveEnabled)
                return;

            if (_viewHandler.HasEvent(GoogleAuthAskEvent))
            {
                InitGameServices(skipLoading);
            }
            else
            {
                _viewHandler.OpenGoogleAuthAskView();
            }
        }

        public void InitGameServices(bool skipLoading)
        {
            if (!skipLoading)
            {
                _viewHandler.ShowLoading();
            }

            // EnableSavedGames is set so the SavedGame client used by the load and save chains can
            // be used.
            PlayGamesClientConfiguration config = new
                PlayGamesClientConfiguration.Builder()
                .EnableSavedGames()
                .Build();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();

            // If authentication fails, only the loading view is closed. On success, achievements
            // are synced first, then the remote save is loaded, and loading is hidden once that
            // finishes.
            PlayGamesPlatform.Instance.Authenticate((status =>
            {
                if (!status)
                {
                    _viewHandler.HideLoading();
                    return;
                }
                _viewHandler.OnAuthenticate();
                LoadRemoteSave(() =>
                {
                    _viewHandler.HideLoading();
                });
            }));

        }

        void OpenSavedGame(string filename, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            DebugMSG("Openning saved game");

            // Both early exits report through the callback with null metadata, so the caller
            // learns the outcome from the status.
            if (!PlayGamesPlatform.Instance.IsAuthenticated())
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }

            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            if (savedGameClient == null)
            {
                DebugMSG("saved-game-client is null");
                callback(SavedGameRequestStatus.InternalError, null);
                return;
            }
            try
            {
                // Conflicts between copies are resolved automatically by keeping the one with the
                // longest playtime, reading from the cache when possible.
                savedGameClient.OpenWithAutomaticConflictResolution(
                    filename,
                    DataSource.ReadCacheOrNetwork,
                    ConflictResolutionStrategy.UseLongestPlaytime,
                    callback);
            }
            catch (NotImplementedException e)
            {
                // In this case the callback is never invoked, so the view handler closes the
                // loading view itself.
                _viewHandler.OnNotImplementedException(e);
            }
        }

        /// <summary>
        /// The callback is invoked on both branches with whatever metadata came back. The status
        /// itself is not passed on, so the caller checks it from its own closure.
        /// </summary>
        void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game, Action<ISavedGameMetadata> callback)
        {
            if (status == SavedGameRequestStatus.Success)
            {
                DebugMSG("Save opened");
                // The opened metadata is kept for the next commit; if opening fails, the callback
                // still runs so the caller can check the status.
                _currentSavedGame = game;
                if (callback != null) callback(game);
            }
            else
            {
                DebugMSG("Save not opened");
                if (callback != null) callback(game);
            }
        }

        /// <summary>
        /// Commits the current local save over the slot opened last, using _currentSavedGame from a
        /// successful open.
        /// </summary>
        void DoSave()
        {
            SaveGame(_currentSavedGame, _viewHandler.GetBytes());
        }

        void DoLoadSave(Action<ISave> callback)
        {
            OpenSavedGame(GooglePlaySaveName, (status, game) =>
            {
                OnSavedGameOpened(status, game, (metadata) =>
                {
                    // A failed open ends the chain here: loading is hidden and the load callback
                    // is never called, so SaveGameInCloud writes nothing.
                    if (status != SavedGameRequestStatus.Success)
                    {
                        _viewHandler.HideLoading();
                        return;
                    }

                    LoadGameData(metadata, callback);
                });
            });
        }

        void LoadGameData(ISavedGameMetadata game, Action<ISave> callback)
        {
            PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, (status, bytes) =>
            {
                // A failed read also ends the chain without invoking the callback.
                if (status != SavedGameRequestStatus.Success)
                {
                    _viewHandler.HideLoading();
                    return;
                }
                OnSavedGameDataRead(game, status, bytes, callback);
            });
        }

        void OnSavedGameDataRead(ISavedGameMetadata game, SavedGameRequestStatus status, byte[] data, Action<ISave> callback)
        {
            if (status == SavedGameRequestStatus.Success)
            {
                // Null or empty data means the slot holds no save. It is reported as a null save,
                // which callers treat as nothing newer in the cloud.
                if (data == null)
                {
                    callback(null);
                    return;
                }

                var str = Encoding.UTF8.GetString(data);
                if (string.IsNullOrEmpty(str))
                {
                    callback(null);
                    return;
                }

                var loadedSave = _viewHandler.GetObjectByString(str);
                // The slot's last-modified time is attached to the parsed save before it is handed
                // on.
                loadedSave.SetCloudTimestamp(game.LastModifiedTimestamp);
                callback(loadedSave);
            }
            else
            {
                DebugMSG("Save read FAIL " + status);
                callback(null);
            }
        }

        void DebugMSG(string msg)
        {
            MonoBehaviour.print("CLOUD_SAVE: " + msg);
        }

        void SaveGame(ISavedGameMetadata game, byte[] savedData)
        {
            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            var m_updateBuilder = new SavedGameMetadataUpdate.Builder();
            // The description embeds the local clock time. The write result arrives asynchronously
            // in OnSavedGameWritten.
            m_updateBuilder = m_updateBuilder.WithUpdatedDescription("Saved game at " + DateTime.Now);
            SavedGameMetadataUpdate updatedMetadata = m_updateBuilder.Build();
            savedGameClient.CommitUpdate(game, updatedMetadata, savedData, OnSavedGameWritten);
        }

        void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
        {
            if (status == SavedGameRequestStatus.Success)
            {
                DebugMSG("Save written OK");
                // The returned metadata replaces the old one so the next commit targets the latest
                // version.
                _currentSavedGame = game;
            }
            else
            {
                DebugMSG("Save not written FAIL");
            }
        }

        void LoadRemoteSave(Action callback)
        {
            // The local save is captured before the asynchronous load and compared with the cloud
            // copy once it arrives.
            var currentSave = _viewHandler.GetSave();
            DoLoadSave((loadedSave) =>
            {

                if (loadedSave != null)
                {
                    _viewHandler.SetLoadedSaveMeta(loadedSave);
                }

                // A cloud Version equal to or lower than the local one leaves local data
                // untouched. A null save means there is no usable cloud copy.
                if (loadedSave == null || loadedSave.Version <= currentSave.Version)
                {
                    callback();
                    if (loadedSave == null)
                    {
                        DebugMSG("LOADED SAVE IS NULL");
                    }

                    if (loadedSave != null)
                    {
                        DebugMSG("do nothing versions local/server: " + currentSave.Version + "/" + loadedSave.Version);
                    }
                }
                else
                {
                    // Loading is hidden before any replacement or prompt. A local Version of 10 or
                    // less is replaced without asking (e.g. local 7 vs cloud 12), while local 15
                    // vs cloud 20 opens the choice dialog.
                    callback();
                    DebugMSG("ask to replace local version and replace if yes");
                    if (_viewHandler.GetSave().Version <= 10)
                    {
                        _viewHandler.ReplaceSave(loadedSave);
                    }
                    else
                    {
                        _viewHandler.OpenBetterVersionView(loadedSave);
                    }
                }
            });
        }

        public void SaveGameInCloud()
        {
            var currentSave = _viewHandler.GetSave();
            // Skipped unless cloud save is on and the platform is signed in.
            if (currentSave.IsCloudSaveEnabled && PlayGamesPlatform.Instance.IsAuthenticated())
            {
                DoLoadSave(loadedSave =>
                {
                    // The local save is written only when the cloud Version is not higher. For
                    // example, local 9 vs cloud 9 writes, while local 9 vs cloud 11 asks the
                    // player instead.
                    if (loadedSave == null || loadedSave.Version <= currentSave.Version)
                    {
                        DebugMSG("save game on server");
                        DoSave();
                    }
                    else
                    {
                        DebugMSG("ask to replace local version and replace if yes");
                        _viewHandler.OpenBetterVersionView(loadedSave);
                    }
                });
            }
        }
    }
}
