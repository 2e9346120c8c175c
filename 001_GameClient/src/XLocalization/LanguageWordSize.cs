/*
 * Serializable pair of a language and an int word size, editable in Unity's Inspector.
 */
using XPlugin.Localization;
using System;

namespace XLocalization
{
    [Serializable]
    public struct LanguageWordSize
    {
        public LanguageEnum _languageEnum;
        public int wordSize;
    }
}
