namespace GameClient
{
    /// <summary>
    /// Guides started by features; the number is the guide index GuideModule.JudgeIsGuiding takes.
    /// </summary>
    public enum GuideEvent
    {
        WT_OpenDialog = (int)GuideController.GuideStep.WorldTree, //Guide22: 世界树界面打开
    }
}
