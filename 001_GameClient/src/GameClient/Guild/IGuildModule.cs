/*
 * Defines guild join modes, member duties, chat message kinds, and the kind and state of a join
 * request. All are numbered from 1 except GuildRequestState, whose None is 0.
 */
using Google.Protobuf.Collections;

namespace GameClient.Guild
{
    public enum GuildType
    {
        Open =1 , //开放
        Apply = 2, //申请
        Invite = 3//邀请
        
    }

    public enum GuildDuty
    {
        Master =1,//族长
        /// <summary>
        /// Member is 10, not 2, so the duties are not contiguous.
        /// </summary>
        Member =10 ,//族员
    }

    public enum ChatMsgType
    {
        Normal = 1,
        SystemInfo = 2
    }

    public enum GuildRequestType
    {
        Request = 1,
        Invite = 2
    }

    public enum GuildRequestState
    {
        None = 0,
        Waiting = 1,
        Accepted = 2,
        Refused = 3
    }
}
