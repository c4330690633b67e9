/*
 * Checks cloud saving, cloud restore, server backups, score posting and analytics flags. Each test
 * drives sessions from ShopTests.Start and compares files under Application.persistentDataPath
 * byte for byte. Saved builds those paths, and CloudSaves counts the logged "Cloud
 * Cloud=CloudSaved" events, which is how the once-a-minute limit is measured. Two tests use a new
 * temp folder so a later start in that folder sees what an earlier one left.
 */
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

    static int CloudSaves()
    {
        return Analytics.Events.Count(e => e == "Cloud Cloud=CloudSaved");
    }

    [Fact]
    public void SignedInFromOptionsASaveGoesToTheCloudAtMostOnceAMinute()
    {
        Session s = ShopTests.Start().Do("click MainMenu.Options", "click Options.GoogleSignin");
        Assert.True(s.scene.Named("Options.ClearCloud")[0].activeSelf);
        Assert.Equal("local-player", SocialController.instance.SavedGoogleId);

        // save ends the game through the menu, and play loads slot 1 again. The first round logs 2
        // cloud-save events and copies d.es unchanged to playgames/slot1.
        string[] save = { "click Hud.Menu", "click Menu.ReturnToMenu", "click Confirm.Yes", "wait 1" }, play = { "click MainMenu.Play", "click CharacterSelect.Slot1", "wait 2" };
        s.Do("click Options.Close").NewGame().Do(save);
        Assert.Equal(2, CloudSaves());
        Assert.Equal(File.ReadAllBytes(Saved("d.es")), File.ReadAllBytes(Saved("playgames/slot1")));
        // A second round at once adds no events. After "wait 60", the next round adds two more (2
        // → 4).
        s.Do(play).Do(save);
        Assert.Equal(2, CloudSaves());
        s.Do("wait 60").Do(play).Do(save);
        Assert.Equal(4, CloudSaves());
    }

    [Fact]
    public void ANewInstallRestoresTheSlotFromTheCloudWhenSignedIn()
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
        ShopTests.Start(folder).NewGame().Do("click Hud.Menu", "click Menu.ReturnToMenu", "click Confirm.Yes", "wait 1");
        byte[] slot = File.ReadAllBytes(Saved("d.es"));
        // Directory.GetFiles lists only files directly in the folder, so its subfolders and their
        // files are kept while the top-level files go.
        foreach (string file in Directory.GetFiles(folder))
        {
            File.Delete(file);
        }

        // The next start in the same folder gets 1.5 seconds to bring d.es back. It must equal the
        // deleted bytes and load the same character name.
        Session s = ShopTests.Start(folder).Do("wait 1.5");
        Assert.Equal(slot, File.ReadAllBytes(Saved("d.es")));
        s.Do("click MainMenu.Play", "click CharacterSelect.Slot1", "wait 2");
        Assert.Equal("Ayla", s.Game.charCreator.CharName);
    }

    [Fact]
    public void SaveFilesAreBackedUpOnLobbyConnectAndInFull()
    {
        Session s = ShopTests.Start().NewGame().Do("click Hud.Menu", "click Menu.ReturnToMenu", "click Confirm.Yes", "wait 1");
        // After the account id is set, the lobby connect backs raw.es and psg3.es up under the
        // lower-cased id plus _S1 and _SG.
        s.Game.multiplayer.ValidateAccountId("Ayla");
        s.Do("wait 1");
        ES2.Flush();
        s.Game.networkController.Multiplayer();
        s.Do("wait 1");
        string backup = Saved(Path.Combine("webserver", "backup"));
        Assert.Equal(File.ReadAllBytes(Saved("raw.es")), File.ReadAllBytes(Path.Combine(backup, "ayla_S1")));
        Assert.Equal(File.ReadAllBytes(Saved("psg3.es")), File.ReadAllBytes(Path.Combine(backup, "ayla_SG")));

        // SaveFullData(-1) backs up the full save of each existing slot: d.es becomes _S1F, and
        // there is no _S2F because only slot 1 was played.
        SaveController.instance.SaveFullData(-1);
        s.Do("wait 1");
        Assert.Equal(File.ReadAllBytes(Saved("d.es")), File.ReadAllBytes(Path.Combine(backup, "ayla_S1F")));
        Assert.False(File.Exists(Path.Combine(backup, "ayla_S2F")), "only the slots that exist");
    }

    [Fact]
    public void ADeathPostsBothScoresAndItsScreenshotIsSharedOnFacebook()
    {
        Session s = ShopTests.Start().NewGame();
        // The death must write both leaderboard files, which read back to back give "11", and save
        // screenshot.png with the same bytes as TakeScreenShot's ImageData.
        s.Game.player.TakeDamage(1000, null);
        s.Do("wait 3");
        Assert.True(s.Game.hud.ui_Gameover.Active);
        Assert.Equal("11", File.ReadAllText(Saved("playgames/YOUR_LEVEL_LEADERBOARD_ID")) + File.ReadAllText(Saved("playgames/YOUR_NIGHTS_LEADERBOARD_ID")));
        byte[] png = File.ReadAllBytes(Saved("screenshot.png"));
        Assert.Equal(png, TakeScreenShot.instance.ImageData);

        s.Do("click Gameover.PostFacebook", "wait 0.2", "click Gameover.Share");
        // Single throws unless the uploads folder holds exactly one file, and that file must be
        // the screenshot.
        string upload = Directory.GetFiles(Saved(Path.Combine("webserver", "uploads"))).Single();
        Assert.Equal(png, File.ReadAllBytes(upload));
        Assert.Contains("Success Success=FBPosted", Analytics.Events);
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
        // With the flag set, the logged event carries "ConfirmedHack=125 3D". Every click is
        // logged with a HACK_ prefix, so no event starts with plain "Click".
        Assert.True(FController.Instance.Hacker);
        Assert.Contains("HACK_ConfirmedHack ConfirmedHack=125 3D", Analytics.Events);
        Assert.Contains("HACK_Click Click=LevelScores", Analytics.Events);
        Assert.DoesNotContain(Analytics.Events, e => e.StartsWith("Click"));
    }
}
