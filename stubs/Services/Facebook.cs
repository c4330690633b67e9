// Stand-in for the Facebook SDK (Facebook.Unity): initialises at once; sharing succeeds and prints what was shared.
using System;

namespace Facebook.Unity
{
    public interface IShareResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string PostId { get; }
    }

    internal class ShareResult : IShareResult
    {
        public string Error { get { return null; } }
        public bool Cancelled { get { return false; } }
        public string PostId { get { return "local-post"; } }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Action onInitComplete, Action<bool> onHideUnity)
        {
            IsInitialized = true;
            onInitComplete();
        }

        public static void ActivateApp() { }

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, Action<IShareResult> callback)
        {
            Console.Out.WriteLine("Facebook: shared " + contentURL + " \"" + contentTitle + "\" \"" + contentDescription + "\" " + photoURL);
            callback(new ShareResult());
        }
    }
}
