/*
 * Parses one guild member from JSON, with duty defaulting to Member and prestige to 0 when absent,
 * and maps the duty to a localized title.
 */
using System;
using UnityEngine;
using XPlugin.Data.Json;
// ReSharper disable LoopCanBePartlyConvertedToQuery

namespace GameClient
{
    /// <summary>
    /// 公会成员
    /// </summary>
    public class GuildMemberInfo
    {
        public BaseUserInfo userInfo;
        public Guild.GuildDuty duty;
        public int prestige;

        public GuildMemberInfo(JObject json)
        {
            duty = json["duty"].OptEnum<Guild.GuildDuty>(Guild.GuildDuty.Member);
            prestige = json["prestige"].OptInt(0);
            userInfo = new BaseUserInfo(json);
        }

        /// <summary>
        /// 公会职务
        /// </summary>
        /// <returns></returns>
        public String GetDutyString()
        {
            // Only Master and Member have titles; any other duty returns an empty string.
            switch (duty)
            {
                case Guild.GuildDuty.Master:
                    return LocalizedUtil.T("GAMECLIENT_GUILDMEMBERINF_GETDUTYSTRING_1");
                case Guild.GuildDuty.Member:
                    return LocalizedUtil.T("GAMECLIENT_GUILDMEMBERINF_GETDUTYSTRING");
            }

            return "";


        }
    }


}
