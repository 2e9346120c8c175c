/*
 * Holds user profile data parsed from server JSON and loads its avatar, frame, background and flag
 * images. BaseUserInfo reads id, name, avatar, levels, VIP data, cosmetic ids and an optional
 * guild, either in its constructor or again through InitInfo. MeInfo adds the local player's token
 * and bind records and fires EvtGetData after each parse. The image loaders fall back to entries
 * of Client.Ins.Player.AvatarDefaultList when an id is below MIN_HEARD_ID or is not recognised.
 */
using UnityEngine;
using UnityEngine.UI;
using XPlugin;
using XPlugin.Data;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Update;
using XPlugin.Data.Json;
using XPlugin.RPC;
using static XPlugin.Data.Json.JObject;

namespace GameClient
{
    public class BaseUserInfo
    {
        public int ID;
        public string Name;
        public JToken Avatar;
        public int Level;
        public int Flag;
        public VIPLevel VipLevel;
        public Guild.GuildData GuildInfo;
        public int VIPLevel;
        public int AvatarFrame;
        public int AvatarBG;
        public int HomeLevel;
        public bool CanBeInvited;

        public BaseUserInfo()
        {
        }

        public BaseUserInfo(JObject json)
        {
            // Accepts either "id" or "uid". Level likewise prefers "lv" and falls back to "level".
            ID = json["id"].IsValid ? json["id"].AsInt() : json["uid"].AsInt();
            Name = json["name"].OptString();
            Avatar = json["avatar"];
            Flag = json["flag"].OptInt(0);
            Level = json["lv"].IsValid ? json["lv"].OptInt(0) : json["level"].OptInt(0);
            VipLevel = new VIPLevel(json["vipLevel"].OptInt(0), json["vipExp"].OptInt(0));
            VIPLevel = json["vipLevel"].OptInt(0);
            AvatarFrame = json["avatarFrame"].OptInt(0);
            AvatarBG= json["avatarBG"].OptInt(0);
            var guild = json["guild"].OptObject();
            // A missing or empty guild object leaves GuildInfo unchanged, which is null for a new
            // instance.
            if (guild != null && !guild.IsEmpty())
            {
                GuildInfo = new Guild.GuildData(guild);
            }

            // HomeLevel reads "level" and treats 0 or a missing key as 1. For example,
            // {"lv":5,"level":0} gives Level 5 and HomeLevel 1.
            HomeLevel = json["level"].OptInt(0) == 0 ? 1 : json["level"].OptInt(0);
            CanBeInvited = json["canInvite"].OptBool(false);
        }

        /// <summary>
        /// Parses the same way as the constructor, except that name uses AsString rather than
        /// OptString. A GuildInfo from an earlier parse survives when the new JSON has no guild.
        /// </summary>
        public virtual void InitInfo(JObject json)
        {
            ID = json["id"].IsValid ? json["id"].AsInt() : json["uid"].AsInt();
            Name = json["name"].AsString();
            Avatar = json["avatar"];
            Flag = json["flag"].OptInt(0);
            Level = json["lv"].IsValid ? json["lv"].OptInt(0) : json["level"].OptInt(0);
            VipLevel = new VIPLevel(json["vipLevel"].OptInt(0), json["vipExp"].OptInt(0));
            VIPLevel = json["vipLevel"].OptInt(0);
            AvatarFrame = json["avatarFrame"].OptInt(0);
            AvatarBG = json["avatarBG"].OptInt(0);
            var guild = json["guild"].OptObject();
            if (guild != null && !guild.IsEmpty())
            {
                GuildInfo = new Guild.GuildData(guild);
            }
            HomeLevel = json["level"].OptInt(0) == 0 ? 1 : json["level"].OptInt(0);
            CanBeInvited = json["canInvite"].OptBool(false);
        }

        /// <summary>
        /// Writes Level under "level", so parsing this output back without "lv" sets HomeLevel to
        /// Level, or to 1 when Level is 0. Frame, background, guild and invite data are not
        /// written.
        /// </summary>
        public virtual JObject ToJsonValue()
        {
            return new JObject
            {
                {"id", ID},
                {"name", Name},
                {"level", Level},
                {"avatar", Avatar},
                {"flag", Flag},
                {"vipLevel",VipLevel.Level.Value},
                {"vipExp",VipLevel.Exp.Value},
            };
        }

        const int MIN_HEARD_ID = 900000;

        /// <summary>
        /// A numeric avatar below MIN_HEARD_ID, or one the player module does not recognise, is
        /// replaced by default entry 0. A non-numeric avatar, such as a photo string from bind
        /// data, is passed on unchanged.
        /// </summary>
        public void LoadAvatar(Image img)
        {
            if (Avatar.IsNumber)
            {
                if ((int)Avatar < MIN_HEARD_ID || !Client.Ins.Player.CheckAvatarByHeardID((int)Avatar))
                {
                    Client.Ins.Player.LoadAvatar(img, Client.Ins.Player.AvatarDefaultList[0].Data.Heard, null);
                    return;
                }
            }
            Client.Ins.Player.LoadAvatar(img, Avatar, null);
        }
        /// <summary>
        /// Applies the same rule as LoadAvatar, with default entry 1 here and entry 2 in
        /// LoadAvatarBG, so AvatarDefaultList needs at least three items.
        /// </summary>
        public void LoadAvatarFrame(Image img)
        {
            var heardID = AvatarFrame;
            if (AvatarFrame < MIN_HEARD_ID || !Client.Ins.Player.CheckAvatarByHeardID(AvatarFrame))
            {
                heardID = Client.Ins.Player.AvatarDefaultList[1].Data.Heard;
            }
            Client.Ins.Player.LoadAvatar(img, heardID, null);
        }

        public void LoadAvatarBG(Image img)
        {
            var heardID = AvatarBG;
            if (AvatarBG < MIN_HEARD_ID || !Client.Ins.Player.CheckAvatarByHeardID(AvatarBG))
            {
                heardID = Client.Ins.Player.AvatarDefaultList[2].Data.Heard;
            }
            Client.Ins.Player.LoadAvatar(img, heardID, null);
        }


        public void LoadFlag(Image img)
        {
            // Nothing is loaded when the Flag lookup yields null.
            Client.Ins.Flag[Flag]?.LoadIcon(img);
        }
    }

    public class MeInfo : BaseUserInfo
    {
        /// <summary>
        /// Static, so every handler hears every MeInfo parse, not just the parses of one instance.
        /// </summary>
        public static readonly ClientEvent EvtGetData = new ClientEvent();

        /// <summary>
        /// 令牌
        /// </summary>
        public string Token;

        /// <summary>
        /// 绑定数据
        /// </summary>
        public JArray BindInfos = new JArray();

        public MeInfo()
        {
        }
        public bool isGuildMaster => GuildInfo != null && GuildInfo.duty == Guild.GuildDuty.Master;
        public bool isInGuild => GuildInfo != null;

        public MeInfo(JObject json)
                : base(json)
        {
            Token = json["token"].OptString();
            BindInfos = json["binds"].OptArray();

            // Triggered after the token and binds are set, so handlers read a filled object.
            EvtGetData.Trigger();
        }

        public override void InitInfo(JObject json)
        {
            base.InitInfo(json);

            Token = json["token"].AsString();
            BindInfos = json["binds"].OptArray();
            EvtGetData.Trigger();
        }

        public void ChangeFlag(int flag)
        {
            Flag = flag;
        }

        /// <summary>
        /// Level only rises here; a lower value is ignored.
        /// </summary>
        public void ChangeLevel(int level)
        {
            if (level > Level)
            {
                Level = level;
            }
        }

        public bool CheckBind()
        {
            return BindInfos.Count > 0;
        }

        /// <summary>
        /// The name is taken only when non-empty and the photo only when it is a string, so an
        /// empty bind record keeps the current profile. The record is appended either way, so
        /// CheckBind turns true.
        /// </summary>
        public void SetBindData(JObject json)
        {
            var name = json["name"].OptString();
            var photo = json["photo"];
            if (!string.IsNullOrEmpty(name))
            {
                Name = name;
            }
            if (photo.IsString)
            {
                Avatar = photo;
            }

            BindInfos.Add(json);
        }

        /// <summary>
        /// Writes the same keys as the base method plus the token.
        /// </summary>
        public override JObject ToJsonValue()
        {
            return new JObject
            {
                { "id", ID },
                { "name", Name },
                { "level", Level },
                { "avatar", Avatar },
                { "token", Token },
                { "flag", Flag },
                {"vipLevel",VipLevel.Level.Value},
                {"vipExp",VipLevel.Exp.Value},
            };
        }
    }
}
