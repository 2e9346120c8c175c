namespace XTable
{
    /// <summary>
    /// Localisation keys of the guild help texts (looked up with LocalizedUtil.T); each key is its
    /// own name.
    /// </summary>
    public static class TextData
    {
        public const string Guild_YouCanUse = "Guild_YouCanUse";
        public const string Guild_YourRequestIs = "Guild_YourRequestIs";
        public const string Guild_SpeedUpBuild = "Guild_SpeedUpBuild";
        public const string Guild_HelpMe = "Guild_HelpMe";
        public const string Guild_YouCanHelpTimes = "Guild_YouCanHelpTimes";
        public const string Guild_NotHaveHelpItem = "Guild_NotHaveHelpItem";
        public const string Guild_CrpAlmostRipe = "Guild_CrpAlmostRipe";
        public const string Guild_NotHaveDonateTime = "Guild_NotHaveDonateTime";
        public const string Guild_SpeedUp = "Guild_SpeedUp";
        public const string Guild_HelpOthers = "Guild_HelpOthers";
    }
}
