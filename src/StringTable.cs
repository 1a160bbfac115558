using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Localized texts, one table per language, read on first use from Resources/Localization/. Each
/// file is what DialogueDownloader writes: {"KEY":"text","KEY":"text"} on one line, with quotes and
/// tabs inside the text left unescaped.
/// </summary>
public static class StringTable
{
    private const string FOLDER = "Localization/";

    private static readonly Dictionary<Languages, string> languagesFiles = new Dictionary<Languages, string>
    {
        { Languages.PORTUGUESE, "pt_br" },
        { Languages.ENGLISH, "en_us" },
    };

    private const string ENTRY_SEPARATOR = "\",\"";
    private const string KEY_VALUE_SEPARATOR = "\":\"";

    private static Dictionary<Languages, Dictionary<string, string>> tables;
    private static Languages[] loadedLanguages;

    // New saves start in English, so the texts shown before the save is read are English too.
    private static Languages currentLanguage = Languages.ENGLISH;

    public static string GetText(string key)
    {
        return GetText(key, currentLanguage);
    }

    /// <summary>
    /// A missing key, or a language whose file did not load, gives TEXT_NOT_FOUND. DialogueManager
    /// reads NAME_1, NAME_2, ... until it gets that value.
    /// </summary>
    public static string GetText(string key, Languages lang)
    {
        LoadIfNeeded();

        Dictionary<string, string> table;
        string text;
        if (key != null && tables.TryGetValue(lang, out table) && table.TryGetValue(key, out text))
        {
            return text;
        }
        return TetragonConstants.TextConstants.TEXT_NOT_FOUND;
    }

    /// <summary>
    /// Languages whose file loaded, in enum order, so index i is (Languages)i as OptionsController's
    /// carousel expects.
    /// </summary>
    public static Languages[] GetLoadedLanguages()
    {
        LoadIfNeeded();
        return (Languages[])loadedLanguages.Clone();
    }

    /// <summary>
    /// Raises LanguageEvent.LANGUAGE_CHANGED, with the new language as argument, when the language
    /// changes. forceReload reads the files from Resources again and raises the event even when the
    /// language stays the same.
    /// </summary>
    public static void SetLanguage(Languages language, bool forceReload)
    {
        if (forceReload)
        {
            tables = null;
        }
        LoadIfNeeded();

        bool changed = language != currentLanguage;
        currentLanguage = language;

        if (changed || forceReload)
        {
            GameEventManager.Instance.DispatchEvent(LanguageEvent.LANGUAGE_CHANGED, language);
        }
    }

    private static void LoadIfNeeded()
    {
        if (tables != null)
        {
            return;
        }

        Dictionary<Languages, Dictionary<string, string>> newTables = new Dictionary<Languages, Dictionary<string, string>>();
        List<Languages> newLoadedLanguages = new List<Languages>();

        foreach (Languages language in Enum.GetValues(typeof(Languages)))
        {
            string fileName;
            if (!languagesFiles.TryGetValue(language, out fileName))
            {
                continue;
            }

            TextAsset file = Resources.Load<TextAsset>(FOLDER + fileName);
            if (file == null)
            {
                Debug.LogWarning("StringTable: no localization file at " + FOLDER + fileName);
                continue;
            }

            newTables[language] = Parse(file.text);
            newLoadedLanguages.Add(language);
        }

        newLoadedLanguages.Sort();
        loadedLanguages = newLoadedLanguages.ToArray();
        tables = newTables;
    }

    /// <summary>
    /// Reads {"KEY":"text",...}. Texts are taken as written, with no unescaping. A piece with no
    /// ":" belongs to the text before it, so a text may hold "," and still load whole. A file with
    /// no rows ("}") gives an empty table.
    /// </summary>
    private static Dictionary<string, string> Parse(string content)
    {
        Dictionary<string, string> table = new Dictionary<string, string>();
        if (string.IsNullOrEmpty(content))
        {
            return table;
        }

        string body = content.Trim().TrimStart('\uFEFF');
        if (body.StartsWith("{"))
        {
            body = body.Substring(1);
        }
        if (body.EndsWith("}"))
        {
            body = body.Substring(0, body.Length - 1);
        }
        if (body.StartsWith("\""))
        {
            body = body.Substring(1);
        }
        if (body.EndsWith("\""))
        {
            body = body.Substring(0, body.Length - 1);
        }
        if (body.Length == 0)
        {
            return table;
        }

        string lastKey = null;
        string[] pieces = body.Split(new string[] { ENTRY_SEPARATOR }, StringSplitOptions.None);
        for (int i = 0; i < pieces.Length; i++)
        {
            int separator = pieces[i].IndexOf(KEY_VALUE_SEPARATOR, StringComparison.Ordinal);
            if (separator < 0)
            {
                if (lastKey != null)
                {
                    table[lastKey] += ENTRY_SEPARATOR + pieces[i];
                }
                continue;
            }

            lastKey = pieces[i].Substring(0, separator);
            table[lastKey] = pieces[i].Substring(separator + KEY_VALUE_SEPARATOR.Length);
        }
        return table;
    }
}
