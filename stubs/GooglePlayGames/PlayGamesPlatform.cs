// Stand-in for Google Play Games (GooglePlayGames): sign-in succeeds as a local player whose id is
// "local-player" (never a developer account's id); saved games are files under
// Application.persistentDataPath/cloud/<name>.bin; events are kept in a static dictionary. The game's achievements
// (the Play console's list) are handed over by the host at start; each is locked until reported, and the reported
// progress is kept in Application.persistentDataPath/cloud/achievements.txt. ShowAchievementsUI prints the list.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        /// <summary>The signed-in local player's id.</summary>
        const string LocalPlayerId = "local-player";
        /// <summary>Event id → total increments.</summary>
        public static readonly Dictionary<string, ulong> EventCounts = new Dictionary<string, ulong>();
        /// <summary>The game's achievements as the Play console lists them, id → name; the host sets them at start.</summary>
        public static Dictionary<string, string> GameAchievements = new Dictionary<string, string>();
        /// <summary>Achievement id → reported progress (100 = completed), as kept in the persistent folder.</summary>
        public static Dictionary<string, double> Achievements => File.Exists(AchievementsFile)
            ? File.ReadAllLines(AchievementsFile).Select(l => l.Split(' ')).ToDictionary(a => a[0], a => double.Parse(a[1], CultureInfo.InvariantCulture))
            : new Dictionary<string, double>();
        static string AchievementsFile => Path.Combine(Application.persistentDataPath, "cloud", "achievements.txt");

        static PlayGamesPlatform _instance;
        PlayGamesClientConfiguration _config;
        bool _signedIn;
        readonly LocalPlayer _user = new LocalPlayer();
        readonly LocalSavedGames _saves = new LocalSavedGames();
        readonly LocalEvents _events = new LocalEvents();

        public static PlayGamesPlatform Instance => _instance ??= new PlayGamesPlatform();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { Instance._config = configuration; }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void Authenticate(Action<bool> callback)
        {
            // Sign-in always succeeds at once, with no account picker or network, and the callback
            // runs before Authenticate returns; with Play Games, sign-in can fail and the answer
            // comes later.
            _signedIn = true;
            callback?.Invoke(true);
        }

        public bool IsAuthenticated() => _signedIn;

        public ILocalUser localUser => _user;

        public ISavedGameClient SavedGame => _config.SavedGamesEnabled ? _saves : null;

        public IEventsClient Events => _events;

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (_signedIn)
            {
                var reported = Achievements;
                reported[achievementID] = Math.Max(progress, reported.TryGetValue(achievementID, out var p) ? p : 0);
                Directory.CreateDirectory(Path.GetDirectoryName(AchievementsFile));
                File.WriteAllLines(AchievementsFile, reported.Select(a => a.Key + " " + a.Value.ToString(CultureInfo.InvariantCulture)));
            }
            callback?.Invoke(_signedIn);
        }

        // The game's achievements, each with its reported progress (0 until reported); none before sign-in.
        IAchievement[] Listed()
        {
            var reported = Achievements;
            return !_signedIn ? new IAchievement[0] : GameAchievements.Keys
                .Select(id => (IAchievement)new PlayedAchievement(id, reported.TryGetValue(id, out var p) ? p : 0)).ToArray();
        }

        public void LoadAchievements(Action<IAchievement[]> callback) => callback?.Invoke(Listed());

        // The Play Games achievements screen: each achievement's name and whether it is unlocked.
        public void ShowAchievementsUI()
        {
            foreach (var a in Listed()) Console.WriteLine("Achievement " + GameAchievements[a.id] + ": " + (a.completed ? "unlocked" : "locked"));
        }

        class LocalPlayer : ILocalUser
        {
            public string id => LocalPlayerId;
        }

        class PlayedAchievement : IAchievement
        {
            public PlayedAchievement(string id, double percent) { this.id = id; percentCompleted = percent; }
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed => percentCompleted >= 100;
        }

        class LocalEvents : IEventsClient
        {
            public void IncrementEvent(string eventId, uint stepsToIncrement)
            {
                EventCounts.TryGetValue(eventId, out var n);
                EventCounts[eventId] = n + stepsToIncrement;
            }
        }

        class LocalSavedGames : ISavedGameClient
        {
            static string PathOf(string name) => Path.Combine(Application.persistentDataPath, "cloud", name + ".bin");

            static SavedGameMetadata Meta(string name)
            {
                var path = PathOf(name);
                return new SavedGameMetadata(name, File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue);
            }

            public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
                Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                // The data source and the conflict strategy are ignored: each name has one local
                // file, so no conflict can arise, and the callback runs before this method
                // returns.
                if (!Instance._signedIn) { callback(SavedGameRequestStatus.AuthenticationError, null); return; }
                callback(SavedGameRequestStatus.Success, Meta(filename));
            }

            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
            {
                if (!(metadata is SavedGameMetadata m)) { completedCallback(SavedGameRequestStatus.InternalError, null); return; }
                var path = PathOf(m.Filename);
                completedCallback(SavedGameRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
            }

            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
                Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                if (!(metadata is SavedGameMetadata m)) { callback(SavedGameRequestStatus.InternalError, null); return; }
                var path = PathOf(m.Filename);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // The metadata update is ignored, so a description set through
                // SavedGameMetadataUpdate is not kept with the saved game as Play Games would keep
                // it.
                File.WriteAllBytes(path, updatedBinaryData ?? new byte[0]);
                callback(SavedGameRequestStatus.Success, Meta(m.Filename));
            }
        }

        class SavedGameMetadata : ISavedGameMetadata
        {
            public SavedGameMetadata(string filename, DateTime modified) { Filename = filename; LastModifiedTimestamp = modified; }
            public string Filename { get; }
            public DateTime LastModifiedTimestamp { get; }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork }

    public struct PlayGamesClientConfiguration
    {
        internal bool SavedGamesEnabled;

        public class Builder
        {
            bool _savedGames;
            public Builder EnableSavedGames() { _savedGames = true; return this; }
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration { SavedGamesEnabled = _savedGames };
        }
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEventsClient
    {
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success, InternalError, AuthenticationError }
    public enum ConflictResolutionStrategy { UseLongestPlaytime }

    public interface ISavedGameMetadata
    {
        DateTime LastModifiedTimestamp { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        internal string Description;

        public class Builder
        {
            string _description;
            public Builder WithUpdatedDescription(string description) { _description = description; return this; }
            public SavedGameMetadataUpdate Build() => new SavedGameMetadataUpdate { Description = _description };
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, GooglePlayGames.BasicApi.DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }
}
