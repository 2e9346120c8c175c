/*
 * Holds a guild's editable profile (name, declaration, flag, icon, background, type) plus
 * membership state, and converts it to and from the server's JSON. The default constructor seeds a
 * new guild with the player's flag, fixed icon and background IDs and the Open type; the copy
 * constructor clones an existing one; RefreshData overwrites fields from a server object. ToJson
 * and ToJsonForChange build request bodies, the latter without creator or guild ID.
 */
using XPlugin.Data.Json;

namespace GameClient.Guild
{
    public class GuildData
    {
        public string name;//PbGuildCreNameColumn
        public string declaration;//PbGuildCreNameColumn
        public int flag;//PbGuildCreNameColumn
        public int icon;//PbGuildCreNameColumn
        public int background;//PbGuildCreNameColumn
        public int creator;//PbGuildCreNameColumn
        public GuildType guildType;
        
        #region PbGuildColumn
        public int id;
        public int memberCount;
        /// <summary>
        /// Neither RefreshData nor the copy constructor sets this, so every instance reports 25
        /// unless code assigns it directly.
        /// </summary>
        public int maxMemberCount = 25;
        /// <summary>
        /// Uses equality, so a memberCount above maxMemberCount reads as not full.
        /// </summary>
        public bool isMemberMax => memberCount == maxMemberCount;
        public GuildDuty duty = GuildDuty.Member;
        public bool meRequested;
        #endregion

        public GuildData()
        {
            flag = Client.Ins.Player.Me.Flag;
            icon = 10800;
            background = 10808;
            guildType = GuildType.Open;
        }

        public GuildData(JObject json)
        {
            RefreshData(json);
        }

        /// <summary>
        /// A field-by-field copy, so edits to the copy leave the source untouched; maxMemberCount
        /// keeps its default.
        /// </summary>
        public GuildData(GuildData data)
        {
            this.name = data.name;
            this.declaration = data.declaration;
            this.icon = data.icon;
            this.background = data.background;
            this.creator = data.creator;
            this.flag = data.flag;
            this.guildType = data.guildType;
            
            this.memberCount = data.memberCount;
            this.id = data.id;
            this.duty = data.duty;
            this.meRequested = data.meRequested;
        }
        
        public void RefreshData(JObject json)
        {
            //PbGuildCreNameColumn
            name = json["name"].OptString();
            declaration = json["declaration"].OptString();
            icon = json["icon"].OptInt();
            background = json["background"].OptInt();
            creator = json["creator"].OptInt();
            // The server's "country" key maps onto flag, and both ToJson methods write it back
            // under the same key.
            flag = json["country"].OptInt();
            guildType = json["type"].OptEnum<GuildType>();
            
            //PbGuildColumn
            memberCount = json["memberCount"].OptInt();
            id = json["id"].OptInt();
            // A missing duty falls back to Member, matching the field's initializer.
            duty = json["duty"].OptEnum<GuildDuty>(GuildDuty.Member);
            meRequested = json["isRequested"].OptBool();
        }

        public string GetGuildTypeDescription()
        {
            switch (this.guildType)
            {
                case GuildType.Open:
                    return LocalizedUtil.T("GAMECLIENT_GUILD_GUILDDAT_GETGUILDTYPEDESCRIPTION");
                case GuildType.Apply:
                    return LocalizedUtil.T("GAMECLIENT_GUILD_GUILDDAT_GETGUILDTYPEDESCRIPTION_1");
                case GuildType.Invite:
                    return LocalizedUtil.T("GAMECLIENT_GUILD_GUILDDAT_GETGUILDTYPEDESCRIPTION_2");
            }

            // Any other GuildType value yields an empty string rather than a localized label.
            return "";
        }

        public JObject ToJson()
        {
            // Writes guildType as an int and id as "guildId", keys that differ from the "type" and
            // "id" keys RefreshData reads.
            return new JObject
            {
                ["name"] = this.name,
                ["declaration"] = this.declaration,
                ["icon"] = this.icon,
                ["background"] = this.background,
                ["creator"] = this.creator,
                ["country"] = this.flag,
                ["guildType"] = Util.GALTAVIOUtil.ToInt(this.guildType),
                ["guildId"] = this.id,
            };
        }

        /// <summary>
        /// 工会修改使用
        /// </summary>
        public JObject ToJsonForChange()
        {
            return new JObject
            {
                ["name"] = this.name,
                ["declaration"] = this.declaration,
                ["icon"] = this.icon,
                ["background"] = this.background,
                ["country"] = this.flag,
                ["guildType"] = Util.GALTAVIOUtil.ToInt(this.guildType),
            };
        }
    }
}
