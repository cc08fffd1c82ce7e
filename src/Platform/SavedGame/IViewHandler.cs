/*
 * Contract for the view side of the save flow: cloud and event checks, authentication prompts,
 * loading indicators, building saves from a string, supplying bytes, and replacing the save or
 * recording a loaded save's metadata.
 */
using System;

namespace Platform.SavedGame {
    public interface IViewHandler
    {
        bool IsCloudSaveEnabled { get; }

        bool HasEvent(string eventKey);

        void OpenGoogleAuthAskView();

        ISave GetSave();

        void OpenBetterVersionView(ISave loadedSave);

        void ShowLoading();

        void HideLoading();

        byte[] GetBytes();

        ISave GetObjectByString(string str);

        void ReplaceSave(ISave loadedSave);

        void SetLoadedSaveMeta(ISave loadedSave);

        void OnNotImplementedException(NotImplementedException e);

        void OnAuthenticate();
    }
}
