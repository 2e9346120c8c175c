// Friend.*, Home.*, Guild.* and Mail.* of the game server stand-in: friends, requests, visits,
// likes and cakes; guilds with members, requests, invites, help and chat; each player's mail.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class SocialApi
    {
        public static void Register()
        {
            // ---- friends ----
            Api.On("Friend.getFriendList", c => Reply.Ok(Api.Arr(c.Me.Friends.Select(Store.Get).Where(f => f != null).Select(f => FriendJson(f, c.Me)))));
            Api.On("Friend.ignoreAccess", c => { c.Me.Visitors.Clear(); return Reply.Ok(true); });
            Api.On("Friend.referFriend", c => Reply.Ok(Api.Arr(Strangers(c.Me).OrderByDescending(p => p.LastSeen).Take(10).Select(f => FriendJson(f, c.Me)))));
            Api.On("Friend.searchUser", c =>
            {
                var q = c.Str("name", "");
                var found = Strangers(c.Me, true).Where(p => p.Id.ToString() == q || (q.Length > 0 && (p.Name ?? "").IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0));
                return Reply.Ok(Api.Arr(found.Take(20).Select(f => FriendJson(f, c.Me))));
            });
            Api.On("Friend.getReqCount", c => Reply.Ok(new JsonObject { ["count"] = c.Me.Requests.Count }));
            Api.On("Friend.getReqList", c => Reply.Ok(Api.Arr(c.Me.Requests.Keys.Select(Store.Get).Where(f => f != null).Select(f => FriendJson(f, c.Me)))));
            Api.On("Friend.request", c => { Request(c.Me, c.Int("uid")); return Reply.Ok(true); });
            Api.On("Friend.requestByIds", c => { foreach (var id in c.Ints("ids")) Request(c.Me, id, false); return Reply.Ok(true); });
            Api.On("Friend.accept", c => Reply.Ok(FriendJson(Accept(c.Me, c.Int("uid")), c.Me)));
            Api.On("Friend.assentAllApply", c => Reply.Ok(Api.Arr(c.Me.Requests.Keys.ToList().Select(id => FriendJson(Accept(c.Me, id), c.Me)))));
            Api.On("Friend.refuse", c => { c.Me.Requests.Remove(c.Int("uid")); return Reply.Ok(true); });
            Api.On("Friend.refuseList", c => { c.Me.Requests.Clear(); return Reply.Ok(true); });
            Api.On("Friend.deleteFriend", c =>
            {
                var f = Store.Get(c.Int("uid"));
                c.Me.Friends.Remove(c.Int("uid"));
                f?.Friends.Remove(c.Me.Id);
                return Reply.Ok(true);
            });
            Api.On("Friend.accessInfo", c => Reply.Ok(Api.Arr(c.Me.Visitors.OrderByDescending(v => v.Value.Time).Select(v => Store.Get(v.Key)).Where(f => f != null).Select(f => FriendJson(f, c.Me)))));
            Api.On("Friend.accessFriend", AccessFriend);
            Api.On("Friend.getCakeInfoById", c => Reply.Ok(CakeInfo(Need(c.Int("uid")), c.Me)));
            Api.On("Friend.stealVeGeTables", EatCake);
            Api.On("Friend.Like", c =>
            {
                foreach (var id in c.Ints("ids"))
                {
                    var f = Store.Get(id);
                    if (f == null || c.Me.LikedToday.Contains(id)) continue;
                    c.Me.LikedToday.Add(id);
                    f.LikedBy[c.Me.Id] = false;
                    f.LikeCount++;
                }
                return Reply.Ok(true);
            });
            Api.On("Friend.LikeReward", c =>
            {
                int n = 0;
                foreach (var id in c.Ints("ids"))
                    if (c.Me.LikedBy.TryGetValue(id, out var got) && !got) { c.Me.LikedBy[id] = true; n++; }
                return Reply.Ok(n);
            });
            Api.On("Friend.GetLikeCount", c => Reply.Ok((c["id"] == null ? c.Me : Need(c.Int("id"))).LikeCount));
            Api.On("Friend.LikeClear", c => { c.Me.LikedBy.Clear(); c.Me.LikeCount = 0; return Reply.Ok(true); });

            Api.On("Home.getCakeReward", c =>
            {
                int n = c.Me.CakeEaters.Count;
                c.Me.CakeEaters.Clear();
                return Reply.Ok(n);
            });

            // ---- guild ----
            Api.On("Guild.getRedPoints", RedPoints);
            Api.On("Guild.renewRedPointTime", c =>
            {
                var t = c.Int("type");
                if (t == 0) c.Me.GuildSeenRequest = Rules.Now;
                else if (t == 1) c.Me.GuildSeenHelp = Rules.Now;
                else c.Me.GuildSeenChat = Rules.Now;
                return Reply.Ok(true);
            });
            Api.On("Guild.Create", CreateGuild);
            Api.On("Guild.updateGuild", c =>
            {
                var g = MyGuild(c.Me, true);
                g.Name = UniqueName(c.Str("name", g.Name), g.Id);
                g.Declaration = c.Str("declaration", g.Declaration);
                g.Icon = c.Int("icon", g.Icon);
                g.Background = c.Int("background", g.Background);
                g.Country = c.Int("country", g.Country);
                g.Type = c.Int("guildType", c.Int("type", g.Type));
                return Reply.Ok(GuildJson(g, c.Me));
            });
            Api.On("Guild.GetInfo", c => Reply.Ok(Store.S.Guilds.TryGetValue(c.Me.GuildId, out var g) ? GuildJson(g, c.Me) : new JsonObject()));
            Api.On("Guild.GetMember", c =>
            {
                var g = MyGuild(c.Me);
                return Reply.Ok(Api.Arr(g.Members.Select(m => MemberJson(g, m.Key, c.Me)).Where(x => x != null)));
            });
            Api.On("Guild.Search", c =>
            {
                IEnumerable<Guild> gs = Store.S.Guilds.Values;
                if (c["id"] != null) gs = gs.Where(g => g.Id == c.Int("id"));
                if (c["name"] != null) gs = gs.Where(g => g.Name.IndexOf(c.Str("name"), StringComparison.OrdinalIgnoreCase) >= 0);
                if (c["flag"] != null) gs = gs.Where(g => g.Country == c.Int("flag"));
                return Reply.Ok(Api.Arr(gs.Where(g => g.Id != c.Me.GuildId).Take(30).Select(g => GuildJson(g, c.Me))));
            });
            Api.On("Guild.getPlayerInviteInfo", c => Reply.Ok(Api.Arr(Store.S.Guilds.Values
                .Where(g => g.Invites.ContainsKey(c.Me.Id) && g.Invites[c.Me.Id].State == 1)
                .Select(g => ReqJson(g.Invites[c.Me.Id], Store.Get(g.Invites[c.Me.Id].By) ?? c.Me, g, c.Me)))));
            Api.On("Guild.getRequestList", c =>
            {
                var g = MyGuild(c.Me);
                var list = c.Int("type", 1) == 2 ? g.Invites : g.Requests;
                return Reply.Ok(Api.Arr(list.Where(r => Store.Get(r.Key) != null).Select(r => ReqJson(r.Value, Store.Get(r.Key), g, c.Me))));
            });
            Api.On("Guild.getInviteList", c => Reply.Ok(Api.Arr(Store.S.Guilds.Values
                .Where(g => g.Requests.ContainsKey(c.Me.Id))
                .Select(g => ReqJson(g.Requests[c.Me.Id], c.Me, g, c.Me)))));
            Api.On("Guild.GetUserCanInvite", c =>
            {
                var p = Need(c.Int("uid"));
                return Reply.Ok(p.GuildId == 0 && !InvitedBy(c.Me, p));
            });
            Api.On("Guild.RequestJoin", RequestJoin);
            Api.On("Guild.CancelRequestJoin", c =>
            {
                if (Store.S.Guilds.TryGetValue(c.Int("guildId"), out var g)) g.Requests.Remove(c.Me.Id);
                return Reply.Ok(true);
            });
            Api.On("Guild.AgreeInvite", c =>
            {
                var g = NeedGuild(c.Int("guildId"));
                if (!g.Invites.TryGetValue(c.Me.Id, out var inv) || inv.State != 1) throw new GameError("Guild_InviteInvalid");
                Join(g, c.Me);
                inv.State = 2;
                return Reply.Ok(GuildJson(g, c.Me));
            });
            Api.On("Guild.RefuseInvite", c =>
            {
                var g = NeedGuild(c.Int("guildId"));
                if (g.Invites.TryGetValue(c.Me.Id, out var inv)) inv.State = 3;
                return Reply.Ok(true);
            });
            Api.On("Guild.Leave", c => { LeaveGuild(c.Me); return Reply.Ok(true); });
            Api.On("Guild.InviteJoin", c =>
            {
                var g = MyGuild(c.Me, true);
                var p = Need(c.Int("uid"));
                if (p.GuildId != 0) throw new GameError("Guild_AlreadyInGuild");
                g.Invites[p.Id] = new GuildReq { By = c.Me.Id, Time = Rules.Now };
                return Reply.Ok(true);
            });
            Api.On("Guild.AgreeRequest", c =>
            {
                var g = MyGuild(c.Me, true);
                var p = Need(c.Int("uid"));
                if (!g.Requests.TryGetValue(p.Id, out var r) || r.State != 1) throw new GameError("Guild_RequestInvalid");
                Join(g, p);
                r.State = 2;
                return Reply.Ok(true);
            });
            Api.On("Guild.RefuseRequest", c =>
            {
                var g = MyGuild(c.Me, true);
                if (g.Requests.TryGetValue(c.Int("uid"), out var r)) r.State = 3;
                return Reply.Ok(true);
            });
            Api.On("Guild.Kickout", c =>
            {
                var g = MyGuild(c.Me, true);
                var p = Need(c.Int("uid"));
                if (p.Id == c.Me.Id || !g.Members.ContainsKey(p.Id)) throw new GameError("Guild_NotMember");
                LeaveGuild(p);
                return Reply.Ok(true);
            });
            Api.On("Guild.getRestHelpTime", c => Reply.Ok(new JsonObject
            {
                ["speed"] = Math.Max(0, c.Me.SpeedHelpAt + Rules.HelpCooldown - Rules.Now),
                ["crop"] = Math.Max(0, c.Me.CropHelpAt + Rules.HelpCooldown - Rules.Now),
                ["todayHelpLeft"] = Math.Max(0, Rules.DailyHelps - c.Me.HelpToday),
            }));
            Api.On("Guild.GetHelp", c =>
            {
                var g = MyGuild(c.Me);
                return Reply.Ok(Api.Arr(g.Helps.Select(h => HelpJson(h, c.Me))));
            });
            Api.On("Guild.RequestHelp", RequestHelp);
            Api.On("Guild.Help", GiveHelp);
            Api.On("Guild.CollectHelp", CollectHelp);
            Api.On("Guild.GetMsg", c =>
            {
                var g = MyGuild(c.Me);
                return Reply.Ok(Api.Arr(Enumerable.Reverse(g.Chats).Select(m =>
                {
                    var u = Store.Get(m.Uid);
                    var o = u != null ? Api.User(u, c.Me) : new JsonObject();
                    o["uid"] = m.Uid; o["msg"] = m.Msg; o["type"] = m.Type; o["time"] = m.Time;
                    return (JsonNode)o;
                })));
            });
            Api.On("Guild.SendMsg", c =>
            {
                var g = MyGuild(c.Me);
                var msg = c.Str("msg", "");
                if (msg.Length == 0) throw new GameError("Guild_EmptyMsg");
                g.Chats.Add(new Chat { Uid = c.Me.Id, Msg = msg, Time = Rules.Now });
                if (g.Chats.Count > 100) g.Chats.RemoveAt(0);
                return Reply.Ok(true);
            });

            // ---- mail ----
            Api.On("Mail.CheckNewMail", c => Reply.Ok(Mails(c.Me).Any(m => !m.Read || (m.Items.Count > 0 && !m.Rewarded))));
            Api.On("Mail.FetchMailList", c => Reply.Ok(Api.Arr(Mails(c.Me).Select(m => (JsonNode)new JsonObject
            {
                ["id"] = m.Id,
                ["sender"] = m.Sender,
                ["title"] = m.Title,
                ["sendTime"] = m.SendTime,
                ["state"] = m.Read ? 1 : 0,
                ["items"] = m.Items.Count > 0,
                ["reward"] = m.Rewarded,
                ["rewards"] = m.Items.DeepClone(),
            }))));
            Api.On("Mail.GetDetail", c =>
            {
                var m = NeedMail(c.Me, c.Int("mailId"));
                m.Read = true;
                return Reply.Ok(new JsonObject { ["content"] = m.Content, ["validTime"] = m.ValidTime, ["items"] = m.Items.DeepClone(), ["reward"] = m.Items.Count > 0 && !m.Rewarded });
            });
            Api.On("Mail.GetReward", c => Reply.Ok(TakeMail(NeedMail(c.Me, c.Int("mailId")))));
            Api.On("Mail.ReceiveAll", c => Reply.Ok(Api.Arr(c.Ints("mailIds").Select(id => c.Me.Mails.FirstOrDefault(m => m.Id == id))
                .Where(m => m != null && m.Items.Count > 0 && !m.Rewarded).Select(m => (JsonNode)TakeMail(m)))));
            Api.On("Mail.DelMail", c => { c.Me.Mails.RemoveAll(m => m.Id == c.Int("mailId")); return Reply.Ok(true); });
            Api.On("Mail.DelRead", c =>
            {
                var ids = c.Ints("mailIds");
                c.Me.Mails.RemoveAll(m => ids.Contains(m.Id) && (m.Rewarded || (m.Items.Count == 0 && m.Read)));
                return Reply.Ok(true);
            });
        }

        public static Player Need(int id) => Store.Get(id) ?? throw new GameError("Server_UserNotFound");

        // ---- friends ----

        /// <summary>The helper friend every new player starts with; its cakes stay local to the client, its home is
        /// the one a visit shows (the friend guide eats its cake there).</summary>
        public static void MeetNpc(Player p)
        {
            var npc = Store.All.FirstOrDefault(x => x.Npc);
            if (npc == null)
            {
                npc = new Player { Id = Store.S.NextPlayerId++, Name = "NPC", Npc = true, LoginKey = "npc", Level = 10, Created = Rules.Now, CakeClock = Rules.Now, LastSeen = Rules.Now };
                Store.S.Players[npc.Id] = npc;
                // The cake's spot restored, as the cake shows only there.
                Store.WriteBlob(npc.Id, "HomeData", TerraceHome(1));
            }
            if (!p.Friends.Contains(npc.Id)) p.Friends.Add(npc.Id);
        }

        /// <summary>
        /// The two other players of the world, made once: Mia (level 12, a level-2 home, master of the guild
        /// "Maple Lodge" that takes requests, with her own request for wheat and a chat line) and Leo (level 8, a level-1 home, in
        /// no guild). Each new player finds their friend requests, a like from Mia, an invitation to Mia's
        /// guild and three mails (a gift from the game, a note from Mia, points and wheat from Leo).
        /// </summary>
        public static void MeetNeighbours(Player p)
        {
            var mia = Neighbour("Mia", 12, 2, 12, 2);
            var leo = Neighbour("Leo", 8, 3, 13, 1);
            if (mia.GuildId == 0)
            {
                var g = new Guild { Id = Store.S.NextGuildId++, Name = "Maple Lodge", Declaration = "Neighbours welcome", Icon = 1, Background = 1, Country = mia.Flag, Type = 2, Creator = mia.Id };
                Store.S.Guilds[g.Id] = g;
                Join(g, mia, 1);
                g.Helps.Add(new Help { Id = Store.S.NextHelpId++, Uid = mia.Id, Type = 0, ItemId = 9, Count = 3, Time = Rules.Now });
                g.Chats.Add(new Chat { Uid = mia.Id, Msg = "Welcome to Maple Lodge!", Time = Rules.Now });
            }
            p.Requests[mia.Id] = Rules.Now;
            p.Requests[leo.Id] = Rules.Now;
            p.LikedBy[mia.Id] = false;
            p.LikeCount++;
            Store.S.Guilds[mia.GuildId].Invites[p.Id] = new GuildReq { By = mia.Id, Time = Rules.Now };
            SendMail(p, "Welcome", "A gift to start with.", new JsonArray(new JsonArray(1, 100), new JsonArray(2, 5)));
            SendMail(p, "Hello neighbour", "Come and see my home!", null, "Mia");
            SendMail(p, "From Leo", "Some points for your home, and wheat.", new JsonArray(new JsonArray(11, 20), new JsonArray(9, 2)), "Leo");
        }

        /// <summary>A neighbour, made once with a home as its client's upload would leave it (a visit reads it), its cake
        /// on its terrace.</summary>
        static Player Neighbour(string name, int level, int flag, int avatar, byte homeLevel)
        {
            var n = Store.All.FirstOrDefault(x => x.Neighbour && x.Name == name);
            if (n != null) return n;
            n = new Player { Id = Store.S.NextPlayerId++, Name = name, Neighbour = true, LoginKey = "neighbour:" + name, Level = level, Flag = flag, Avatar = avatar, Created = Rules.Now, CakeClock = Rules.Now, LastSeen = Rules.Now };
            Store.S.Players[n.Id] = n;
            Store.WriteBlob(n.Id, "HomeData", TerraceHome(homeLevel));
            return n;
        }

        /// <summary>The neighbours in no guild ask to join a new guild (joining at once an open one).</summary>
        static void NeighboursApply(Guild g)
        {
            if (g.Type == 3) return;
            foreach (var n in Store.All.Where(x => x.Neighbour && x.GuildId == 0).ToList())
            {
                if (g.Type == 1) Join(g, n);
                g.Requests[n.Id] = new GuildReq { State = g.Type == 1 ? 2 : 1, By = n.Id, Time = Rules.Now };
            }
        }

        static IEnumerable<Player> Strangers(Player me, bool withFriends = false) =>
            Store.All.Where(p => !p.Npc && p.Id != me.Id && (withFriends || (!me.Friends.Contains(p.Id) && !p.Requests.ContainsKey(me.Id))));

        static JsonObject FriendJson(Player f, Player me)
        {
            var o = Api.User(f, me);
            me.Visitors.TryGetValue(f.Id, out var visit);
            o["apply"] = f.Requests.ContainsKey(me.Id);
            o["accessTime"] = visit?.Time ?? 0;
            o["eat"] = visit?.Eat ?? false;
            o["stealCakeNum"] = f.StealCakeNum;
            o["cakeNum"] = Cakes(f);
            o["meLike"] = me.LikedToday.Contains(f.Id) ? 1 : 0;
            o["targetLike"] = me.LikedBy.ContainsKey(f.Id) ? 1 : 0;
            o["targetLikeReward"] = me.LikedBy.TryGetValue(f.Id, out var got) && got ? 1 : 0;
            return o;
        }

        static void Request(Player me, int uid, bool strict = true)
        {
            var f = Store.Get(uid);
            if (f == null || f.Id == me.Id || f.Npc) { if (strict) throw new GameError("Server_UserNotFound"); return; }
            if (me.Friends.Contains(uid)) { if (strict) throw new GameError("Friend_AlreadyFriend"); return; }
            if (me.Requests.ContainsKey(uid)) { Accept(me, uid); return; }
            f.Requests[me.Id] = Rules.Now;
        }

        static Player Accept(Player me, int uid)
        {
            var f = Need(uid);
            if (!me.Requests.Remove(uid) && !me.Friends.Contains(uid)) throw new GameError("Friend_NoRequest");
            if (me.Friends.Count >= Rules.FriendMax) throw new GameError("Friend_Full");
            if (!me.Friends.Contains(uid)) me.Friends.Add(uid);
            if (!f.Friends.Contains(me.Id)) f.Friends.Add(me.Id);
            f.Requests.Remove(me.Id);
            return f;
        }

        static Reply AccessFriend(Ctx c)
        {
            var f = Need(c.Int("uid"));
            if (!f.Npc)
            {
                f.Visitors.TryGetValue(c.Me.Id, out var v);
                f.Visitors[c.Me.Id] = new Visit { Time = Rules.Now, Eat = v?.Eat ?? false };
            }
            PbMap.Load(f.Id, "HomeData").Entries.TryGetValue("Home", out var home);
            var o = CakeInfo(f, c.Me);
            o["Npc"] = f.Npc;
            o["cakeInfo"] = CakeInfo(f, c.Me);
            o["eatTime"] = Rules.DailyCakeEat - c.Me.StealCakeNum;
            o["homeData"] = new JsonObject { ["Home"] = Convert.ToBase64String(home ?? Zip.Deflate(new byte[0])) };
            return Reply.Ok(o);
        }

        /// <summary>A Home save as a client's upload leaves it: Auth.PbHome { Level, RoomInfoArray = { { RoomID = 1, IsUnlock,
        /// DecoratePosInfoDict = { { PosID = 1801004, IsUnlock, ItemID = 10004 } } } } }: room 1 and its terrace restored.</summary>
        static byte[] TerraceHome(byte level)
        {
            var home = new PbMap();
            home.Entries["Home"] = Zip.Deflate(new byte[] { 0x08, level, 0x22, 0x0F, 0x08, 0x01, 0x10, 0x01, 0x1A, 0x09, 0x08, 0xAC, 0xF6, 0x6D, 0x10, 0x01, 0x18, 0x94, 0x4E });
            return home.ToBytes();
        }

        /// <summary>The player's home level: the Home save's PbHome.Level, field 1 (1 before any upload).</summary>
        static int HomeLevel(Player p)
        {
            PbMap.Load(p.Id, "HomeData").Entries.TryGetValue("Home", out var home);
            return home == null ? 1 : Math.Max(1, (int)PbMap.VarintField(Zip.Inflate(home), 1));
        }

        /// <summary>The MaxCake of the owner's home level (HomeLevel table; the level is the Home save's PbHome.Level, field 1).</summary>
        static int MaxCake(Player p)
        {
            var row = GameConfig.Table("HomeLevel").FirstOrDefault(r => GameConfig.Int(r, "ID") == HomeLevel(p));
            return row == null ? 0 : GameConfig.Int(row, "MaxCake");
        }

        /// <summary>Cakes recover one per Rules.CakeRecover seconds up to the home's MaxCake.</summary>
        static int Cakes(Player p)
        {
            var now = Rules.Now;
            int max = MaxCake(p);
            if (p.CakeNum >= max) { p.CakeNum = max; p.CakeClock = now; return p.CakeNum; }
            while (p.CakeNum < max && now - p.CakeClock >= Rules.CakeRecover)
            {
                p.CakeNum++;
                p.CakeClock += Rules.CakeRecover;
            }
            if (p.CakeNum >= max) p.CakeClock = now;
            return p.CakeNum;
        }

        static JsonObject CakeInfo(Player owner, Player viewer)
        {
            var n = Cakes(owner);
            var o = new JsonObject
            {
                ["cakeNum"] = n,
                ["restoreCakeTime"] = n >= MaxCake(owner) ? 0 : Rules.CakeRecover - (Rules.Now - owner.CakeClock),
                ["CakeEatToday"] = viewer.AteFrom.Contains(owner.Id),
            };
            if (owner.Id == viewer.Id)
            {
                o["eatCakeInfo"] = Api.Arr(owner.CakeEaters.Select(Store.Get).Where(e => e != null)
                    .Select(e => (JsonNode)new JsonObject { ["eatCakeLevel"] = HomeLevel(e), ["avatar"] = e.Avatar?.DeepClone(), ["name"] = e.Name }));
                // The rewards wait until the day ends (Api.Touch clears them).
                o["rewardClearTime"] = owner.CakeEaters.Count == 0 ? 0 : (Rules.DayIndex + 1) * 86400L + Rules.Epoch - Rules.Now;
            }
            return o;
        }

        static Reply EatCake(Ctx c)
        {
            var f = Need(c.Int("uid"));
            if (c.Me.StealCakeNum >= Rules.DailyCakeEat) throw new GameError("Home_CakeEatLimit");
            if (c.Me.AteFrom.Contains(f.Id)) throw new GameError("Home_CakeEatenToday");
            if (!f.Npc)
            {
                if (Cakes(f) <= 0) throw new GameError("Home_NoCake");
                if (f.CakeNum == MaxCake(f)) f.CakeClock = Rules.Now;
                f.CakeNum--;
                f.CakeEaters.Add(c.Me.Id);
                f.Visitors[c.Me.Id] = new Visit { Time = Rules.Now, Eat = true };
            }
            c.Me.AteFrom.Add(f.Id);
            c.Me.StealCakeNum++;
            return Reply.Ok(c.Me.StealCakeNum);
        }

        // ---- guild ----

        public static JsonObject GuildJson(Guild g, Player viewer)
        {
            var o = new JsonObject
            {
                ["id"] = g.Id,
                ["name"] = g.Name,
                ["declaration"] = g.Declaration,
                ["icon"] = g.Icon,
                ["background"] = g.Background,
                ["creator"] = g.Creator,
                ["country"] = g.Country,
                ["type"] = g.Type,
                ["memberCount"] = g.Members.Count,
                ["isRequested"] = viewer != null && g.Requests.TryGetValue(viewer.Id, out var r) && r.State == 1,
            };
            if (viewer != null && g.Members.TryGetValue(viewer.Id, out var m)) o["duty"] = m.Duty;
            return o;
        }

        static JsonNode MemberJson(Guild g, int uid, Player viewer)
        {
            var p = Store.Get(uid);
            if (p == null) return null;
            var o = Api.User(p, viewer);
            o["duty"] = g.Members[uid].Duty;
            o["prestige"] = g.Members[uid].Prestige;
            return o;
        }

        static JsonNode ReqJson(GuildReq r, Player user, Guild g, Player viewer) =>
            new JsonObject { ["state"] = r.State, ["time"] = r.Time, ["user"] = Api.User(user, viewer), ["guild"] = GuildJson(g, viewer) };

        public static bool InvitedBy(Player viewer, Player p) =>
            Store.S.Guilds.TryGetValue(viewer.GuildId, out var g) && g.Invites.TryGetValue(p.Id, out var i) && i.State == 1;

        static Guild MyGuild(Player me, bool master = false)
        {
            if (!Store.S.Guilds.TryGetValue(me.GuildId, out var g)) throw new GameError("Guild_NotInGuild");
            if (master && g.Members[me.Id].Duty != 1) throw new GameError("Guild_NotMaster");
            return g;
        }

        static Guild NeedGuild(int id) => Store.S.Guilds.TryGetValue(id, out var g) ? g : throw new GameError("Guild_NotFound");

        static string UniqueName(string name, int self)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new GameError("Guild_NameEmpty");
            if (Store.S.Guilds.Values.Any(g => g.Id != self && g.Name.Equals(name, StringComparison.OrdinalIgnoreCase))) throw new GameError("Guild_NameUsed");
            return name;
        }

        static Reply CreateGuild(Ctx c)
        {
            if (c.Me.GuildId != 0) throw new GameError("Guild_AlreadyInGuild");
            var g = new Guild
            {
                Id = Store.S.NextGuildId++,
                Name = UniqueName(c.Str("name", ""), 0),
                Declaration = c.Str("declaration", ""),
                Country = c.Int("country"),
                Icon = c.Int("icon"),
                Background = c.Int("background"),
                Type = c.Int("type", 1),
                Creator = c.Me.Id,
            };
            Store.S.Guilds[g.Id] = g;
            Join(g, c.Me, 1);
            NeighboursApply(g);
            return Reply.Ok(GuildJson(g, c.Me));
        }

        static void Join(Guild g, Player p, int duty = 10)
        {
            if (p.GuildId != 0) throw new GameError("Guild_AlreadyInGuild");
            if (g.Members.Count >= Rules.GuildMaxMembers) throw new GameError("Guild_Full");
            g.Members[p.Id] = new Member { Duty = duty, Joined = Rules.Now };
            p.GuildId = g.Id;
            foreach (var other in Store.S.Guilds.Values) other.Requests.Remove(p.Id);
        }

        public static void LeaveGuild(Player p)
        {
            if (!Store.S.Guilds.TryGetValue(p.GuildId, out var g)) { p.GuildId = 0; return; }
            var wasMaster = g.Members.TryGetValue(p.Id, out var m) && m.Duty == 1;
            g.Members.Remove(p.Id);
            g.Helps.RemoveAll(h => h.Uid == p.Id);
            p.GuildId = 0;
            if (g.Members.Count == 0) Store.S.Guilds.Remove(g.Id);
            else if (wasMaster) g.Members.OrderBy(x => x.Value.Joined).First().Value.Duty = 1;
        }

        static Reply RequestJoin(Ctx c)
        {
            var g = NeedGuild(c.Int("guildId"));
            if (c.Me.GuildId != 0) throw new GameError("Guild_AlreadyInGuild");
            if (g.Type == 3) throw new GameError("Guild_InviteOnly");
            if (g.Type == 1)
            {
                Join(g, c.Me);
                g.Requests[c.Me.Id] = new GuildReq { State = 2, By = c.Me.Id, Time = Rules.Now };
            }
            else g.Requests[c.Me.Id] = new GuildReq { By = c.Me.Id, Time = Rules.Now };
            return Reply.Ok(true);
        }

        static Reply RedPoints(Ctx c)
        {
            var invites = Store.S.Guilds.Values.Count(g => g.Invites.TryGetValue(c.Me.Id, out var i) && i.State == 1);
            var list = new JsonObject { ["guild"] = 0, ["help"] = 0, ["chat"] = 0 };
            if (Store.S.Guilds.TryGetValue(c.Me.GuildId, out var mine))
            {
                var master = mine.Members[c.Me.Id].Duty == 1;
                list["guild"] = master ? mine.Requests.Count(r => r.Value.State == 1 && r.Value.Time > c.Me.GuildSeenRequest) : 0;
                list["help"] = mine.Helps.Count(h => h.Uid != c.Me.Id && h.Time > c.Me.GuildSeenHelp && h.HelpCount < h.Count);
                list["chat"] = mine.Chats.Count(m => m.Uid != c.Me.Id && m.Time > c.Me.GuildSeenChat);
            }
            var detail = invites > 0 ? new JsonObject { ["guild"] = invites } : new JsonObject();
            return Reply.Ok(new JsonObject { ["detail"] = detail, ["list"] = list });
        }

        static JsonNode HelpJson(Help h, Player viewer)
        {
            var u = Store.Get(h.Uid);
            var o = u != null ? Api.User(u, viewer) : new JsonObject();
            o["id"] = h.Id;
            o["uid"] = h.Uid;
            o["type"] = h.Type;
            o["itemId"] = h.ItemId;
            o["count"] = h.Count;
            o["helpCount"] = h.HelpCount;
            o["collectCount"] = h.CollectCount;
            o["requestTime"] = h.Time;
            o["itemUid"] = h.ItemUid;
            o["canUse"] = h.Uid != viewer.Id && !h.Helpers.Contains(viewer.Id) && h.HelpCount < h.Count;
            return o;
        }

        /// <summary>Help type 0 (GuildHelpType.Crop) asks for crops; the others speed up the item named by itemUid.</summary>
        static Reply RequestHelp(Ctx c)
        {
            var g = MyGuild(c.Me);
            var itemUid = c.Int("itemUid");
            bool crop = c.Int("type") == 0;
            var last = crop ? c.Me.CropHelpAt : c.Me.SpeedHelpAt;
            if (Rules.Now - last < Rules.HelpCooldown) throw new GameError("Guild_HelpCooldown");
            if (crop) c.Me.CropHelpAt = Rules.Now; else c.Me.SpeedHelpAt = Rules.Now;
            g.Helps.RemoveAll(h => h.Uid == c.Me.Id && (h.Type == 0) == crop && h.CollectCount >= h.Count);
            var help = new Help
            {
                Id = Store.S.NextHelpId++,
                Uid = c.Me.Id,
                Type = c.Int("type"),
                ItemId = c.Int("itemId"),
                Count = Math.Max(1, c.Int("count", 1)),
                ItemUid = itemUid,
                Time = Rules.Now,
            };
            // The helps the client counts as given at once (randomCount), up to the count asked.
            help.HelpCount = Math.Min(help.Count, Math.Max(0, c.Int("randomCount")));
            g.Helps.Add(help);
            return Reply.Ok(HelpJson(help, c.Me));
        }

        static Reply GiveHelp(Ctx c)
        {
            var g = MyGuild(c.Me);
            var h = g.Helps.FirstOrDefault(x => x.Id == c.Int("id")) ?? throw new GameError("Guild_HelpNotFound");
            if (h.Uid == c.Me.Id || h.Helpers.Contains(c.Me.Id) || h.HelpCount >= h.Count) throw new GameError("Guild_CannotHelp");
            if (c.Me.HelpToday >= Rules.DailyHelps) throw new GameError("Guild_HelpLimit");
            h.Helpers.Add(c.Me.Id);
            h.HelpCount++;
            c.Me.HelpToday++;
            g.Members[c.Me.Id].Prestige++;
            return Reply.Ok(HelpJson(h, c.Me));
        }

        static Reply CollectHelp(Ctx c)
        {
            var g = MyGuild(c.Me);
            bool speed = c.Bool("isSpeed");
            var got = new JsonArray();
            foreach (var h in g.Helps.Where(h => h.Uid == c.Me.Id && (h.Type != 0) == speed).ToList())
            {
                int num = h.HelpCount - h.CollectCount;
                h.CollectCount = h.HelpCount;
                got.Add(new JsonObject { ["id"] = h.Id, ["helpCount"] = h.HelpCount, ["collectCount"] = h.CollectCount, ["num"] = num });
                if (c.Bool("delete") && h.HelpCount >= h.Count) g.Helps.Remove(h);
            }
            return Reply.Ok(got);
        }

        // ---- mail ----

        static IEnumerable<Mail> Mails(Player p)
        {
            p.Mails.RemoveAll(m => m.ValidTime > 0 && m.ValidTime < Rules.Now);
            return p.Mails.OrderByDescending(m => m.SendTime);
        }

        static Mail NeedMail(Player p, int id) => p.Mails.FirstOrDefault(m => m.Id == id) ?? throw new GameError("Mail_NotFound");

        static JsonArray TakeMail(Mail m)
        {
            if (m.Items.Count == 0 || m.Rewarded) throw new GameError("Received");
            m.Rewarded = true;
            m.Read = true;
            return (JsonArray)m.Items.DeepClone();
        }

        /// <summary>Puts a mail in a player's box (Admin.sendMail and server events).</summary>
        public static void SendMail(Player p, string title, string content, JsonArray items, string sender = "System", long validDays = 30)
        {
            p.Mails.Add(new Mail
            {
                Id = Store.S.NextMailId++,
                Sender = sender,
                Title = title,
                Content = content,
                Items = items ?? new JsonArray(),
                SendTime = Rules.Now,
                ValidTime = validDays > 0 ? Rules.Now + validDays * 86400 : 0,
            });
        }
    }
}
