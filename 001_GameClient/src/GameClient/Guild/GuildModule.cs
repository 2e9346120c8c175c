/*
 * Keeps the client's guild state and wraps each "Guild.*" server request, storing replies in the
 * module's fields and passing results to optional callbacks. InitData must run first: it loads
 * icon atlas lists and tuning values from the config tables, links the red-point marks and
 * registers the event handler. Most request methods rebuild one cached dictionary or list only
 * when the reply succeeds, so a failed call keeps the previous data. Help flows chain calls in a
 * fixed order: the help list is refreshed before speed help is collected, and speed boosts are
 * applied to orders or merge-forest items by matching the stored item uid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Google.Protobuf;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Request;
using YUtil.Util;
using Util;
using Game;
using FX;

namespace GameClient.Guild
{
    /// <summary>
    /// Holds the player's guild data, the request and invite lists, help entries and red-point
    /// marks, all filled from server replies in the callbacks below.
    /// </summary>
    public class GuildModule : BaseModule
    {
        /// <summary>
        /// Reads the GuildIcon table and the special value dictionary, and links the red-point
        /// marks; cb runs only after every step has finished, and any parse failure throws before
        /// cb is reached.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            var validIconIdList = db["GuildIcon"].GetReader();
            // Rows of any Type other than 1 or 2 are ignored, and a later row of the same Type
            // replaces the list read from an earlier one.
            while (validIconIdList.Read())
            {
                switch (validIconIdList["Type"].OptInt())
                {
                    case 1:
                        IconAtlasIds = validIconIdList["AtlasID"].OptString().ToIntList();
                        break;
                    case 2:
                        BackGroundAtlasIds = validIconIdList["AtlasID"].OptString().ToIntList();
                        break;
                }
            }

            var specialDic = Client.Ins.SubIsland.SpecialValueDic;
            // These assignments replace the field defaults declared below; int.Parse throws if a
            // table value is missing or not an integer.
            createGuildCost = specialDic["CreateCost"].GetIntTuple("#");
            updateGuildCost = specialDic["EditCost"].GetIntTuple("#");
            requestCropCountOnce = int.Parse(specialDic["RequestCropTimes"]);
            requestSpeedCountOnce = int.Parse(specialDic["RequestAccelerationTimes"]);
            speedUpOnce = int.Parse(specialDic["RequestAccelerationPromote"]);
            helpReward = specialDic["HelpReward"].GetIntTuple("#");

            // Each "|"-separated entry is "value#weight" and is stored as (weight, value); for
            // example "1#0.5|3#0.2" adds (0.5, 1) and (0.3 is not used here) (0.2, 3), and entries
            // are appended without clearing the list first.
            foreach (var weight in specialDic["MutualAidProbability"].Split("|"))
            {
                var realWeight = weight.Split("#");
                // The invariant culture makes the weight parse with "." as the decimal point
                // whatever the device locale is.
                autoHelpDoneWeightList.Add((float.Parse(realWeight[1], CultureInfo.InvariantCulture), int.Parse(realWeight[0])));
            }

            guildChat = new GuildChat();

            // Links the four child marks to notifyMark before any red-point reply can change them.
            guildDialogMsgNotify.SetParentNotify(notifyMark);
            guildJoinedMsgNotify.SetParentNotify(notifyMark);
            guildJoinedHelpNotify.SetParentNotify(notifyMark);
            guildJoinedChatNotify.SetParentNotify(notifyMark);

            // OnRequstDataStateChanged is static, so registering here ties the shared event to
            // this instance's empty handler.
            OnRequstDataStateChanged.Register(OnRequestDataStateChanged);
      
            cb?.Invoke();
        }

        public void Ready()
        {

        }

        public void Destroy()
        {

        }

        /// <summary>
        /// Does nothing; guild state is loaded through the Guild.* requests rather than from saved
        /// JSON.
        /// </summary>
        public void InitJson(JObject json)
        {

        }

        /// <summary>
        /// Fixed key "Guild" under which this module is identified.
        /// </summary>
        public string ToJsonKey()
        {
            return "Guild";
        }

        /// <summary>
        /// Returns null, so the module supplies no JSON value of its own.
        /// </summary>
        public JObject ToJsonValue()
        {
            return null;
        }

        public void InitProtobuf(ByteString msg)
        {

        }

        /// <summary>
        /// Returns null, so the module supplies no protobuf message of its own.
        /// </summary>
        public IMessage ToProtobuf()
        {
            return null;
        }

        public void Clear()
        {

        }

        #region 属性
        /// <summary>
        /// Parent mark that the four marks below are linked to in InitData.
        /// </summary>
        public NotifyMark notifyMark = new NotifyMark();

        public NotifyMark guildDialogMsgNotify = new NotifyMark();
        public NotifyMark guildJoinedMsgNotify = new NotifyMark();
        public NotifyMark guildJoinedHelpNotify = new NotifyMark();
        public NotifyMark guildJoinedChatNotify = new NotifyMark();

        /// <summary>
        /// Starting values used only until InitData overwrites them from the special value table.
        /// </summary>
        public (int, int) updateGuildCost = (1, 100);
        public (int, int) createGuildCost = (2, 50);

        /// <summary>
        /// Minimum remaining time an item or order needs before it is offered for speed help; it is
        /// compared against NextFinishTime minus TimeUtil.Timestamp, so it uses the same unit.
        /// </summary>
        public int guildHelpMinTime = 600;

        public int requestCropCountOnce = 5;
        public int requestSpeedCountOnce = 5;
        public (int, int) helpReward = (1, 10);
        public int speedUpOnce = 600;
        public List<(float, int)> autoHelpDoneWeightList = new List<(float, int)>();

        /// <summary>
        /// Level gate read by isUnlocked and CheckOpenGuide30; with 6, a player at level 5 sees the
        /// guild as locked.
        /// </summary>
        public int unlockLevel = 6;

        /// <summary>
        /// Stores an absolute end time; the property below converts to and from time remaining.
        /// </summary>
        private long _speedHelpEnableEnd;

        /// <summary>
        /// Setting stores the end as now plus the value and reading returns end minus now; set to
        /// 300 at timestamp 1000 and read at 1100, it returns 200, and after the end it goes
        /// negative.
        /// </summary>
        public long speedHelpEnableLeft
        {
            set => _speedHelpEnableEnd = value + TimeUtil.Timestamp;
            get => _speedHelpEnableEnd - TimeUtil.Timestamp;
        }

        private long _cropHelpEnableEnd;

        /// <summary>
        /// Same end-time scheme as speedHelpEnableLeft, kept separately for crop help.
        /// </summary>
        public long cropHelpEnableLeft
        {
            set => _cropHelpEnableEnd = value + TimeUtil.Timestamp;
            get => _cropHelpEnableEnd - TimeUtil.Timestamp;
        }

        private List<string> guildNameFilter = new List<string> { @"p{Cs}", @"[\u1F300-\u1F5FF]" };

        public List<int> IconAtlasIds = new List<int>();
        public List<int> BackGroundAtlasIds = new List<int>();

        /// <summary>
        /// Keyed by member user ID; replaced in GetMemberList.
        /// </summary>
        public Dictionary<int, GuildMemberInfo> memberList = new Dictionary<int, GuildMemberInfo>();
        public List<GuildData> GuildList = new List<GuildData>();
        public Dictionary<int, GuildHelpInfo> GuildHelpList = new Dictionary<int, GuildHelpInfo>();
        /// <summary>
        /// Keyed by guild ID, unlike the other three request dictionaries, which are keyed by user
        /// ID.
        /// </summary>
        public Dictionary<int, GuildRequestData> MeRequestOtherList = new Dictionary<int, GuildRequestData>();
        public Dictionary<int, GuildRequestData> OtherRequestMeList = new Dictionary<int, GuildRequestData>();
        public Dictionary<int, GuildRequestData> MeInviteOtherList = new Dictionary<int, GuildRequestData>();
        public Dictionary<int, GuildRequestData> OtherInviteMeList = new Dictionary<int, GuildRequestData>();

        public GuildChat guildChat;
        #endregion

        #region 服务器相关


        /// <summary>
        /// A null or empty reply clears the player's guild; otherwise an existing GuildData is
        /// refreshed in place, so any code holding that object sees the new values.
        /// </summary>
        private void RefreshMyGuildData(JObject json)
        {
            if (json.IsNull || json.IsEmpty())
            {
                Client.Ins.Player.Me.GuildInfo = null;
            }
            else
            {
                if (Client.Ins.Player.Me.GuildInfo == null)
                    Client.Ins.Player.Me.GuildInfo = new GuildData(json);
                else
                    Client.Ins.Player.Me.GuildInfo.RefreshData(json);
            }
        }

        /// <summary>
        /// Recomputed on every read from the current experience level, so it turns true as soon as
        /// the level reaches unlockLevel.
        /// </summary>
        public bool isUnlocked => Client.Ins.Experience.NowLevel >= unlockLevel;

        /// <summary>
        /// Asks the server for red-point counts and switches each child mark on when its count is
        /// above zero; a failed reply leaves every mark as it was.
        /// </summary>
        public void GetGuildRedPoint()
        {
            Client.Ins.NewNetWork.Req("Guild.getRedPoints", null, false, reply =>
            {
                if (reply.Success)
                {
                    var json = reply.Ret.AsObject();
                    var detail = json["detail"].OptObject();
                    var list = json["list"].OptObject();
                    var detailGuildCount = detail["guild"].OptInt();
                    var listGuildCount = list["guild"].OptInt();
                    var listHelpCount = list["help"].OptInt();
                    var listChatCount = list["chat"].OptInt();
                    // An empty "detail" object turns the dialog mark off outright rather than
                    // reading a count from it.
                    if (!detail.IsEmpty())
                    {
                        guildDialogMsgNotify.ChangeNotify(detailGuildCount > 0);
                    }
                    else
                    {
                        guildDialogMsgNotify.ChangeNotify(false);

                    }

                    guildJoinedMsgNotify.ChangeNotify(listGuildCount > 0);
                    guildJoinedHelpNotify.ChangeNotify(listHelpCount > 0);
                    guildJoinedChatNotify.ChangeNotify(listChatCount > 0);
                }
            });
        }

        public enum GuildRedPointType
        {
            Request,
            Help,
            Chat
        }

        /// <summary>
        /// Tells the server the given red-point type has been viewed and, on success, clears the
        /// matching local marks; a failed call leaves them lit.
        /// </summary>
        public void RenewRedPoint(GuildRedPointType type)
        {
            Client.Ins.NewNetWork.Req("Guild.renewRedPointTime", new JObject()
            {
                { "type", type.ToInt() }
            }, false, ret =>
            {
                if (ret.Success)
                {
                    switch (type)
                    {
                        // Request clears both the dialog mark and the joined-guild message mark,
                        // since both show request activity.
                        case GuildRedPointType.Request:
                            guildDialogMsgNotify.ChangeNotify(false);
                            guildJoinedMsgNotify.ChangeNotify(false);
                            break;
                        case GuildRedPointType.Help:
                            guildJoinedHelpNotify.ChangeNotify(false);
                            break;
                        case GuildRedPointType.Chat:
                            guildJoinedChatNotify.ChangeNotify(false);
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// Creates a guild from the caller's data; cb runs only on success.
        /// </summary>
        public void CreateGuild(GuildData data, Action cb = null)
        {
            var sendJson = new JObject()
            {
                { "name", data.name },
                { "declaration", data.declaration },
                { "country", data.flag },
                { "icon", data.icon },
                { "background", data.background },
                { "type", data.guildType.ToInt() },
            };

            Client.Ins.NewNetWork.Req("Guild.Create", sendJson, true, ret =>
            {
                if (ret.Success)
                {
                    // The caller's GuildData object itself becomes the player's guild, and its
                    // duty is set to Master locally without reading anything back from the reply.
                    Client.Ins.Player.Me.GuildInfo = data;
                    Client.Ins.Player.Me.GuildInfo.duty = GuildDuty.Master;
                    cb?.Invoke();
                }

            });
        }

        /// <summary>
        /// Sends the changed fields; on success the player's guild is replaced by a new GuildData
        /// built from data, and cb runs whether or not the call succeeded.
        /// </summary>
        public void UpdateGuild(GuildData data, Action cb = null)
        {
            Client.Ins.NewNetWork.Req("Guild.updateGuild", data.ToJsonForChange(), true, ret =>
            {
                if (ret.Success)
                {
                    Client.Ins.Player.Me.GuildInfo = new GuildData(data);
                }

                cb?.Invoke();
            });
        }

        /// <summary>
        /// Refreshes the player's own guild from the server and reports success to cb, including a
        /// reply that clears the guild.
        /// </summary>
        public void GetGuildInfo(Action<bool> cb = null)
        {
            Client.Ins.NewNetWork.Req("Guild.GetInfo", null, true, ret =>
            {
                if (ret.Success)
                {
                    RefreshMyGuildData(ret.Ret.OptObject());
                }
                cb?.Invoke(ret.Success);
            });
        }

        /// <summary>
        /// Rebuilds memberList only on success; Dictionary.Add throws if the reply repeats a user
        /// ID.
        /// </summary>
        public void GetMemberList(Action cb = null)
        {
            Client.Ins.NewNetWork.Req("Guild.GetMember", null, true, ret =>
            {
                if (ret.Success)
                {
                    memberList.Clear();
                    foreach (JObject item in ret.Ret.OptArray())
                    {
                        var temp = new GuildMemberInfo(item);
                        memberList.Add(temp.userInfo.ID, temp);
                    }
                }
                cb?.Invoke();
            });
        }

        /// <summary>
        /// Only criteria that are not null are sent, so passing all nulls sends an empty search
        /// object; GuildList is replaced only on success.
        /// </summary>
        public void SearchGuild(int? id, string name, int? flag, Action cb = null)
        {
            var sendJson = new JObject();
            if (id != null)
                sendJson.Add("id", id.Value);
            if (name != null)
                sendJson.Add("name", name);
            if (flag != null)
                sendJson.Add("flag", flag);

            Client.Ins.NewNetWork.Req("Guild.Search", sendJson, true, ret =>
            {
                if (ret.Success)
                {
                    GuildList.Clear();
                    foreach (JObject item in ret.Ret.OptArray())
                    {
                        GuildList.Add(new GuildData(item));
                    }
                }
                cb?.Invoke();
            });
        }

        /// <summary>
        /// Invitations other guilds sent to the player, keyed by the inviting entry's user ID and
        /// rebuilt only on success.
        /// </summary>
        public void GetOtherInviteMeList(Action<bool> cb = null)
        {
            Client.Ins.NewNetWork.Req("Guild.getPlayerInviteInfo", null, true, ret =>
            {
                if (ret.Success)
                {
                    OtherInviteMeList.Clear();
                    foreach (JObject item in ret.Ret.OptArray())
                    {
                        var temp = new GuildRequestData(GuildRequestType.Invite, item,false);
                        OtherInviteMeList.Add(temp.UserInfo.ID, temp);
                    }
                }

                cb?.Invoke(ret.Success);
            });
        }

        /// <summary>
        /// The server is asked only when the player is in a guild; otherwise the list is cleared
        /// and cb gets false at once.
        /// </summary>
        public void GetMeInviteOtherList(Action<bool> cb = null)
        {
            if (!Client.Ins.Player.Me.isInGuild)
            {
                MeInviteOtherList.Clear();
                cb?.Invoke(false);
                return;
            }
            // Uses getRequestList with the Invite type, and true as the last constructor argument,
            // unlike GetOtherInviteMeList.
            Client.Ins.NewNetWork.Req("Guild.getRequestList", new JObject
            {
                {"type", GuildRequestType.Invite.ToInt()}
            }, true, ret =>
            {
                if (ret.Success)
                {
                    MeInviteOtherList.Clear();
                    foreach (JObject item in ret.Ret.OptArray())
                    {
                        var temp = new GuildRequestData(GuildRequestType.Invite, item, true);
                        MeInviteOtherList.Add(temp.UserInfo.ID, temp);
                    }
                }
                cb?.Invoke(ret.Success);
            });
        }

        /// <summary>
        /// Join requests other players sent to the player's guild, fetched with getRequestList and
        /// the Request type.
        /// </summary>
        public void GetOtherRequestMyGuildList(Action<bool> cb = null)
        {
            Client.Ins.NewNetWork.Req("Guild.getRequestList", new JObject
            {
                {"type", GuildRequestType.Request.ToInt()}
            }, true, ret =>
            {
                if (ret.Success)
                {
                    OtherRequestMeList.Clear();
                    foreach (JObject item in ret.Ret.OptArray())
                    {
                        var temp = new GuildRequestData(GuildRequestType.Request, item,false);
                        OtherRequestMeList.Add(temp.UserInfo.ID, temp);
                    }
                }
                cb?.Invoke(ret.Success);
            });
        }

        /// <summary>
        /// The player's own join requests, fetched with getInviteList and keyed by guild ID so
        /// RequestJoinGuild and CancelRequestJoin can find them by guildId.
        /// </summary>
        public void GetMeRequestOtherList(Action<bool> cb = null)
        {
            Client.Ins.NewNetWork.Req("Guild.getInviteList", new JObject
            {
                {"type", GuildRequestType.Request.ToInt()}
            }, true, ret =>
            {
                if (ret.Success)
                {
                    MeRequestOtherList.Clear();
                    foreach (JObject item in ret.Ret.OptArray())
                    {
                        var temp = new GuildRequestData(GuildRequestType.Request, item, true);
                        MeRequestOtherList.Add(temp.GuildInfo.id, temp);
                    }
                }
                cb?.Invoke(ret.Success);
            });
        }

        /// <summary>
        /// cb is required here; it gets true only when the call succeeds and the returned value is
        /// true, with false as the default for a missing or non-boolean value.
        /// </summary>
        public void GetUserCanInvite(int uid, Action<bool> cb)
        {
            Client.Ins.NewNetWork.Req("Guild.GetUserCanInvite", new JObject() { { "uid", uid } }, true, ret =>
            {
                cb.Invoke(ret.Success && ret.Ret.OptBool(false));
            });
        }
        /// <summary>
        /// On success an existing request for this guild is set back to Waiting, otherwise a new
        /// entry keyed by guild ID is added, so a repeated request never adds a duplicate key.
        /// </summary>
        public void RequestJoinGuild(GuildData data, Action<bool> cb = null)
        {
            Client.Ins.NewNetWork.Req("Guild.RequestJoin", new JObject()
            {
                {"guildId",data.id}
            }, true, ret =>
            {
                if (ret.Success)
                {
                    if(MeRequestOtherList.TryGetValue(data.id, out var request))
                        request.CurrentState = GuildRequestState.Waiting;
                    else
                        MeRequestOtherList.Add(data.id, new GuildRequestData(GuildRequestType.Request, data, null, true));
                }
                cb?.Invoke(ret.Success);
            });
        }

        /// <summary>
        /// Removes the local entry whether or not the server call succeeded.
        /// </summary>
        public void CancelRequestJoin(int guildId, Action<bool> cb = null)
        {
            Client.Ins.NewNetWork.Req("Guild.CancelRequestJoin", new JObject()
            {
                {"guildId",guildId}
            }, true, ret =>
            {
                MeRequestOtherList.Remove(guildId);
                cb?.Invoke(ret.Success);
            });
        }

        /// <summary>
        /// Only forwards the result; no local invite list is changed, so callers refresh the lists
        /// themselves.
        /// </summary>
        public void AgreeInvite(int guildId, Action<bool> cb = null)
        {
            Client.Ins.NewNetWork.Req("Guild.AgreeInvite", new JObject()
            {
                {"guildId",guildId}
            }, true, ret =>
            {
                cb?.Invoke(ret.Success);
            });
        }

        public void RefuseInvite(int guildId, Action<bool> cb = null)
        {
            Client.Ins.NewNetWork.Req("Guild.RefuseInvite", new JObject()
            {
                {"guildId",guildId}
            }, true, ret =>
            {
                cb?.Invoke(ret.Success);
            });
        }

        /// <summary>
        /// The player's guild is cleared before cb runs, even when the call fails.
        /// </summary>
        public void LeaveGuild(Action<bool> cb = null)
        {
            Client.Ins.NewNetWork.Req("Guild.Leave", null, true, ret =>
            {
                Client.Ins.Player.Me.GuildInfo = null;
                cb?.Invoke(ret.Success);
            });
        }

        /// <summary>
        /// Checks isGuildMaster; cb gets false and an error is logged, and no request is sent for a
        /// non-master.
        /// </summary>
        public void InviteJoin(int uid, Action<bool> cb = null)
        {
            if (!Client.Ins.Player.Me.isGuildMaster)
            {
                cb?.Invoke(false);
                Debug.LogError("不是社长");
                return;
            }
            Client.Ins.NewNetWork.Req("Guild.InviteJoin", new JObject()
            {
                {"uid",uid}
            }, true, ret =>
            {
                cb?.Invoke(ret.Success);
            });
        }

        /// <summary>
        /// Checks GuildInfo.duty directly rather than isGuildMaster; a non-master gets false in cb
        /// and no request is sent.
        /// </summary>
        public void AgreeJoinRequest(int uid, Action<bool> cb = null)
        {
            if (Client.Ins.Player.Me.GuildInfo.duty != GuildDuty.Master)
            {
                cb?.Invoke(false);
                Debug.LogError("不是社长");
                return;
            }
            Client.Ins.NewNetWork.Req("Guild.AgreeRequest", new JObject()
            {
                {"uid",uid}
            }, true, ret =>
            {
                cb?.Invoke(ret.Success);
            });
        }

        public void RefuseJoinRequest(int uid, Action<bool> cb = null)
        {
            if (Client.Ins.Player.Me.GuildInfo.duty != GuildDuty.Master)
            {
                cb?.Invoke(false);
                Debug.LogError("不是社长");
                return;
            }
            Client.Ins.NewNetWork.Req("Guild.RefuseRequest", new JObject()
            {
                {"uid",uid}
            }, true, ret =>
            {
                cb?.Invoke(ret.Success);
            });
        }

        public void KickOutMember(int uid, Action<bool> cb = null)
        {
            if (Client.Ins.Player.Me.GuildInfo.duty != GuildDuty.Master)
            {
                cb?.Invoke(false);
                Debug.LogError("不是社长");
                return;
            }
            Client.Ins.NewNetWork.Req("Guild.Kickout", new JObject()
            {
                {"uid",uid}
            }, true, ret =>
            {
                cb?.Invoke(ret.Success);
            });
        }

        /// <summary>
        /// Static events, so every subscriber shares them across module instances.
        /// </summary>
        public static ClientEvent OnSelectIcon = new ClientEvent();
        public static ClientEvent OnSelectBackground = new ClientEvent();
        public static ClientEvent OnCancelEditGuild = new ClientEvent();
        public static ClientEvent OnAgreeToJoinGuild = new ClientEvent();
        public static ClientEvent RefreshHelpDialog = new ClientEvent();
        public static ClientEvent OnKickMember = new ClientEvent();
        public static ClientEvent OnSendHelpRequest = new ClientEvent();

        /// <summary>
        /// Helps left today, set from "todayHelpLeft" in GetHelpEnableLeftTime.
        /// </summary>
        public int todayRestHelpCount = 0;

        public static ClientEvent OnRequstDataStateChanged = new ClientEvent();
        public static ClientEvent RefreshFriendItem = new ClientEvent();
        public static ClientEvent RefreshHelpItemHelpTime = new ClientEvent();

        /// <summary>
        /// Converts the server's remaining times into stored end times through the property
        /// setters, so later reads count down without another request; cb runs only on success.
        /// </summary>
        public void GetHelpEnableLeftTime(Action cb = null)
        {
            Client.Ins.NewNetWork.Req("Guild.getRestHelpTime", null, true, ret =>
              {
                  if (ret.Success)
                  {
                      var json = ret.Ret.AsObject();
                      speedHelpEnableLeft = json["speed"].OptInt();
                      cropHelpEnableLeft = json["crop"].OptInt();
                      todayRestHelpCount = json["todayHelpLeft"].OptInt();

                      cb?.Invoke();
                  }
              });
        }

        /// <summary>
        /// Rebuilds GuildHelpList keyed by help ID only on success; an array element that is not a
        /// JObject reaches the constructor as null.
        /// </summary>
        public void GetGuildHelpList(Action<bool> cb = null)
        {
            Client.Ins.NewNetWork.Req("Guild.GetHelp", null, true, ret =>
               {
                   if (ret.Success)
                   {
                       GuildHelpList.Clear();
                       foreach (var item in ret.Ret.OptArray())
                       {
                           var temp = new GuildHelpInfo(item as JObject);
                           GuildHelpList.Add(temp.id, temp);
                       }
                   }
                   cb?.Invoke(ret.Success);
               });
        }

        /// <summary>
        /// Sends the player's own ID with the help type and help ID; no local help entry is updated
        /// here.
        /// </summary>
        public void Help(GuildHelpType helpType, int helpId, Action<bool> cb = null)
        {
            var sendJson = new JObject();
            sendJson.Add("uid", Client.Ins.Player.Me.ID);
            sendJson.Add("type", helpType.ToInt());
            sendJson.Add("id", helpId);
            Client.Ins.NewNetWork.Req("Guild.Help", sendJson, true, ret =>
               {
                   cb?.Invoke(ret.Success);
               });
        }

        /// <summary>
        /// Collects crop help; autoDestroy is sent as "delete", and cb runs only on success with
        /// the rewards built below.
        /// </summary>
        public void CollectCropHelp(Action<List<(int, int)>> cb = null, bool autoDestroy = false)
        {
            Client.Ins.NewNetWork.Req("Guild.CollectHelp", new JObject()
            {
                {"isSpeed", false},
                { "delete", autoDestroy}
            }, true, ret =>
               {
                   if (ret.Success)
                   {
                       var reward = new List<(int, int)>();
                       foreach (var item in ret.Ret.OptArray())
                       {
                           // Only IDs already in GuildHelpList produce rewards, so the help list
                           // must be loaded first; a reply entry {id 7, num 3} whose help entry
                           // targets item 1001 adds (1001, 3).
                           var helpId = item["id"].AsInt();
                           if (GuildHelpList.TryGetValue(helpId, out var helpInfo))
                           {
                               if (helpInfo == null) continue;
                               helpInfo.helpCount = item["helpCount"].AsInt();
                               helpInfo.collectCount = item["collectCount"].AsInt();
                               reward.Add((helpInfo.targetItemId, item["num"].AsInt()));
                           }
                       }
                       cb?.Invoke(reward);
                   }
               });
        }

        /// <summary>
        /// Refreshes the help list first so the IDs in the collect reply can be matched, then
        /// collects speed help; cb runs only when both requests succeed.
        /// </summary>
        public void CollectSpeedHelp(Action cb = null)
        {
            GetGuildHelpList((success) =>
            {
                if (success)
                {
                    Client.Ins.NewNetWork.Req("Guild.CollectHelp", new JObject()
                    {
                        {"isSpeed", true},
                        { "delete", false}
                    }, true, ret =>
                    {
                        if (ret.Success)
                        {
                            foreach (var item in ret.Ret.OptArray())
                            {
                                var helpId = item["id"].AsInt();
                                var speedCount = item["num"].AsInt();
                                if (GuildHelpList.TryGetValue(helpId, out var helpInfo))
                                {
                                    // Entries with a zero or negative count, or no local help
                                    // entry, are skipped.
                                    if (speedCount > 0 && helpInfo != null)
                                    {
                                        switch (helpInfo.requestType)
                                        {
                                            case GuildHelpType.OrderSpeed:
                                                {
                                                    // Boosts only the first order in the queue whose
                                                    // OrderID equals the help entry's itemUid.
                                                    foreach (var orderCharacterInfo in Client.Ins.Order.OrderQueue)
                                                    {
                                                        if (orderCharacterInfo.OrderID == helpInfo.itemUid)
                                                        {
                                                            Client.Ins.Order.GetGuildSpeedUpHelp(orderCharacterInfo, speedCount);
                                                            Debug.LogError("收到订单加速:" + orderCharacterInfo.OrderID);
                                                            break;
                                                        }
                                                    }
                                                }
                                                break;
                                            case GuildHelpType.BuildSpeed:
                                            case GuildHelpType.GrowSpeed:
                                                {
                                                    if (Client.Ins.MergeForest.GameItemInfoDict.TryGetValue(helpInfo.itemUid, out var goods))
                                                    {
                                                        // Moves the finish time earlier by count times
                                                        // speedUpOnce; 2 helps with speedUpOnce 600 subtract
                                                        // 1200.
                                                        goods.CurrentGridItem.gridInfo.CurrentItem.goods.goodsInfo.NextFinishTime -= (speedCount * speedUpOnce);
                                                        Debug.LogError("收到加速:" + helpInfo.targetItemId);
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                }
                            }

                            cb?.Invoke();
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Posts a help request whose randomCount comes from GetRandomHelpCount; for speed help it
        /// also collects at once and calls cb only after that, and cb never runs if the request
        /// fails.
        /// </summary>
        public void RequestHelp(GuildHelpData data, bool isSpeed, Action cb = null)
        {
            var sendJson = new JObject();
            sendJson.Add("type", data.type.ToInt());
            sendJson.Add("itemId", data.itemId);
            sendJson.Add("count", data.targetCount);
            sendJson.Add("itemUid", data.gameInfoUid);
            sendJson.Add("randomCount", GetRandomHelpCount());
            Client.Ins.NewNetWork.Req("Guild.RequestHelp", sendJson, true, ret =>
               {
                   if (ret.Success)
                   {
                       if (isSpeed)
                       {
                           CollectSpeedHelp(() =>
                           {
                               cb?.Invoke();
                           });
                       }
                       else
                       {
                           cb?.Invoke();
                       }
                   }
               });
        }

        /// <summary>
        /// Lists merge-forest items and orders whose remaining time is above guildHelpMinTime; with
        /// 600, a remaining time of 601 is included and 600 is not.
        /// </summary>
        public List<GuildHelpData> GetCanSpeedItemList()
        {
            var tmp = new List<GuildHelpData>();
            foreach (var item in Client.Ins.MergeForest.GameItemInfoDict)
            {
                if (item.Value.CurrentGridItem != null && item.Value.CurrentGridItem.gridInfo.CurrentItem != null)
                {
                    var bGoods = item.Value.CurrentGridItem.gridInfo.CurrentItem.goods;
                    if (bGoods.goodsInfo.NextFinishTime - TimeUtil.Timestamp > Client.Ins.Guild.guildHelpMinTime)
                    {
                        // The BaseBuild and BasePlant checks are independent, and an object
                        // matching neither adds nothing.
                        if (bGoods is BaseBuild bBuild)
                            tmp.Add(new GuildHelpData(GuildHelpType.BuildSpeed, bGoods.goodsInfo.id, bGoods.goodsInfo.NextFinishTime, item.Value.UID));
                        if (bGoods is BasePlant bPlant)
                            tmp.Add(new GuildHelpData(GuildHelpType.GrowSpeed, bGoods.goodsInfo.id, bGoods.goodsInfo.NextFinishTime, item.Value.UID));
                    }
                }
            }

            foreach (var orderCharacterInfo in Client.Ins.Order.OrderQueue)
            {
                if (Client.Ins.Order.GetProduceLeftTime(orderCharacterInfo) > Client.Ins.Guild.guildHelpMinTime)
                {
                    var itemId = Client.Ins.Order.GetOrderData(orderCharacterInfo.OrderID).SpriteID;
                    tmp.Add(new GuildHelpData(GuildHelpType.OrderSpeed, itemId, orderCharacterInfo.OrderFinishTime.ToTimeStamp(), orderCharacterInfo.OrderID));
                }
            }

            // Sorted by finish time descending, so the item finishing last comes first.
            tmp.Sort((l, r)
                => r.finishTime.CompareTo(l.finishTime));
            return tmp;
        }

        /// <summary>
        /// Builds one Crop entry per id returned for the fixed reward, with finish time and uid
        /// both 0 because crops have no timer or instance.
        /// </summary>
        public List<GuildHelpData> GetCanCropList()
        {
            var tmp = new List<GuildHelpData>();
            var list = Client.Ins.Item.GetItemToCurrencyIdList(Client.Ins.Reward.GetRewards(1101));
            foreach (var item in list)
            {
                tmp.Add(new GuildHelpData(GuildHelpType.Crop, item, 0, 0));
            }
            return tmp;
        }

        #endregion

        /// <summary>
        /// Removes one leading "#", trims and filters; "#  Abc " becomes "Abc", while " #Abc" keeps
        /// its "#" because the check runs before Trim.
        /// </summary>
        public string GetGuildNameFiltered(string input)
        {
            if (input.StartsWith("#"))
            {
                input = input.Remove(0, 1);
            }

            return filterEmoji(input.Trim());
        }

        /// <summary>
        /// Removes each character whose UTF-32 bytes start with 253 and 255; any exception returns
        /// the input unchanged.
        /// </summary>
        public string filterEmoji(string str)
        {
            var str2 = str;
            try
            {
                // The foreach walks the string as it was when the loop began, so reassigning str
                // inside does not change the iteration, and each Replace drops every copy of that
                // character.
                foreach (var t in str)
                {
                    var bts = System.Text.Encoding.UTF32.GetBytes(t.ToString());
                    if (bts[0].ToString() == "253" && bts[1].ToString() == "255")
                    {
                        str = str.Replace(t.ToString(), "");
                    }
                }
            }
            catch (Exception)
            {
                str = str2;
            }

            return str;
        }

        /// <summary>
        /// Queues guild guide 30 only for an unlocked player with no guild whose Guide31 is neither
        /// staying nor finished, then tries to show the queue at once.
        /// </summary>
        public void CheckOpenGuide30()
        {
            if (Client.Ins.Experience.NowLevel >= unlockLevel &&
               !Client.Ins.Guide.Guide31.IsStayGuide() &&
               !Client.Ins.Guide.Guide31.IsGuideEnd() &&
                Client.Ins.Player.Me.GuildInfo == null)
            {
                Client.Ins.DialogQueue.Enqueue(() =>
                {
                    Client.Ins.Guide.JudgeIsGuiding(30);
                }, DialogType.Guide, "公会引导", false);
                Client.Ins.DialogQueue.TryDequeue();
            }
        }

        /// <summary>
        /// 进入游戏时检查公会对话小红点
        /// </summary>
        public void GetGuildDialogMsg(Action cb = null)
        {
            // 获取申请被邀请对话列表
            GetOtherInviteMeList((success1) =>
            {
                // cb runs only when both requests succeed, and the second starts only after the
                // first has replied.
                if (success1)
                {
                    // 获取邀请其他成员列表
                    GetMeRequestOtherList((success2) =>
                    {
                        if (success2)
                        {
                            cb?.Invoke();
                        }
                    });
                }
            });
        }

        /// <summary>
        /// 进入游戏时检查公会信息小红点
        /// </summary>
        public void GetGuildJoinedDialogMsg(Action cb = null)
        {
            // 获取申请被邀请对话列表
            GetOtherInviteMeList((success1) =>
            {
                if (success1)
                {
                    // Only a master also loads the join requests to the guild; other members
                    // finish after the invite list alone.
                    if (Client.Ins.Player.Me.isGuildMaster)
                    {
                        GetOtherRequestMyGuildList((success2) =>
                        {
                            if (success2)
                            {
                                cb?.Invoke();
                            }
                        });
                    }
                    else
                    {
                        cb?.Invoke();
                    }
                }
            });
        }

        /// <summary>
        /// 定时刷新申请红点
        /// </summary>
        public void RefreshGuildReqRedPoint()
        {
            // Fetches now, then removes the timer before adding it, so repeated calls keep one
            // 60-interval timer instead of stacking them.
            if (isUnlocked)
            {
                GetGuildRedPoint();
                Singleton<Utility>.Ins.RemoveUpdateTimer(60, GetGuildRedPoint);
                Singleton<Utility>.Ins.AddUpdateTimer(60, GetGuildRedPoint);
            }
        }

        public void AutoCollectCropHelp(Action<List<(int, int)>> cb = null)
        {
            // Collects only when the player has a crop help entry of their own, passing true so
            // the server deletes the entries; otherwise cb gets null rather than an empty list.
            if (GuildHelpList.Values.FirstOrDefault((it) => it.uid == Client.Ins.Player.Me.ID && it.requestType == GuildHelpType.Crop) != null)
            {
                CollectCropHelp((reward) =>
                {
                    Singleton<EffectManager>.Ins.GetReward(reward);
                    cb?.Invoke(reward);
                }, true);
            }
            else
            {
                cb?.Invoke(null);
            }
        }

        /// <summary>
        /// Caps the value drawn from autoHelpDoneWeightList by the guild's member count; a draw of
        /// 5 in a 3-member guild returns 3.
        /// </summary>
        public int GetRandomHelpCount()
        {
            return Mathf.Min(autoHelpDoneWeightList.GetRandomValueWithWeight(), Client.Ins.Player.Me.GuildInfo.memberCount);
        }
        /// <summary>
        /// Empty handler registered on OnRequstDataStateChanged in InitData.
        /// </summary>
        private void OnRequestDataStateChanged(ClientEvent e = null, params object[] args)
        {
        }
    }
}
