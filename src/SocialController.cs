/*
 * Sets up Facebook and, on non-Amazon builds, Google Play Games sign-in, then offers leaderboards,
 * score posting, an Android share intent and Facebook sharing. Awake registers the static instance
 * and initialises Facebook. Start subscribes to PPPP's initialisation, picks the store link text
 * for the build and schedules StartGoogle one second later. StartGoogle activates Play Games and
 * authenticates, and GoogleAuthenticated stores the signed-in id, compares it with the saved one
 * and raises doneLoadingGoogle or googleAuthenticated. Saved Google and Amazon ids are kept under
 * ES2 keys and read back to decide whether the current account matches the one stored on the
 * device.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using SmartLocalization;
using Facebook.Unity;

public class SocialController : MonoBehaviour
{
    public delegate void DoneLoadingGoogle();
    public event DoneLoadingGoogle doneLoadingGoogle;

    public delegate void GoogleIsAuthenticated();
    public event GoogleIsAuthenticated googleAuthenticated;

    public Button fbShareButton;
    public Texture2D saveImage;
    [SerializeField]
    private string shareLink;
    private string body;

    private static SocialController _instance;

    /// <summary>
    /// Set in Awake, so it is null before any SocialController has woken, and a later instance
    /// replaces an earlier one.
    /// </summary>
    public static SocialController instance
    {
        get
        {
            return _instance;
        }
    }

    ObscuredString googleId = string.Empty;
    ObscuredString amazonId = string.Empty;
    string subject = "Pixel Survival Game 3";

    /// <summary>
    /// Both board ids are shared by PostHighScore and GetHighScores.
    /// </summary>
    const string levelBoardId = "YOUR_LEVEL_LEADERBOARD_ID";
    const string nightsBoardId = "YOUR_NIGHTS_LEADERBOARD_ID";

    void Awake()
    {
        _instance = this;
        // If Facebook is already initialised, only the app activation is repeated.
        if (!FB.IsInitialized)
        {
            FB.Init(this.InitCallback, this.OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }
    }

    void InitCallback()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            MyAnalytics.LogFail("failed to init fb","Fail");
        }
    }

    /// <summary>
    /// Facebook calls this when its UI hides or shows the game; timeScale 0 halts time-scaled
    /// updates while hidden and 1 restores normal speed.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    // Use this for initialization
    void Start()
    {
        PPPP.Instance.onInitialized += PPPP_Instance_onInitialized;
        // body is appended to the translated share text in ShareOthers; it stays null until this
        // line has run.
        if(GameController.instance.AMAZON)
            body = " - http://www.amazon.com/gp/mas/dl/android?p=com.talvoria.pixelsurvival3";
        else
            body = " - https://play.google.com/store/apps/details?id=com.talvoria.pixelsurvival3";
        
        // Invoke delays StartGoogle by one second, so it never runs in the same frame as this
        // Start.
        Invoke("StartGoogle", 1.0f);
    }

    /// <summary>
    /// IsLoggedInGoogle and ValidateGoogleId compare the id stored here with the saved Amazon id.
    /// </summary>
    private void PPPP_Instance_onInitialized(string amazonId)
    {
        this.amazonId = amazonId;
        if (GameController.instance.AMAZON)
        {
        }
    }
    private void StartGoogle()
    {
        // An existing account is told loading is done before sign-in starts; a new account waits
        // for GoogleAuthenticated, which raises the event on failure or starts a restore on
        // success.
        if (!GameController.instance.NewAcc)
        {
            if (doneLoadingGoogle != null) doneLoadingGoogle();
        }

        if (!GameController.instance.AMAZON)
        {
            // Activate makes Play Games the Social implementation, which the
            // Social.localUser.Authenticate call below relies on; saved games are enabled in the
            // configuration first.
            GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
            GooglePlayGames.PlayGamesPlatform.Activate();
        }

        // Replaces any shareLink value set in the Inspector, so Facebook shares made after
        // StartGoogle use the link for this build.
        if (GameController.instance.AMAZON)
            shareLink = "http://www.amazon.com/gp/mas/dl/android?p=com.talvoria.pixelsurvival3";
        else
            shareLink = "https://play.google.com/store/apps/details?id=com.talvoria.pixelsurvival3";

        if (!GameController.instance.AMAZON)
            Social.localUser.Authenticate(GoogleAuthenticated);
    }

    /// <summary>
    /// Amazon builds and signed-out players post nothing; only NightsSurvived and Level have a
    /// board, and the report's success flag is ignored.
    /// </summary>
    public void PostHighScore(StatsType type, int score)
    {
        if (GameController.instance.AMAZON)
            return;

        if (Social.localUser.authenticated)
        {
            if (type == StatsType.NightsSurvived)
            {
                Social.ReportScore(score, nightsBoardId, (bool success) =>
                {
                    return;
                });
            }
            else if (type == StatsType.Level)
            {
                Social.ReportScore(score, levelBoardId, (bool success) =>
                {
                    return;
                });
            }
        }
    }

    public bool IsLoggedInGoogle()
    {
        // On Amazon, logged in means the id from PPPP equals the saved one; if neither has been
        // set, both are empty and this returns true.
        if (GameController.instance.AMAZON)
            return (AmazonId == SavedAmazonId);
        
        return Social.localUser.authenticated;
    }

    public void SignoutGoogle()
    {
        if (GameController.instance.AMAZON)
            return;

        if (Social.localUser.authenticated)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        }
    }

    public void SigninGoogle()
    {
        if (GameController.instance.AMAZON)
            return;

        // A signed-in player gets a message instead of a second authentication.
        if (Social.localUser.authenticated)
        {
            GameController.instance.hud.ui_Message.Show(Translations.kAlreadySignedIn, true);
            return;
        }
        Social.localUser.Authenticate(GoogleAuthenticated);
    }

    public string GoogleId { get { return googleId; } }
    public string AmazonId { get { return amazonId; } }

    /// <summary>
    /// A missing saved id is treated differently: with nothing saved, Amazon returns false while
    /// Google returns true, so a device that never stored a Google id accepts any account.
    /// Otherwise both return true only when the saved id equals the current one.
    /// </summary>
    public bool ValidateGoogleId
    {
        get
        {
            if(GameController.instance.AMAZON)
            {
                string savedId = SavedAmazonId;
                if (savedId == string.Empty)
                    return false;

                if (savedId == AmazonId)
                    return true;

                return false;
            }

            string savedGId = SavedGoogleId;
            if (savedGId == string.Empty)
                return true;

            if (savedGId == GoogleId)
                return true;

            return false;
        }
    }

    /// <summary>
    /// The first id seen is saved and not overwritten here; a later, different id is reported to
    /// FController instead of replacing it.
    /// </summary>
    void SaveAmazonId()
    {
        if (ES2.Exists(Definitions.kSavePath_g + "&tag=aazi"))
        {
            string aStored = ES2.Load<string>(Definitions.kSavePath_g + "&tag=aazi");
            if (aStored != AmazonId)
                FController.Instance.AmazonIdNotTheSame();
        }
        else
        {
            ES2.Save(AmazonId, Definitions.kSavePath_g + "&tag=aazi");
        }
    }

    /// <summary>
    /// Same rule as SaveAmazonId, applied to the Google id.
    /// </summary>
    void SaveGoogleId()
    {
        if (ES2.Exists(Definitions.kSavePath_g + "&tag=gggi"))
        {
            string gStored = ES2.Load<string>(Definitions.kSavePath_g + "&tag=gggi");
            if (gStored != GoogleId )
                FController.Instance.GoogleIdNotTheSame();
        }
        else
        {
            ES2.Save(GoogleId, Definitions.kSavePath_g + "&tag=gggi");
        }
    }

    /// <summary>
    /// Returns an empty string when nothing is saved, and callers treat that as no id.
    /// </summary>
    string SavedAmazonId
    {
        get
        {
            string savedId = string.Empty;
            if (ES2.Exists(Definitions.kSavePath_g + "&tag=aazi"))
            {
                savedId = ES2.Load<string>(Definitions.kSavePath_g + "&tag=aazi");
            }
            return savedId;
        }
    }

    public string SavedGoogleId
    {
        get
        {
            string savedGId = string.Empty;
            if (ES2.Exists(Definitions.kSavePath_g + "&tag=gggi"))
            {
                savedGId = ES2.Load<string>(Definitions.kSavePath_g + "&tag=gggi");
            }
            return savedGId;
        }
    }

    void GoogleAuthenticated(bool success)
    {
        // Amazon builds only report that loading is done and ignore the Google result.
        if(GameController.instance.AMAZON)
        {
            if (doneLoadingGoogle != null) doneLoadingGoogle();
            return;
        }

        if (success)
        {
            // The id is read from the Play Games instance after sign-in, then stored as the
            // device's id or checked against it.
            googleId = GooglePlayGames.PlayGamesPlatform.Instance.GetUserId();
            SaveGoogleId();
            // A new account restores from saved-game metadata instead of raising
            // doneLoadingGoogle.
            if(GameController.instance.NewAcc)
                SaveController.instance.LoadSaveMetaDataAndRestore();
        }
        else
        {
            // On a failed sign-in doneLoadingGoogle is raised so loading can go on without Google;
            // for an existing account StartGoogle has already raised it once.
            if (doneLoadingGoogle != null) doneLoadingGoogle();
        }
        // Raised only on success, after the id has been saved and any restore call has started.
        if (success && googleAuthenticated != null) googleAuthenticated();
    }

    public void GetLevelScores()
    {
        MyAnalytics.LogClick("LevelScores","Click");
        GetHighScores(StatsType.Level);
    }
    public void GetDaysScores()
    {
        MyAnalytics.LogClick("NightsSurvived", "Click");
        GetHighScores(StatsType.NightsSurvived);
    }

    void GetHighScores(StatsType type)
    {
        if (GameController.instance.AMAZON)
            return;
        
        MyAnalytics.LogClick("Scores", "Click");
        GameController.instance.sound.PlayClick();

        // The board opens only inside a successful authentication callback, which also sets the
        // PlayerPrefs flag googleplay to 1; a failed sign-in shows nothing.
        Social.localUser.Authenticate((bool success) =>
        {
            if(success)
            {
                PlayerPrefs.SetInt("googleplay", 1);
                if (type == StatsType.NightsSurvived)
                {
                    GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(nightsBoardId);
                }
                else if (type == StatsType.Level)
                {
                    GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(levelBoardId);
                }
            }
        });
    }

    public void ShareOthers()
    {
        MyAnalytics.LogClick("ShareByMsg", "Click");

        // Builds an ACTION_SEND intent of type text/plain carrying the game subject and the
        // translated Share text followed by the store link body, then starts it from Unity's
        // current activity.
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject );
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), GameController.instance.lang.Translate("Share") + body );

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }

    public void PostFacebook()
    {
        MyAnalytics.LogClick("PostFB", "Click");
        GameController.instance.sound.PlayClick();
        // The button stays disabled until UploadCallBack or a failed upload turns it back on.
        if (fbShareButton != null)
            fbShareButton.interactable = false;
        // With a screenshot, the image is uploaded and its URL is shared; without one, a fixed
        // image is shared at once.
        if(TakeScreenShot.instance.ImageData != null)
        {
            StartCoroutine(UploadAndShareIt());
        }
        else
        {
            PostFacebookWithoutImage();
        }
    }

    public void PostFacebookWithoutImage()
    {
        MyAnalytics.LogClick("PostFBWOImage", "Click");

        GameController.instance.sound.PlayClick();

        FB.ShareLink(
        new Uri(shareLink),
        LanguageController.instance.Translate("Pixel Survival Game 3"),
        LanguageController.instance.Translate("Are you ready to survive?"),
        new Uri("http://www.talvoria.example/app/images/ps3.jpg"),
        UploadCallBack);
    }

    private IEnumerator UploadAndShareIt()
    {
        // The name joins a fixed prefix, the local time to ten-thousandths of a second (18 digits)
        // and the account id, so repeated uploads get distinct names; the same name builds the
        // image URL shared after a successful upload.
        string fileName = "psg3" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + GameController.instance.multiplayer.AccountID + ".png";
        string uploadURL = "https://www.talvoria.example/app/PSG3/imageUpload.php";
        var form = new WWWForm();
        form.AddBinaryData("image", TakeScreenShot.instance.ImageData, fileName);

        WWW upload = new WWW(uploadURL, form);
        yield return upload;

        // Only a successful upload is shared, and UploadCallBack re-enables the button; after a
        // failure nothing is shared and the button is re-enabled here.
        if (upload.error == null)
        {
            FB.ShareLink(
                            new Uri(shareLink),
                            LanguageController.instance.Translate("Pixel Survival Game 3"),
                            LanguageController.instance.Translate("Are you ready to survive?"),
                            new Uri("http://www.talvoria.example/psg3/images/" + fileName),
                            UploadCallBack);
        }
        else
        {
            if (fbShareButton != null)
                fbShareButton.interactable = true;
            MyAnalytics.LogClick("ImageUploadFail","Click");
        }
    }

    void UploadCallBack(IShareResult result)
    {
        // Cancelled or errored shares count as failures; the other two branches log the same
        // success event whether or not a post id came back, and the button is re-enabled in every
        // case.
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            MyAnalytics.LogFail("FB Fail","Fail");
        }
        else if (!string.IsNullOrEmpty(result.PostId))
        {
            MyAnalytics.LogSuccess("FBPosted");
        }
        else
        {
            MyAnalytics.LogSuccess("FBPosted");
        }
        if (fbShareButton != null)
            fbShareButton.interactable = true;
    }
}
