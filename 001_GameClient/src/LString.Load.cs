/*
 * Loads a localized text table by name; each method loads one fixed table through
 * LocalizedDict.Load.
 */
using UnityEngine;

public static partial class LString
{
    //PellatiaText就是言情的多国语言
    public static void Load_PellatiaText()
    {
        LocalizedDict.Load("PellatiaText");
    }

    //ScriptText就是血清的多国语言
    public static void Load_ScriptText()
    {
        LocalizedDict.Load("ScriptText");
    }

    //UIPrefabText
    public static void Load_UIPrefabText()
    {
        LocalizedDict.Load("UIPrefabText");
    }
}
