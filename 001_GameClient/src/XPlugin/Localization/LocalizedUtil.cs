using System;

/// <summary>
/// Looks texts up in LocalizedDict: LocalizedUtil.T("Key") or "Key".T(). A key with no text
/// shows as the key itself. With arguments, the text is a format string ({0}, {1}...); a text
/// whose placeholders do not fit the arguments is shown unformatted.
/// </summary>
public static class LocalizedUtil
{
    public static string T(this string key, params object[] args)
    {
        string text = LocalizedDict.Localized(key);
        if (args == null || args.Length == 0 || text == null)
            return text;
        try
        {
            return string.Format(text, args);
        }
        catch (FormatException)
        {
            return text;
        }
    }

    public static string ToLocalized(string key)
    {
        return LocalizedDict.Localized(key);
    }
}
