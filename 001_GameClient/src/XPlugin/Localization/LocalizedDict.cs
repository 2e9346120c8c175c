using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Localization;
using LiteDB = XPlugin.Data.JsonLiteDB.JsonLiteDB;

/// <summary>
/// The texts of the current language, key to text, gathered from the language tables that
/// LString names ("ScriptText", "UIPrefabText", "PellatiaText").
/// A table is the text asset "Assets/_Client/sources/Localization/&lt;Table&gt;.json" (read from
/// Resources, else from a loaded bundle: localize_data). It holds one JsonLiteDB table under
/// its own name: a header row "Key" plus one column per language, named as LanguageEnum
/// ("en", "zh", "zht", "jp", ...), then one row per key:
/// <code>{"ScriptText": [["Key", "en", "zh"], ["CommonTip_Offline", "Offline", "网络已断开"]]}</code>
/// Load takes the current language's column; an empty cell falls back to the "en" column, and a
/// key still without text is left out, so it shows as the key itself (LocalizedUtil).
/// </summary>
public class LocalizedDict
{
    public const string TableRoot = "Assets/_Client/sources/Localization/";

    private static LocalizedDict ins;

    public static LocalizedDict Ins => ins ?? (ins = new LocalizedDict());

    public readonly Dictionary<string, string> Dict = new Dictionary<string, string>();

    public static void Load(string table)
    {
        var asset = LoadAsset(TableRoot + table);
        if (asset == null)
        {
            Debug.LogError("[LocalizedDict] 未找到多语言表: " + table);
            return;
        }

        var db = new LiteDB().Load(JObject.Parse(asset.text));
        Ins.AddTable(db[table], Localization.Language.ToString());
    }

    private static TextAsset LoadAsset(string path)
    {
        var asset = Resources.Load<TextAsset>(path);
        if (asset != null)
            return asset;
        foreach (var bundle in AssetBundle.GetAllLoadedAssetBundles())
        {
            asset = bundle != null ? bundle.LoadAsset<TextAsset>(path + ".json") : null;
            if (asset != null)
                return asset;
        }

        return null;
    }

    /// <summary>
    /// Adds the rows of a language table in the given language, replacing texts of the same key.
    /// </summary>
    public void AddTable(LiteDB.Table table, string language)
    {
        var reader = table.GetReader();
        while (reader.Read())
        {
            string key = reader["Key"].OptString();
            if (string.IsNullOrEmpty(key))
                continue;
            string text = reader[language].OptString();
            if (string.IsNullOrEmpty(text))
                text = reader[LanguageEnum.en.ToString()].OptString();
            if (!string.IsNullOrEmpty(text))
                Dict[key] = text;
        }
    }

    public static void UnLoad()
    {
        Ins.Dict.Clear();
    }

    /// <summary>
    /// The text of key in the current language, or key itself when there is none.
    /// </summary>
    public static string Localized(string key)
    {
        if (key != null && Ins.Dict.TryGetValue(key, out var text))
            return text;
        return key;
    }
}
