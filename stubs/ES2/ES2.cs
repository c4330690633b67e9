// Stand-in for Easy Save 2 (ES2): a working store; one JSON file per ES2 file (tag -> value, through Newtonsoft.Json) under Application.persistentDataPath; "?encrypt=...&password=..." is accepted and stored plain. Writes are kept in memory and flushed in the frame's EngineLoop.onUpdate, at EngineLoop.Reset, at process exit, or by ES2.Flush().
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class ES2
{
    public const string DefaultFile = "defaultFile.txt";

    class FileData
    {
        public Dictionary<string, JToken> tags = new Dictionary<string, JToken>();
        public bool exists, dirty, corrupt;
        public DateTime stamp;
        public long length;
    }

    static readonly Dictionary<string, FileData> files = new Dictionary<string, FileData>();
    static readonly JsonSerializer serializer = JsonSerializer.Create(ES2Json.Settings);

    static ES2()
    {
        AppDomain.CurrentDomain.ProcessExit += (s, e) => Flush();
        // An engine reset writes what is pending and forgets the cache.
        EngineLoop.onReset += () => { Flush(); files.Clear(); };
    }

    // ---- path handling ----

    internal static void Parse(string identifier, out string fullPath, out string tag)
    {
        identifier = identifier ?? "";
        tag = null;
        string file = identifier;
        string query = "";
        int q = identifier.IndexOf('?');
        if (q < 0) q = identifier.IndexOf('&');
        if (q >= 0)
        {
            file = identifier.Substring(0, q);
            query = identifier.Substring(q + 1);
        }
        // Only the tag key is read from the query; encrypt, password and any other keys are
        // skipped, so data saved with a password loads without one, unlike Easy Save 2, which
        // encrypts it and needs the same password to load it.
        foreach (string part in query.Split('&'))
        {
            int eq = part.IndexOf('=');
            if (eq > 0 && part.Substring(0, eq).Trim().ToLowerInvariant() == "tag")
                tag = part.Substring(eq + 1);
        }
        // A bare name (no extension, no folder) is a tag in the default file.
        if (q < 0 && file.IndexOf('.') < 0 && file.IndexOf('/') < 0 && file.IndexOf('\\') < 0)
        {
            tag = file;
            file = DefaultFile;
        }
        if (file.Length == 0) file = DefaultFile;
        fullPath = Path.GetFullPath(Path.IsPathRooted(file) ? file : Path.Combine(Application.persistentDataPath, file));
    }

    static FileData Get(string fullPath)
    {
        FileData fd;
        if (files.TryGetValue(fullPath, out fd) && fd.dirty)
            return fd;
        var fi = new FileInfo(fullPath);
        if (fd != null && fd.exists == fi.Exists && (!fi.Exists || (fi.LastWriteTimeUtc == fd.stamp && fi.Length == fd.length)))
            return fd;
        fd = new FileData();
        files[fullPath] = fd;
        if (fi.Exists)
        {
            fd.exists = true;
            fd.stamp = fi.LastWriteTimeUtc;
            fd.length = fi.Length;
            try
            {
                string text = File.ReadAllText(fullPath, Encoding.UTF8);
                if (text.Trim().Length > 0)
                {
                    var obj = JObject.Parse(text);
                    foreach (var p in obj.Properties())
                        fd.tags[p.Name] = p.Value;
                }
            }
            catch (Exception)
            {
                fd.corrupt = true;
            }
        }
        return fd;
    }

    static void MarkDirty(FileData fd)
    {
        fd.dirty = true;
        fd.exists = true;
        fd.corrupt = false;
        EngineLoop.onUpdate -= Flush;
        EngineLoop.onUpdate += Flush;
    }

    // Writes every pending file to disk.
    public static void Flush()
    {
        foreach (var kv in files)
        {
            FileData fd = kv.Value;
            if (!fd.dirty) continue;
            var obj = new JObject();
            foreach (var t in fd.tags) obj[t.Key] = t.Value;
            Directory.CreateDirectory(Path.GetDirectoryName(kv.Key));
            File.WriteAllText(kv.Key, obj.ToString(Formatting.None), new UTF8Encoding(false));
            var fi = new FileInfo(kv.Key);
            fd.stamp = fi.LastWriteTimeUtc;
            fd.length = fi.Length;
            fd.dirty = false;
        }
    }

    static void FlushFile(string fullPath)
    {
        FileData fd;
        if (files.TryGetValue(fullPath, out fd) && fd.dirty) Flush();
    }

    static JToken Read(string identifier)
    {
        string path, tag;
        Parse(identifier, out path, out tag);
        FileData fd = Get(path);
        if (!fd.exists)
            throw new FileNotFoundException("ES2: no file for " + identifier, path);
        if (fd.corrupt)
            throw new EndOfStreamException("ES2: data of " + identifier + " cannot be read");
        JToken token;
        if (!fd.tags.TryGetValue(tag ?? "", out token))
            throw new InvalidDataException("ES2: no tag '" + tag + "' in " + identifier);
        return token;
    }

    static T Convert<T>(JToken token, string identifier)
    {
        try
        {
            return token.ToObject<T>(serializer);
        }
        catch (Exception e) when (e is JsonException || e is ArgumentException || e is FormatException || e is InvalidCastException || e is OverflowException)
        {
            throw new EndOfStreamException("ES2: data of " + identifier + " is not a " + typeof(T).Name + " (" + e.Message + ")");
        }
    }

    // ---- API ----

    public static void Save<T>(T param, string identifier)
    {
        string path, tag;
        Parse(identifier, out path, out tag);
        FileData fd = Get(path);
        if (fd.corrupt) fd.tags.Clear();
        fd.tags[tag ?? ""] = param == null ? JValue.CreateNull() : JToken.FromObject(param, serializer);
        MarkDirty(fd);
    }

    public static void Save<T>(List<T> param, string identifier)
    {
        Save<List<T>>(param, identifier);
    }

    public static T Load<T>(string identifier)
    {
        return Convert<T>(Read(identifier), identifier);
    }

    public static T[] LoadArray<T>(string identifier)
    {
        return Convert<T[]>(Read(identifier), identifier);
    }

    public static List<T> LoadList<T>(string identifier)
    {
        return Convert<List<T>>(Read(identifier), identifier);
    }

    public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string identifier)
    {
        return Convert<Dictionary<TKey, TValue>>(Read(identifier), identifier);
    }

    // With a tag: whether the tag is in the file; without: whether the file exists.
    public static bool Exists(string identifier)
    {
        string path, tag;
        Parse(identifier, out path, out tag);
        FileData fd = Get(path);
        if (tag == null) return fd.exists;
        return fd.exists && !fd.corrupt && fd.tags.ContainsKey(tag);
    }

    // With a tag: removes that tag; without: deletes the file.
    public static void Delete(string identifier)
    {
        string path, tag;
        Parse(identifier, out path, out tag);
        if (tag == null)
        {
            files.Remove(path);
            if (File.Exists(path)) File.Delete(path);
            return;
        }
        FileData fd = Get(path);
        if (fd.exists && fd.tags.Remove(tag)) MarkDirty(fd);
    }

    // The whole file's bytes (empty when there is no file).
    public static byte[] LoadRaw(string identifier)
    {
        string path, tag;
        Parse(identifier, out path, out tag);
        FlushFile(path);
        return File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
    }

    // Replaces the whole file with the bytes.
    public static void SaveRaw(byte[] bytes, string identifier)
    {
        string path, tag;
        Parse(identifier, out path, out tag);
        files.Remove(path);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes ?? new byte[0]);
    }
}
