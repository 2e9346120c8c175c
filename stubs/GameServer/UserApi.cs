// User.* and Storage.* of the game server stand-in: sign-in (the same udid or bound account gives the
// same player), profile changes, account binding, and the saves with their upload times.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class UserApi
    {
        public static void Register()
        {
            Api.On("User.CheckUpdate", c => Reply.Ok(Rules.VersionAllowed(c.Str("version"))));
            Api.On("User.Login", c => Login(c));
            Api.On("User.superLogin", c => Login(c));
            Api.On("User.Reconnect", c => Reply.Ok(LoginInfo(c.Me, false)));
            Api.On("User.Logout", Logout);
            // The callers' meaning: User.logout is the deletion behind the six-digit code (LogoutDialog), User.deleteGameData
            // the sign-out of a bound account (SignOutDialog), which keeps the account and its binds.
            Api.On("User.logout", DeletePlayer);
            Api.On("User.getServerTime", c => Reply.Ok(Rules.Now));
            Api.On("User.bindAccount", BindAccount);
            Api.On("User.confirmBindAccount", ConfirmBind);
            Api.On("User.deleteGameData", Logout);
            Api.On("User.changeAvatar", c =>
            {
                if (c["avatar"] != null) c.Me.Avatar = c["avatar"].DeepClone();
                if (c["avatarFrame"] != null) c.Me.AvatarFrame = c.Int("avatarFrame");
                if (c["avatarBG"] != null) c.Me.AvatarBG = c.Int("avatarBG");
                return Reply.Ok(true);
            });
            Api.On("User.changeFlag", c => { c.Me.Flag = c.Int("id"); return Reply.Ok(true); });
            Api.On("User.changeLanguage", c => { c.Me.Lang = c.Str("lang", c.Me.Lang); return Reply.Ok(true); });
            Api.On("User.changeLevel", c => { c.Me.Level = Math.Max(c.Me.Level, c.Int("level")); return Reply.Ok(c.Me.Level); });
            Api.On("User.getStealCakeNum", c => Reply.Ok(c.Me.StealCakeNum));
            Api.On("Storage.getUploadTime", c => Reply.Ok(UploadTimes(c.Me).DeepClone()));
            Api.On("Storage.setUploadTime", SetUploadTime);
            Api.On("Storage.getStorageData", c => Reply.Bytes(PbMap.Download(c.Me.Id, "GameData")));
            Api.On("Storage.saveStorageData", c => Upload(c, "GameData"));
            Api.On("Storage.getHomeData", c => Reply.Bytes(PbMap.Download(c.Me.Id, "HomeData")));
            Api.On("Storage.setHomeData", c => Upload(c, "HomeData"));
            Api.On("Storage.getViceIslandData", c => Reply.Bytes(PbMap.Download(c.Me.Id, "ViceIsland")));
            Api.On("Storage.setViceIslandData", c => Upload(c, "ViceIsland"));
            Api.On("Storage.getSubIslandData", c => Reply.Bytes(PbMap.Download(c.Me.Id, "SubIsland_" + c.Int("tag"))));
            Api.On("Storage.setSubIslandData", c => Upload(c, "SubIsland_" + (c.Extra.Length > 0 ? c.Extra[0] : c.Int("tag").ToString())));
        }

        static Reply Login(Ctx c)
        {
            var udid = c.Str("udid", "");
            var data = c["data"] as JsonObject ?? new JsonObject();
            var type = data["type"]?.ToString() ?? "";
            string key;
            if (type == "visitor" || type == "test") key = "udid:" + udid;
            else if (type.Equals("Npc", StringComparison.OrdinalIgnoreCase)) key = "npc:" + udid;
            else
            {
                // The account service's login ("pellatia") names its account by openid.
                var uid = data["UID"]?.ToString() ?? data["openid"]?.ToString();
                if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(uid)) return Reply.Fail("Server_LOGIN_FAIL");
                key = type + ":" + uid;
            }
            if (string.IsNullOrEmpty(udid) && key.StartsWith("udid:")) return Reply.Fail("Server_LOGIN_FAIL");
            Store.S.Logins.TryGetValue(key, out var id);
            var p = Store.Get(id);
            bool newDevice = false;
            if (p == null)
            {
                p = new Player { Id = Store.S.NextPlayerId++, Udid = udid, LoginKey = key, Created = Rules.Now, CakeClock = Rules.Now };
                p.Name = data["name"]?.ToString() ?? ("Player" + p.Id);
                if (!key.StartsWith("udid:") && !key.StartsWith("npc:")) p.Binds.Add(data.DeepClone());
                Store.S.Players[p.Id] = p;
                Store.S.Logins[key] = p.Id;
                SocialApi.MeetNpc(p);
                SocialApi.MeetNeighbours(p);
            }
            else
            {
                newDevice = p.Udid != udid;
                p.Udid = udid;
            }
            p.Token = Guid.NewGuid().ToString("N");
            p.Lang = c.Str("lang", p.Lang);
            p.Timezone = c.Str("timezone", p.Timezone);
            Api.Touch(p);
            return Reply.Ok(LoginInfo(p, newDevice));
        }

        static JsonObject LoginInfo(Player p, bool newDevice)
        {
            var o = Api.User(p);
            o["token"] = p.Token;
            o["binds"] = p.Binds.DeepClone();
            o["monthCard"] = MonthCardLeft(p);
            o["serverTime"] = Rules.Now;
            o["newDevice"] = newDevice;
            o["today"] = new JsonObject { ["DailyVipExpReward"] = p.DailyVipExpReward, ["DailyVipExpGet"] = p.DailyVipExpGet };
            return o;
        }

        static int MonthCardLeft(Player p) => (int)Math.Max(0, p.MonthCardEnd - Rules.Now);

        static Reply Logout(Ctx c)
        {
            c.Me.Token = null;
            return Reply.Ok(true);
        }

        static string BindKey(JsonObject data)
        {
            var type = data?["type"]?.ToString();
            var uid = data?["UID"]?.ToString();
            return string.IsNullOrEmpty(type) || string.IsNullOrEmpty(uid) ? null : type + ":" + uid;
        }

        static Reply BindAccount(Ctx c)
        {
            var data = c["data"] as JsonObject;
            var key = BindKey(data);
            if (key == null) return Reply.Fail("Server_LOGIN_FAIL");
            Store.S.Logins.TryGetValue(key, out var id);
            var other = Store.Get(id);
            if (other != null && other.Id != c.Me.Id)
                return Reply.Ok(new JsonObject { ["state"] = 2, ["data"] = Api.User(other) });
            if (other == null)
            {
                Store.S.Logins[key] = c.Me.Id;
                c.Me.Binds.Add(data.DeepClone());
                var name = data["name"]?.ToString();
                if (!string.IsNullOrEmpty(name)) c.Me.Name = name;
                if (data["photo"] is JsonValue photo && photo.TryGetValue<string>(out _)) c.Me.Avatar = photo.DeepClone();
            }
            return Reply.Ok(new JsonObject { ["state"] = 0 });
        }

        static Reply ConfirmBind(Ctx c)
        {
            var data = c["data"] as JsonObject;
            var key = BindKey(data);
            if (key == null) return Reply.Fail("Server_LOGIN_FAIL");
            Store.S.Logins.TryGetValue(key, out var id);
            var other = Store.Get(id);
            if (c.Bool("useCur") || other == null)
            {
                if (other != null && other.Id != c.Me.Id)
                {
                    var keep = other.Binds.Where(b => BindKey(b as JsonObject) != key).Select(b => b.DeepClone()).ToArray();
                    other.Binds = new JsonArray(keep);
                }
                Store.S.Logins[key] = c.Me.Id;
                c.Me.Binds.Add(data.DeepClone());
            }
            else
            {
                // Keep the old account: this device now signs in to it.
                Store.S.Logins["udid:" + c.Me.Udid] = other.Id;
            }
            return Reply.Ok(true);
        }

        static Reply DeletePlayer(Ctx c)
        {
            var me = c.Me;
            SocialApi.LeaveGuild(me);
            foreach (var p in Store.All)
            {
                p.Friends.Remove(me.Id);
                p.Requests.Remove(me.Id);
                p.Visitors.Remove(me.Id);
                p.LikedBy.Remove(me.Id);
            }
            foreach (var k in Store.S.Logins.Where(kv => kv.Value == me.Id).Select(kv => kv.Key).ToList())
                Store.S.Logins.Remove(k);
            Store.DeleteBlobs(me.Id);
            me.Deleted = true;
            me.Token = null;
            return Reply.Ok(true);
        }

        static JsonObject UploadTimes(Player p)
        {
            foreach (var k in new[] { "Game", "Home", "SubIsland", "ViceIsland" })
                if (!(p.UploadTimes[k] is JsonObject)) p.UploadTimes[k] = new JsonObject();
            return p.UploadTimes;
        }

        static void MergeInto(JsonObject target, JsonObject src)
        {
            foreach (var kv in src.ToList())
            {
                if (kv.Value is JsonObject o)
                {
                    if (!(target[kv.Key] is JsonObject t)) target[kv.Key] = t = new JsonObject();
                    MergeInto(t, o);
                }
                else target[kv.Key] = kv.Value?.DeepClone();
            }
        }

        static Reply SetUploadTime(Ctx c)
        {
            var times = UploadTimes(c.Me);
            foreach (var k in new[] { "Game", "Home", "SubIsland", "ViceIsland" })
                if (c[k] is JsonObject o) MergeInto((JsonObject)times[k], o);
            return Reply.Ok(true);
        }

        static Reply Upload(Ctx c, string kind)
        {
            if (c.Body == null || c.Body.Length == 0) return Reply.Fail("Server_EmptyData");
            try
            {
                PbMap.MergeUpload(c.Me.Id, kind, c.Body);
            }
            catch (Exception e)
            {
                Console.WriteLine("[server] bad upload " + c.Action + ": " + e.Message);
                return Reply.Fail("Server_BadData");
            }
            return Reply.Ok(true);
        }
    }
}
