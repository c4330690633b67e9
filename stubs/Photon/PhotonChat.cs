// Stand-in for Photon Chat (ExitGames.Client.Photon.Chat), and the AuthenticationValues PUN shares with it (src/Game.csproj names it for PUN's callers): no chat server; Connect/Subscribe/Publish answer through IChatClientListener on the next Service(), and messages come back to the local client only.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat
{
    public enum ChatState { Disconnected, ConnectingToNameServer, ConnectedToFrontEnd }

    public enum CustomAuthenticationType { Custom, None }

    public class AuthenticationValues
    {
        public CustomAuthenticationType AuthType;
        public string UserId;

        public AuthenticationValues() { }
        public AuthenticationValues(string userId) { UserId = userId; }

        public void AddAuthParameter(string key, string value) { }   // no server reads them
    }

    public interface IChatClientListener
    {
        void OnDisconnected();
        void OnConnected();
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
    }

    public class ChatClient
    {
        readonly IChatClientListener listener;
        readonly Queue<Action> pending = new Queue<Action>();
        readonly HashSet<string> channels = new HashSet<string>();
        ChatState state;
        string userId;

        public string ChatRegion;

        public ChatClient(IChatClientListener listener) { this.listener = listener; }

        bool CanChat { get { return state == ChatState.ConnectedToFrontEnd; } }

        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            userId = authValues.UserId;
            state = ChatState.ConnectingToNameServer;
            pending.Enqueue(delegate
            {
                if (state != ChatState.ConnectingToNameServer) return;
                state = ChatState.ConnectedToFrontEnd;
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
            if (state == ChatState.Disconnected) return;
            channels.Clear();
            pending.Clear();
            state = ChatState.Disconnected;
            pending.Enqueue(listener.OnDisconnected);
        }

        public bool Subscribe(string[] channelNames)
        {
            if (!CanChat) return false;
            channels.UnionWith(channelNames);
            pending.Enqueue(delegate { listener.OnSubscribed(channelNames, Array.ConvertAll(channelNames, c => true)); });
            return true;
        }

        public bool Unsubscribe(string[] channelNames)
        {
            if (!CanChat) return false;
            channels.ExceptWith(channelNames);
            return true;
        }

        public bool PublishMessage(string channelName, object message)
        {
            if (!CanChat) return false;
            // The channel's only member is this client.
            pending.Enqueue(delegate { if (channels.Contains(channelName)) listener.OnGetMessages(channelName, new string[] { userId }, new object[] { message }); });
            return true;
        }

        public bool SendPrivateMessage(string target, object message)
        {
            if (!CanChat) return false;
            // A private message comes back to its sender; nobody else is online here.
            pending.Enqueue(delegate { listener.OnPrivateMessage(userId, message, null); });
            return true;
        }
    }
}
