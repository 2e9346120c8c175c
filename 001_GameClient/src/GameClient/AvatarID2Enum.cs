namespace GameClient
{
    /// <summary>
    /// Avatar rows granted by the game itself; the number is the row ID of the Avatar table
    /// (ItemAvatarData casts the ID to this enum).
    /// </summary>
    public enum AvatarID2Enum
    {
        Pinocchio = 11,
        Mermaid = 12,
        Cinderella = 13,
        Frog = 14,
        SnowMonster = 21,
        Snowman1 = 22,
        Monkey = 23,
        Merchant = 24,
        WolfWizard = 25,
        SkierMan = 26,
        SkierWoman = 27,
        Squirrel = 28,
        Eskimos = 29,
        Professor = 30,
        BG1 = 41,
    }
}
