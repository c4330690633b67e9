// Stand-in for the Facebook SDK (Facebook.Unity): initialises locally, nobody is logged in; sharing answers with an error result.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    internal class ErrorShareResult : IShareResult
    {
        public string Error { get { return "Facebook is not available: nobody is logged in."; } }
        public IDictionary<string, object> ResultDictionary { get { return new Dictionary<string, object>(); } }
        public string RawResult { get { return string.Empty; } }
        public bool Cancelled { get { return false; } }
        public string PostId { get { return null; } }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return false; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            if (callback != null) callback(new ErrorShareResult());
        }
    }
}
