// Stand-in for Photon Chat (ExitGames.Client.Photon.Chat): no chat server; Connect/Subscribe/Publish answer through IChatClientListener on the next Service(), and messages come back to the local client only.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat
{
    public enum ChatState
    {
        Uninitialized, ConnectingToNameServer, ConnectedToNameServer, Authenticating, Authenticated, DisconnectingFromNameServer,
        ConnectingToFrontEnd, ConnectedToFrontEnd, DisconnectingFromFrontEnd, QueuedComingFromFrontEnd, Disconnecting, Disconnected
    }

    public enum ChatDisconnectCause
    {
        None, DisconnectByServerUserLimit, ExceptionOnConnect, DisconnectByServer, TimeoutDisconnect, Exception,
        InvalidAuthentication, MaxCcuReached, InvalidRegion, OperationNotAllowedInCurrentState, CustomAuthenticationFailed
    }

    public enum CustomAuthenticationType : byte { Custom = 0, Steam = 1, Facebook = 2, Oculus = 3, PlayStation = 4, Xbox = 5, None = byte.MaxValue }

    public static class ChatUserStatus
    {
        public const int Offline = 0;
        public const int Invisible = 1;
        public const int Online = 2;
        public const int Away = 3;
        public const int DND = 4;
        public const int LFG = 5;
        public const int Playing = 6;
    }

    public class AuthenticationValues
    {
        public CustomAuthenticationType AuthType = CustomAuthenticationType.None;
        public string AuthGetParameters;
        public object AuthPostData;
        public string Token;
        public string UserId;

        public AuthenticationValues() { }
        public AuthenticationValues(string userId) { UserId = userId; }
    }

    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnDisconnected();
        void OnConnected();
        void OnChatStateChange(ChatState state);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
        void OnUnsubscribed(string[] channels);
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
    }

    public class ChatClient
    {
        readonly IChatClientListener listener;
        readonly Queue<Action> pending = new Queue<Action>();
        readonly HashSet<string> channels = new HashSet<string>();

        public string ChatRegion = "EU";
        public string AppId { get; private set; }
        public string AppVersion { get; private set; }
        public AuthenticationValues AuthValues { get; set; }
        public ChatState State { get; private set; }
        public ChatDisconnectCause DisconnectedCause { get; private set; }
        public string UserId { get { return AuthValues != null ? AuthValues.UserId : null; } }
        public bool CanChat { get { return State == ChatState.ConnectedToFrontEnd; } }

        public ChatClient(IChatClientListener listener)
        {
            this.listener = listener;
            State = ChatState.Uninitialized;
        }

        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            AppId = appId;
            AppVersion = appVersion;
            if (authValues != null) AuthValues = authValues;
            if (AuthValues == null || string.IsNullOrEmpty(AuthValues.UserId))
            {
                AuthValues = new AuthenticationValues(Guid.NewGuid().ToString());
            }
            SetState(ChatState.ConnectingToNameServer);
            pending.Enqueue(delegate
            {
                if (State != ChatState.ConnectingToNameServer) return;
                SetState(ChatState.ConnectedToFrontEnd);
                listener.OnConnected();
            });
            return true;
        }

        /// <summary>Delivers the answers queued since the last call (the game pumps this every frame).</summary>
        public void Service()
        {
            int count = pending.Count;
            for (int i = 0; i < count && pending.Count > 0; i++) pending.Dequeue()();
        }

        public void Disconnect()
        {
            if (State == ChatState.Disconnected || State == ChatState.Uninitialized) return;
            channels.Clear();
            pending.Clear();
            SetState(ChatState.Disconnecting);
            pending.Enqueue(delegate
            {
                SetState(ChatState.Disconnected);
                listener.OnDisconnected();
            });
        }

        public bool Subscribe(string[] channelNames)
        {
            if (!CanChat || channelNames == null || channelNames.Length == 0) return Refuse("Subscribe");
            foreach (string c in channelNames) channels.Add(c);
            string[] names = (string[])channelNames.Clone();
            pending.Enqueue(delegate
            {
                bool[] results = new bool[names.Length];
                for (int i = 0; i < results.Length; i++) results[i] = true;
                listener.OnSubscribed(names, results);
            });
            return true;
        }

        public bool Unsubscribe(string[] channelNames)
        {
            if (!CanChat || channelNames == null || channelNames.Length == 0) return Refuse("Unsubscribe");
            foreach (string c in channelNames) channels.Remove(c);
            string[] names = (string[])channelNames.Clone();
            pending.Enqueue(delegate { listener.OnUnsubscribed(names); });
            return true;
        }

        public bool PublishMessage(string channelName, object message)
        {
            if (!CanChat || string.IsNullOrEmpty(channelName)) return Refuse("PublishMessage");
            string sender = UserId;
            pending.Enqueue(delegate
            {
                // The channel's only member is this client.
                if (channels.Contains(channelName)) listener.OnGetMessages(channelName, new string[] { sender }, new object[] { message });
            });
            return true;
        }

        public bool SendPrivateMessage(string target, object message)
        {
            if (!CanChat || string.IsNullOrEmpty(target)) return Refuse("SendPrivateMessage");
            string sender = UserId;
            // Photon Chat echoes a private message to its sender; nobody else is online here.
            pending.Enqueue(delegate { listener.OnPrivateMessage(sender, message, sender + ":" + target); });
            return true;
        }

        public bool SetOnlineStatus(int status) { return CanChat; }
        public bool SetOnlineStatus(int status, object message, bool skipMessage) { return CanChat; }
        public bool AddFriends(string[] friends) { return CanChat; }
        public bool RemoveFriends(string[] friends) { return CanChat; }

        bool Refuse(string operation)
        {
            listener.DebugReturn(DebugLevel.ERROR, operation + " refused: not connected to the chat front end server, or nothing to send to.");
            return false;
        }

        void SetState(ChatState state)
        {
            State = state;
            listener.OnChatStateChange(state);
        }
    }
}
