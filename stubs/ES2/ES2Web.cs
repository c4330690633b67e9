// Stand-in for ES2Web and ES2Settings (Easy Save 2 web backup): talks to no server; UploadRaw stores the bytes under persistentDataPath/web/<webFilename>, Download reads them back, so backup and restore work offline.
using System.Collections;
using System.IO;
using UnityEngine;

public class ES2Settings
{
    public enum EncryptionType { AES128, Obfuscate }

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
    public bool isDone;
    public bool isError;
    public string error;
    public string errorCode;
    byte[] downloaded;

    public ES2Web(string url)
    {
        this.url = url;
    }

    public ES2Web(string url, ES2Settings settings)
    {
        this.url = url;
        if (settings != null) this.settings = settings;
    }

    string StorePath
    {
        get
        {
            string name = string.IsNullOrEmpty(settings.webFilename) ? "ES2Web.txt" : settings.webFilename;
            foreach (char c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
            return Path.Combine(Application.persistentDataPath, "web", name);
        }
    }

    public IEnumerator UploadRaw(byte[] data)
    {
        isDone = false; isError = false; error = null;
        string path = StorePath;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, data ?? new byte[0]);
        isDone = true;
        yield break;
    }

    public IEnumerator Download()
    {
        isDone = false; isError = false; error = null; downloaded = null;
        string path = StorePath;
        if (File.Exists(path))
            downloaded = File.ReadAllBytes(path);
        else
        {
            isError = true;
            error = "File does not exist on server.";
            errorCode = "05";
        }
        isDone = true;
        yield break;
    }

    public byte[] GetRaw() { return downloaded; }

    // Writes what Download fetched to a local ES2 file.
    public void SaveToFile(string path)
    {
        if (downloaded != null) ES2.SaveRaw(downloaded, path);
    }
}
