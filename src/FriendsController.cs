/*
 * Keeps a map from Photon user id to account id. It is loaded from ES2 on first access, and the
 * whole map is written back after each addition.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The friend list, by Photon user id with the friend's account id, kept in the global save
/// under "&amp;tag=frnds".
/// </summary>
public class FriendsController : MonoBehaviour {

    private static FriendsController _instance;

    public static FriendsController instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<FriendsController>();
                if (_instance == null) {
                    _instance = new GameObject("FriendsController").AddComponent<FriendsController>();
                }
            }
            return _instance;
        }
    }

    private Dictionary<string, string> friends;

    string SavePath { get { return Definitions.kSavePath_g + "&tag=frnds"; } }

    void Awake() {
        if (_instance == null) {
            _instance = this;
        }
    }

    Dictionary<string, string> Friends {
        get {
            if (friends == null) {
                friends = ES2.Exists(SavePath) ? ES2.LoadDictionary<string, string>(SavePath) : new Dictionary<string, string>();
            }
            return friends;
        }
    }

    public void AddFriend(string userId, string accountId) {
        if (string.IsNullOrEmpty(userId)) {
            userId = accountId;
        }
        // An existing key is overwritten, and without a user id the account id becomes its own
        // key.
        Friends[userId] = accountId;
        ES2.Save(Friends, SavePath);
    }

    public string[] AccountIds {
        // Returns a copy of the values, so two user ids sharing an account id give that id twice.
        get { return new List<string>(Friends.Values).ToArray(); }
    }

    /// <summary>
    /// Matches the player's user id against the keys first, then falls back to searching the values
    /// for the account id. A null player or an empty id skips that check.
    /// </summary>
    public bool Find(PhotonPlayer player, string accountId) {
        if (player != null && !string.IsNullOrEmpty(player.userId) && Friends.ContainsKey(player.userId)) {
            return true;
        }
        return !string.IsNullOrEmpty(accountId) && Friends.ContainsValue(accountId);
    }
}
