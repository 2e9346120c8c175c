namespace GameClient
{
    /// <summary>
    /// Guide numbers as GuideModule indexes them (GuideN is index N - 1): NowGuidingBigStep,
    /// NowGuidingSmallStep and JudgeIsGuiding take these.
    /// </summary>
    public class GuideController
    {
        public enum GuideStep
        {
            FinishGuide_1 = 10,     //Guide11 家园升级
            Upgrade = 14,           //Guide15 升级
            WorldTree = 21,         //Guide22 世界树
            Guide30Upgrade = 29,    //Guide30
        }
    }

    public class Guide11Controller
    {
        /// <summary>
        /// Steps Guide11 advances by (passed to UpStep).
        /// </summary>
        public enum Guide11Step
        {
            CakeExchangeHomeUpgrade = 1,
        }
    }

    public class Guide15Controller
    {
        /// <summary>
        /// Steps Guide15 advances by (passed to UpStep).
        /// </summary>
        public enum Guide15Step
        {
            HomeUpgradeSuccess = 1,
        }
    }
}
