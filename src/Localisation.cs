using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts of the loaded language, read from Resources/Localisation/&lt;language&gt;: one
/// "key=text" a line, lines starting with # being comments.
/// </summary>
public static class Localisation
{
    static Dictionary<string, string> texts = new Dictionary<string, string>();

    /// <summary>
    /// Set by the language's "font/fallback" line: true where the standard fonts lack its glyphs.
    /// </summary>
    public static bool RequiresFallbackFont { get; private set; }

    /// <summary>
    /// False, keeping the loaded language, where the language has no file.
    /// </summary>
    public static bool LoadLanguage(string language)
    {
        TextAsset file = Resources.Load("Localisation/" + language) as TextAsset;
        if (file == null)
        {
            return false;
        }

        Dictionary<string, string> loaded = new Dictionary<string, string>();
        foreach (string line in file.text.Split('\n'))
        {
            int equals = line.IndexOf('=');
            if (!line.StartsWith("#") && equals > 0)
            {
                loaded[line.Substring(0, equals)] = line.Substring(equals + 1).TrimEnd('\r');
            }
        }
        texts = loaded;
        RequiresFallbackFont = GetLocaText("font/fallback") == "true";
        return true;
    }

    /// <summary>
    /// The key itself where the language lacks it; each placeholder's Name in the text is
    /// replaced by its Value.
    /// </summary>
    public static string GetLocaText(string key, params Placeholder[] placeholders)
    {
        string text;
        if (!texts.TryGetValue(key, out text))
        {
            return key;
        }
        foreach (Placeholder placeholder in placeholders)
        {
            text = text.Replace(placeholder.Name, placeholder.Value);
        }
        return text;
    }
}
