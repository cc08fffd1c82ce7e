/*
 * Contract for a saved game exposing its version, cloud-save state and cloud timestamp.
 */
using System;
using UnityEngine;

namespace Platform.SavedGame {
    public interface ISave {
        long Version { get; }
        bool IsCloudSaveEnabled { get; }
        void SetCloudTimestamp (DateTime timestamp);
    }
}
