/*
 * Fetches a comma-separated status record from a web endpoint, retrying every five seconds until
 * one parses, and exposes its fields through static read-only properties that other code reads
 * without a reference. Awake clears the update flag, starts the Check coroutine and then calls
 * Load. The coroutine runs only up to its web request before Load restores the last saved version,
 * update flag and singleplayer block, so a later successful response overwrites them. A successful
 * parse calls SaveSettings, which persists those fields plus a marker that Load turns into
 * validated on the next start.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;

public class ServerController : MonoBehaviour {

    /// <summary>
    /// Unix timestamp; SpinController converts it to a DateTime to compare with the local clock.
    /// </summary>
    private static ObscuredDouble TS; // server timestamp
    private static ObscuredBool UPDATED; // has the controller done getting info from the server
    private static ObscuredFloat SERVERVER; // server's latest version number
    private static ObscuredBool NEEDUPDATE; // should this version of game be updated or not
    private static ObscuredBool validated; // the first time player started the internet to get these data and validated
    private static ObscuredBool BLOCKSINGLEGOOGLE; // non-googleplay would be blocked from singleplayer
    /// <summary>
    /// SaveSettings does not persist this, so it stays empty after each launch until a response
    /// parses.
    /// </summary>
    private static ObscuredString MYIP = string.Empty; // current ip
    public ObscuredString url = "https://www.talvoria.example/app/check.php?a=psg3";
    /// <summary>
    /// One instance is reused for every retry delay in Check.
    /// </summary>
    private WaitForSeconds retry = new WaitForSeconds(5);

    // GETTERS
    public static double Timestamp {
        get { return TS; }
    }
    public static bool IsUpdated {
        get {
            return UPDATED;
        }
    }
    public static string IP {
        get { return MYIP; }
    }
    public static bool ServerChecked {
        // UPDATED is only set by a response parsed in this session, while validated can already be
        // true from an earlier session's saved marker.
        get { return validated && UPDATED; }
    }
    public static bool BlockNoGoogleSingle {
        get { return BLOCKSINGLEGOOGLE; }
    }
    public static bool ForceUpdate {
        get { return NEEDUPDATE; }
    }
    public static float ServerVersion {
        get { return SERVERVER; }
    }
    public static bool Validated {
        get { return validated; }
    }

    void Load() {
        // Only the marker's existence matters; SaveSettings always writes true there, so any
        // earlier successful check counts as validated.
        if (ES2.Exists(Definitions.kSavePath_g + "&tag=vvdv")) {
            validated = true;
        }
        else {
            validated = false;
        }
        // A value that was never saved is not loaded, and the static keeps what it already holds.
        if (ES2.Exists(Definitions.kSavePath_g + "&tag=dddd")) {
            SERVERVER = ES2.Load<float>(Definitions.kSavePath_g + "&tag=dddd");
        }
        if (ES2.Exists(Definitions.kSavePath_g + "&tag=dddc")) {
            NEEDUPDATE = ES2.Load<bool>(Definitions.kSavePath_g + "&tag=dddc");
        }
        if (ES2.Exists(Definitions.kSavePath_g + "&tag=nongb")) {
            BLOCKSINGLEGOOGLE = ES2.Load<bool>(Definitions.kSavePath_g + "&tag=nongb");
        }
    }

    void Awake() {
        UPDATED = false;
        // Fixed starting value so Timestamp has something before the server answers; a parsed
        // response replaces it.
        TS = 1487456998;
        StartCoroutine(Check());
        Load();
    }
    IEnumerator Check() {
        string myUrl = url;
        // Every non-Android platform gets a suffix appended to the query string.
        if(Application.platform != RuntimePlatform.Android) {
            myUrl += "ios";
        }
        WWW hs_get = new WWW(myUrl);
        yield return hs_get;
        // A network error, an empty body and a malformed body all take the same path: wait five
        // seconds and start a fresh Check, so retries go on until a response parses.
        if (hs_get.error != null) {
            yield return retry;
            StartCoroutine(Check());
        }
        else if (hs_get.text.Length <= 0 || hs_get.text == string.Empty) {
            yield return retry;
            StartCoroutine(Check());
        }
        else {
            // Expected fields in order: timestamp, version, update flag, IP, singleplayer block
            // flag; fields past the fifth are ignored. The version is parsed with the invariant
            // culture, so "1.5" reads the same under any device locale.
            string[] rows = hs_get.text.Split(","[0]);
            int serverTs;
            float serverVer;
            int needUpdate;
            int blockSingle;
            if (rows.Length < 5
                || !int.TryParse(rows[0], out serverTs)
                || !float.TryParse(rows[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out serverVer)
                || !int.TryParse(rows[2], out needUpdate)
                || !int.TryParse(rows[4], out blockSingle)) {
                yield return retry;
                StartCoroutine(Check());
            }
            else {
                TS = serverTs;
                SERVERVER = serverVer;
                // Only exactly 1 counts as true; 0, 2 or any other number gives false.
                NEEDUPDATE = needUpdate == 1;
                // The IP field is stored as text without any parsing.
                MYIP = rows[3];
                BLOCKSINGLEGOOGLE = blockSingle == 1;
                UPDATED = true;
                validated = true;
                // Runs only after every field has been assigned, so the saved values come from the
                // same response.
                SaveSettings();
            }
        }
    }

    void SaveSettings() {
        ES2.Save(SERVERVER, Definitions.kSavePath_g + "&tag=dddd");
        ES2.Save(NEEDUPDATE, Definitions.kSavePath_g + "&tag=dddc");
        ES2.Save(true, Definitions.kSavePath_g + "&tag=vvdv");
        ES2.Save(BLOCKSINGLEGOOGLE, Definitions.kSavePath_g + "&tag=nongb");
    }
}
