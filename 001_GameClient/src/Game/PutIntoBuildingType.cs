namespace Game
{
    /// <summary>
    /// What the put-into-building tip asks for: wood or a character.
    /// </summary>
    public enum PutIntoBuildingType
    {
        Wood = 0,
        NPC = 1,
    }

    /// <summary>
    /// The two decoration boxes of the board, as the reward library of their decorations (the
    /// BelongsBox column of the decoration and trim tables: 0 the normal box, 1 the rare one, as
    /// GetNewDecorateDialog and BaseGoods.GetBoxCanOpenCount read them; -1 in no box).
    /// </summary>
    public static class MergeForestBoxType
    {
        public const int BoxAdornment_Normal = 0;
        public const int BoxAdornment_Rare = 1;
    }

    /// <summary>
    /// Growth stages of the world tree.
    /// </summary>
    public enum theTreeOfWorld
    {
        WildTreeOfWorld = 0,
        WoodyTreeOfWorld = 1,
        ThickTreeOfWorld = 2,
        LuxuriantTreeOfWorld = 3,
    }

    /// <summary>
    /// World-tree task triggers; the number is the TaskParam of the WorldTreeTask table, which uses
    /// the TaskType numbers (HitTree 5, KillTree 6, CatchStars 20).
    /// </summary>
    public enum WorldTreeTaskType
    {
        Cut = 5,
        NumOfFell = 6,
        CatchFloater = 20,
    }

    /// <summary>
    /// World-tree task trigger of the workers (TaskType.UseWorker).
    /// </summary>
    public enum WorldTreeTaskTag
    {
        UseWorker = 10,
    }

    /// <summary>
    /// Experience the board gives for an action (passed to ExperienceModule.AddExpFly).
    /// </summary>
    public static class ExpType
    {
        public const int clickTrees = 1;
    }

    /// <summary>
    /// Groups a character belongs to (a flag set edited in the inspector).
    /// </summary>
    [System.Flags]
    public enum CharacterUnion
    {
        None = 0,
        Player = 1,
        Npc = 2,
        Monster = 4,
    }

    /// <summary>
    /// Asset bundles by their index in ModUpdate.abKeys: the side-island NPC models are in
    /// "island1".
    /// </summary>
    public static class BundleType
    {
        public const int Materials = 1;
    }

    /// <summary>
    /// Bubble of a side-island NPC (saved as "Type"): none, a need to satisfy, or a slanted hint.
    /// </summary>
    public enum SubNpcBubbleType
    {
        Null = 0,
        satisfy = 1,
        slant = 2,
    }
}
