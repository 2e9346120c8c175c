namespace GameClient
{
    /// <summary>
    /// Column "Type" of the Avatar table: head (Common, also called Avatar), frame, background and
    /// grade frames.
    /// </summary>
    public enum AvatarType
    {
        Common = 0,
        Frame = 1,
        Background = 2,
        Grades = 3,
        Avatar = Common,
    }

    /// <summary>
    /// Avatar functions: the avatars that change the head picture are the Avatar type.
    /// </summary>
    public static class FuncType
    {
        public const AvatarType ChangeAvatar = AvatarType.Avatar;
    }
}
