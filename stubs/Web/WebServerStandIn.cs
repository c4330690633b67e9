// Stand-in for the game's web server (not Unity API): answers WWW requests in-process by URL path ending; its state is a JSON file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

public static class WebServerStandIn
{
    /// <summary>The latest game version the server check announces (the build's own, so no update is forced).</summary>
    public static string LatestVersion = "0.67";
    /// <summary>The client's address as the in-process server sees it.</summary>
    public static string ClientAddress = "127.0.0.1";

    private class Account
    {
        public string uid;
        public string guid;
    }

    private class State
    {
        public int nextUid = 100001;
        public Dictionary<string, Account> accounts = new Dictionary<string, Account>();
    }

    private static string Folder { get { return Path.Combine(Application.persistentDataPath, "webserver"); } }
    private static string StatePath { get { return Path.Combine(Folder, "state.json"); } }

    /// <summary>Answers one request: the reply body, or null with an error text like a failed request.</summary>
    public static byte[] Handle(string url, WWWForm form, out string error)
    {
        error = null;
        string path = url ?? string.Empty;
        int q = path.IndexOf('?');
        if (q >= 0) path = path.Substring(0, q);
        Dictionary<string, string> fields = form != null ? new Dictionary<string, string>(form.fields) : new Dictionary<string, string>();

        string reply;
        if (EndsWith(path, "check.php")) reply = ServerCheck();
        else if (EndsWith(path, "createaid.php")) reply = CreateAccountId(fields);
        else if (EndsWith(path, "PSG3Restored.php")) reply = "1"; // a restore notice: the game ignores the reply
        else if (EndsWith(path, "psg3validation.php")) reply = "0"; // a purchase report: never approved
        else if (EndsWith(path, "imageUpload.php")) reply = ImageUpload(form, out error);
        else if (EndsWith(path, "PSG3V.php")) reply = SaveBackup(form, out error);
        else
        {
            error = "404 Not Found";
            reply = null;
        }
        return reply == null ? null : Encoding.UTF8.GetBytes(reply);
    }

    private static bool EndsWith(string path, string end)
    {
        return path.EndsWith("/" + end, StringComparison.OrdinalIgnoreCase) || string.Equals(path, end, StringComparison.OrdinalIgnoreCase);
    }

    private static string Field(Dictionary<string, string> fields, string name)
    {
        string v;
        return fields.TryGetValue(name, out v) && v != null ? v : string.Empty;
    }

    // "timestamp,latest version,force update 0/1,client ip,block non-Google single player 0/1". The timestamp reads a day
    // and a half ahead of UTC: the ad chest and the gift wheel (TimeHacker) take a server time 1 to 2 days ahead of the
    // device's clock as the sign of an untouched clock.
    private static string ServerCheck()
    {
        long ts = DateTimeOffset.UtcNow.AddHours(36).ToUnixTimeSeconds();
        return ts.ToString(CultureInfo.InvariantCulture) + "," + LatestVersion + ",0," + ClientAddress + ",0";
    }

    // The UID (a short number) when the name is free or already this client's, "0" when someone else holds it.
    private static string CreateAccountId(Dictionary<string, string> fields)
    {
        string aid = Field(fields, "aid").Trim().ToLowerInvariant();
        string uid = Field(fields, "uid");
        string guid = Field(fields, "guid");
        if (aid.Length == 0) return "0";

        State state = Load();
        Account account;
        if (state.accounts.TryGetValue(aid, out account))
        {
            bool same = (guid.Length > 0 && account.guid == guid) || (uid.Length > 0 && account.uid == uid);
            return same ? account.uid : "0";
        }

        bool known = false;
        foreach (Account a in state.accounts.Values) if (uid.Length > 0 && a.uid == uid) known = true;
        account = new Account { uid = known ? uid : (state.nextUid++).ToString(CultureInfo.InvariantCulture), guid = guid };
        state.accounts[aid] = account;
        Save(state);
        return account.uid;
    }

    // Stores the uploaded "image" file under webserver/uploads/ by its file name.
    private static string ImageUpload(WWWForm form, out string error)
    {
        error = null;
        KeyValuePair<string, byte[]> file;
        if (form == null || !form.files.TryGetValue("image", out file) || file.Value.Length == 0)
        {
            error = "400 Bad Request";
            return null;
        }
        string dir = Path.Combine(Folder, "uploads");
        Directory.CreateDirectory(dir);
        string name = Path.GetFileName(file.Key);
        File.WriteAllBytes(Path.Combine(dir, name.Length > 0 ? name : "image.png"), file.Value);
        return "1";
    }

    // ES2Web's upload of a save file: the "data" file kept under webserver/backup/ by its web file name.
    private static string SaveBackup(WWWForm form, out string error)
    {
        error = null;
        KeyValuePair<string, byte[]> file;
        if (form == null || !form.files.TryGetValue("data", out file))
        {
            error = "400 Bad Request";
            return null;
        }
        string dir = Path.Combine(Folder, "backup");
        Directory.CreateDirectory(dir);
        File.WriteAllBytes(Path.Combine(dir, Path.GetFileName(file.Key)), file.Value);
        return "1";
    }

    private static State Load()
    {
        try
        {
            if (File.Exists(StatePath)) return JsonConvert.DeserializeObject<State>(File.ReadAllText(StatePath)) ?? new State();
        }
        catch (Exception e)
        {
            Debug.LogWarning("WebServerStandIn: state unreadable, starting fresh: " + e.Message);
        }
        return new State();
    }

    private static void Save(State state)
    {
        Directory.CreateDirectory(Folder);
        File.WriteAllText(StatePath, JsonConvert.SerializeObject(state, Formatting.Indented));
    }
}
