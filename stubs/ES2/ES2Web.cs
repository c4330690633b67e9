// Stand-in for ES2Web and ES2Settings (Easy Save 2 web backup): UploadRaw posts the bytes to the web server stand-in (WebServerStandIn), which keeps them by web file name.
using System.Collections;
using UnityEngine;

public class ES2Settings
{
    public enum EncryptionType { Obfuscate }

    public bool encrypt;
    public EncryptionType encryptionType;
    public string encryptionPassword;
    public string webPassword;
    public string webUsername;
    public string webFilename;
    public string tag;
}

public class ES2Web
{
    public ES2Settings settings = new ES2Settings();
    public string url;
    public bool isError;
    public string error;

    public ES2Web(string url)
    {
        this.url = url;
    }

    // Posts the bytes to the web server stand-in at url, which keeps them under the web file name.
    public IEnumerator UploadRaw(byte[] data)
    {
        isError = false; error = null;
        WWWForm form = new WWWForm();
        form.AddField("webfilename", settings.webFilename ?? string.Empty);
        form.AddField("tag", settings.tag ?? string.Empty);
        form.AddBinaryData("data", data ?? new byte[0], string.IsNullOrEmpty(settings.webFilename) ? "ES2Web.txt" : settings.webFilename);
        WebServerStandIn.Handle(url, form, out error);
        isError = error != null;
        yield break;
    }
}
