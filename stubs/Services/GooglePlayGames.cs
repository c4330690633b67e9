// Stand-in for Google Play Games (GooglePlayGames, .BasicApi, .BasicApi.SavedGame): the player is UnityEngine.Social's local player; saved games are files under the save folder's playgames/ (opened, written, read back and deleted at once); showing a leaderboard prints its rows.
using System;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork }

    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames() { return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success = 1 }

    public enum ConflictResolutionStrategy { UseLongestPlaytime }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        public class Builder
        {
            public Builder WithUpdatedDescription(string description) { return this; }
            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime) { return this; }
            public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate(); }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void Delete(ISavedGameMetadata metadata);
    }

    // A saved game is the file of its name; one not written yet reads back empty.
    internal class SavedGameFiles : ISavedGameClient
    {
        class SavedGame : ISavedGameMetadata
        {
            public string Filename { get; set; }
        }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            completedCallback(SavedGameRequestStatus.Success, new SavedGame { Filename = filename });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            string file = PlayGamesPlatform.PathOf(metadata.Filename);
            completedCallback(SavedGameRequestStatus.Success, File.Exists(file) ? File.ReadAllBytes(file) : new byte[0]);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            File.WriteAllBytes(PlayGamesPlatform.PathOf(metadata.Filename), updatedBinaryData);
            callback(SavedGameRequestStatus.Success, metadata);
        }

        public void Delete(ISavedGameMetadata metadata) { File.Delete(PlayGamesPlatform.PathOf(metadata.Filename)); }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }

        public static void Activate() { }

        // The path of a saved game or leaderboard file, its folder made.
        internal static string PathOf(string name)
        {
            string folder = Path.Combine(Application.persistentDataPath, "playgames");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }

        public ISavedGameClient SavedGame { get; } = new SavedGameFiles();

        public string GetUserId() { return Social.localUser.id; }

        public void SignOut() { Social.localUser.SignOut(); }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            string file = PathOf(leaderboardId);
            System.Console.Out.WriteLine("Leaderboard " + leaderboardId + ":" + (File.Exists(file) ? " 1. " + Social.localUser.userName + " " + File.ReadAllText(file) : " no scores yet"));
        }
    }
}
