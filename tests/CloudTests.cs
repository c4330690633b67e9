using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

public class CloudTests
{
    static string Saved(string file)
    {
        return Path.Combine(Application.persistentDataPath, file);
    }

    [Fact]
    public void SignInFromOptionsFindsNobodySoNothingGoesToTheCloud()
    {
        Session s = ShopTests.Start();
        s.Do("click MainMenu.Options", "click Options.GoogleSignin", "click Options.LevelScores", "wait 1");
        Assert.False(Social.localUser.authenticated);
        Assert.Equal("", SocialController.instance.SavedGoogleId);
        Assert.False(s.scene.Named("Options.ClearCloud")[0].activeSelf, "clearing the cloud needs a sign-in");
        Assert.Contains("Click Click=Scores", Analytics.Events);

        s.Do("click Options.Close").NewGame().Do("click Hud.Menu", "click Menu.ReturnToMenu", "click Confirm.Yes", "wait 1");
        Assert.True(File.Exists(Saved("d.es")));
        Assert.True((bool)Host.Scene.Get(SaveController.instance, "canSave"), "no cloud save, so the minute's throttle is not started");
    }

    [Fact]
    public void RestoreWithNobodySignedInFindsNoSlotAndEndsAtOnce()
    {
        Session s = ShopTests.Start();
        int done = 0;
        SaveController.instance.doneLoadingFromCloud += () => done++;
        SaveController.instance.LoadSaveMetaDataAndRestore();
        s.Do("wait 1");
        Assert.Equal(1, done);
        Assert.False(File.Exists(Saved("d.es")) || File.Exists(Saved("tmp.es")));
        Assert.Equal(0, s.Game.diamond.Count);
    }

    [Fact]
    public void SaveFilesAreBackedUpOnLobbyConnectAndInFull()
    {
        Session s = ShopTests.Start().NewGame().Do("click Hud.Menu", "click Menu.ReturnToMenu", "click Confirm.Yes", "wait 1");
        s.Game.multiplayer.ValidateAccountId("Ayla");
        s.Do("wait 1");
        ES2.Flush();
        s.Game.networkController.Multiplayer();
        s.Do("wait 1");
        string backup = Saved(Path.Combine("webserver", "backup"));
        Assert.Equal(File.ReadAllBytes(Saved("raw.es")), File.ReadAllBytes(Path.Combine(backup, "ayla_S1")));
        Assert.Equal(File.ReadAllBytes(Saved("psg3.es")), File.ReadAllBytes(Path.Combine(backup, "ayla_SG")));

        SaveController.instance.SaveFullData(-1);
        s.Do("wait 1");
        Assert.Equal(File.ReadAllBytes(Saved("d.es")), File.ReadAllBytes(Path.Combine(backup, "ayla_S1F")));
        Assert.False(File.Exists(Path.Combine(backup, "ayla_S2F")), "only the slots that exist");
    }

    [Fact]
    public void DeathScreenshotIsWrittenAndSharedThroughTheFacebookStandIn()
    {
        Session s = ShopTests.Start().NewGame();
        s.Game.player.TakeDamage(1000, null);
        s.Do("wait 3");
        Assert.True(s.Game.hud.ui_Gameover.Active);
        byte[] png = File.ReadAllBytes(Saved("screenshot.png"));
        Assert.Equal(png, TakeScreenShot.instance.ImageData);

        s.Do("click Gameover.PostFacebook", "wait 0.2", "click Gameover.Share");
        string upload = Directory.GetFiles(Saved(Path.Combine("webserver", "uploads"))).Single();
        Assert.Equal(png, File.ReadAllBytes(upload));
        Assert.Contains("Fail Fail=FB Fail", Analytics.Events);
        Assert.True(SocialController.instance.fbShareButton.interactable);
        Assert.Contains("Click Click=ShareByMsg", Analytics.Events);
    }

    [Fact]
    public void AYoungProfileThatSpentManyGemsWithoutBuyingIsFlaggedInAnalytics()
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
        ShopTests.Start(folder);
        ES2.Save(126, Definitions.kSavePath_g + "&tag=idus");
        Session s = ShopTests.Start(folder).Do("click MainMenu.Options", "click Options.LevelScores");
        Assert.True(FController.Instance.Hacker);
        Assert.Contains("HACK_ConfirmedHack ConfirmedHack=125 3D", Analytics.Events);
        Assert.Contains("HACK_Click Click=LevelScores", Analytics.Events);
        Assert.DoesNotContain(Analytics.Events, e => e.StartsWith("Click"));
    }
}
