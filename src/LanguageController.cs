/*
 * Builds one lookup table lazily on the first Translate and drops it on SwitchLanguage, so the
 * next call rebuilds it for the new language. The chosen language index is stored in PlayerPrefs
 * under "lang" and clamped to the configured list in Awake.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Translates keys into the current language's text. English is built from the string constants of
/// Translations (by field name and by text); another language reads "English text = translation"
/// lines from StreamingAssets/NAME.txt. A key without a translation is returned as it is.
/// </summary>
public class LanguageController : MonoBehaviour {

    private static LanguageController _instance;

    public static LanguageController instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<LanguageController>();
                if (_instance == null) {
                    _instance = new GameObject("LanguageController").AddComponent<LanguageController>();
                }
            }
            return _instance;
        }
    }

    [SerializeField]
    private string[] languages = { "English", "German" };
    private int current;
    private Dictionary<string, string> table;

    void Awake() {
        if (_instance == null) {
            _instance = this;
        }
        current = Mathf.Clamp(PlayerPrefs.GetInt("lang", 0), 0, languages.Length - 1);
    }

    void BuildTable() {
        table = new Dictionary<string, string>();
        if (current > 0) {
            // Index 0 reads no file. In the other files, lines without " = ", or with nothing
            // before it, are skipped, and a repeated key keeps its last translation.
            foreach (string line in File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, languages[current] + ".txt"))) {
                int at = line.IndexOf(" = ");
                if (at > 0) {
                    table[line.Substring(0, at)] = line.Substring(at + 3);
                }
            }
        }
        foreach (FieldInfo field in typeof(Translations).GetFields(BindingFlags.Public | BindingFlags.Static)) {
            if (field.FieldType != typeof(string)) {
                continue;
            }
            string text = (string)field.GetValue(null);
            if (text == null) {
                continue;
            }
            // TryAdd keeps a translation read from the file and fills in the English text as its
            // own translation only when none was given. The field name then maps to the same
            // result. For example, a constant kHello holding "Hello" with the line "Hello = Hallo"
            // maps both "Hello" and "kHello" to "Hallo".
            table.TryAdd(text, text);
            table[field.Name] = table[text];
        }
    }

    public string Translate(string key) {
        if (string.IsNullOrEmpty(key)) {
            return string.Empty;
        }
        if (table == null) {
            BuildTable();
        }
        string text;
        // Unknown keys come back unchanged, and null or empty keys give an empty string.
        return table.TryGetValue(key, out text) ? text : key;
    }

    public string CurrentLanguage {
        get { return languages[current]; }
    }

    public void SwitchLanguage() {
        // Cycles through the list, wrapping from the last language back to the first.
        current = (current + 1) % languages.Length;
        PlayerPrefs.SetInt("lang", current);
        table = null;
    }
}
