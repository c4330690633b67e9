using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon.Chat;
using ExitGames.Client.Photon;
using MovementEffects;

/// <summary>
/// Runs the lobby text chat: connects after the game network reaches the lobby, joins the "lobby"
/// channel and passes public and private messages to listeners.
/// </summary>
public class LobbyChatController : MonoBehaviour, IChatClientListener
{
    #region EventDelegate

    public delegate void OnChatReceived(string from, string chat, bool priv);

    public event OnChatReceived onChatReceived;

    public delegate void OnDisconnectedChat();

    public event OnDisconnectedChat onDisconnectedChat;

    public delegate void OnConnectedChat();

    public event OnConnectedChat onConnectedChat;

    #endregion EventDelegate

    #region Members

    private ChatClient chatClient;

    private string[] lobbySubscription;
    private bool chatting = false;

    ExitGames.Client.Photon.Chat.AuthenticationValues authValues;

    #endregion Members

    #region Singleton

    private static LobbyChatController _instance;

    public static LobbyChatController instance
    {
        get
        {
            return _instance;
        }
    }

    #endregion Singleton

    #region Unity

    void Awake()
    {
        // The most recently awoken instance becomes the shared one.
        _instance = this;

        this.chatClient = new ChatClient(this);

        lobbySubscription = new string[] { "lobby" };

        this.authValues = new ExitGames.Client.Photon.Chat.AuthenticationValues();
        this.authValues.AuthType = ExitGames.Client.Photon.Chat.CustomAuthenticationType.None;
    }

    void Start()
    {
        GameController.instance.networkController.onConnectedToLobby += ConnectLobbyChat;
        // Both joining a game and dropping the connection leave the lobby chat.
        GameController.instance.networkController.onConnected += GameController_instance_networkController_onConnected;
        GameController.instance.networkController.onDisconnected += GameController_instance_networkController_onDisconnected;
    }

    private void GameController_instance_networkController_onDisconnected()
    {
        Timing.RunCoroutine(_DisconnectLobbyChat());
    }

    private void GameController_instance_networkController_onConnected(bool master)
    {
        Timing.RunCoroutine(_DisconnectLobbyChat());
    }

    #endregion Unity

    #region Private

    private void ConnectLobbyChat()
    {
        // Maps the stored best cloud region to a chat region; any other or missing value falls
        // back to US.
        var lowest = PlayerPrefs.GetString("PUNCloudBestRegion");
        if (lowest == "us")
            chatClient.ChatRegion = "US";
        else if (lowest == "asia")
            chatClient.ChatRegion = "ASIA";
        else if (lowest == "eu")
            chatClient.ChatRegion = "EU";
        else
            chatClient.ChatRegion = "US";

        // Must be set before the refresh coroutine starts, or its loop exits at once and the
        // client is never serviced.
        chatting = true;

        this.authValues.UserId = GameController.instance.multiplayer.AccountID;
        this.chatClient.Connect("YOUR_CHAT_APP_ID", "1.0", this.authValues);
        Timing.RunCoroutine(_RefreshChat());
    }

    IEnumerator<float> _DisconnectLobbyChat()
    {
        // Announces leaving, then waits a quarter second so the message can go out before
        // unsubscribing and disconnecting.
        this.chatClient.PublishMessage("lobby", Translations.kExitLobby);
        yield return Timing.WaitForSeconds(0.25f);
        this.chatClient.Unsubscribe(lobbySubscription);
        this.chatClient.Disconnect();

        chatting = false;
    }

    #endregion Private

    #region Coroutine

    /// <summary>
    /// Services the chat client every frame while chatting; without these calls no messages are
    /// sent or received and callbacks never fire.
    /// </summary>
    IEnumerator<float> _RefreshChat()
    {
        while (chatting)
        {
            yield return 0f;
            this.chatClient.Service(); // make sure to call this regularly! it limits effort internally, so calling often is ok!
        }
    }

    #endregion Coroutine

    #region Publics

    public void SendChat(string chat, string channel = "lobby")
    {
        string target = string.Empty;

        // A message starting with "@name " goes privately to name; the text sent keeps the leading
        // space.
        if (chat.Length > 0 && chat.Substring(0, 1) == "@")
        {
            // With "@name" and no space, no target is found and the whole text, "@" included, is
            // published to the channel.
            for (int i = 1; i < chat.Length; i++)
            {
                if (chat.Substring(i, 1) == " ")
                {
                    target = chat.Substring(1, i - 1);
                    chat = chat.Substring(i, chat.Length - i);
                    break;
                }
            }
        }

        if (target != string.Empty)
        {
            this.chatClient.SendPrivateMessage(target, chat);
        }
        else
        {
            this.chatClient.PublishMessage(channel, chat);
        }
    }
    #endregion Publics

    #region IChatClientListener interface methods

    /// <summary>
    /// Called by the Chat Client when it receives new messages from subscribed channels.
    /// </summary>
    ///
    /// <param name="channelName">
    /// Channel name.
    /// </param>
    /// <param name="senders">
    /// Names of the message senders. Index of sender corresponds with messages indexes.
    /// </param>
    /// <param name="messages">
    /// Messages. Index of message corresponds with sender index.
    /// </param>
    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {
        // The joined string is built but never read; only the event carries messages out.
        string msgs = "";
        for (int i = 0; i < senders.Length; i++)
        {
            msgs = msgs + senders[i] + "=" + messages[i] + ", ";
            if (onChatReceived != null)
                onChatReceived(senders[i], (string)messages[i], false);
        }
    }

    /// <summary>
    /// Called when the client gets a debug message, through some callback or event. Most commonly on error.
    /// </summary>
    /// <param name="level">Error level. Uses ExitGames.Client.Photon.DebugLevel as defined in the common lib.</param>
    /// <param name="message">The debug/error message string.</param>
    public void DebugReturn(DebugLevel level, string message)
    {
    }

    /// <summary>
    /// Called when the Chat Client connection closes and when it disconnects from the chat server.
    /// </summary>
    public void OnDisconnected()
    {
        chatting = false;
        if (onDisconnectedChat != null)
            onDisconnectedChat();
    }

    /// <summary>
    /// Called when the Chat Client successfully connects to the Chat server.
    /// </summary>
    public void OnConnected()
    {
        // The channel is joined only after the connection succeeds, which in turn triggers the
        // entry announcement in OnSubscribed.
        this.chatClient.Subscribe(lobbySubscription);
        if (onConnectedChat != null)
            onConnectedChat();
    }

    /// <summary>
    /// Called when the client entered a new state. Check the ChatState enum for the values.
    /// </summary>
    /// <param name="state">The new ChatState.</param>
    public void OnChatStateChange(ExitGames.Client.Photon.Chat.ChatState state)
    {
    }

    /// <summary>
    /// Called when this client created a private chat channel.
    /// </summary>
    /// <param name="sender">Name of the message sender.</param>
    /// <param name="message">The message content.</param>
    /// <param name="channelName">Name of the channel.</param>
    public void OnPrivateMessage(string sender, object message, string channelName)
    {
        if (onChatReceived != null)
            onChatReceived(sender, (string)message, true);
    }

    /// <summary>
    /// Called when this client is successfully subscribed to a chat channel.
    /// </summary>
    /// <param name="channels">Name of the channel.</param>
    /// <param name="results">States whether the channel already existed.</param>
    public void OnSubscribed(string[] channels, bool[] results)
    {
        // Announces entry to "lobby" after any successful subscription, whatever channels were
        // subscribed.
        this.chatClient.PublishMessage("lobby", Translations.kEnteredLobby);
    }

    /// <summary>
    /// Called when this client unsubscribed from a chat channel.
    /// </summary>
    /// <param name="channels">Name of the channel.</param>
    public void OnUnsubscribed(string[] channels)
    {
    }

    /// <summary>
    /// Called when the user statuses you set with AddFriends arrive.
    /// </summary>
    /// <param name="user">Name of the user.</param>
    /// <param name="status">User's status code.</param>
    /// <param name="gotMessage">States whether this status update has a new message.</param>
    /// <param name="message">User's status message.</param>
    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    {
    }
    #endregion IChatClientListener interface methods
}
