// Request dispatch of the game server stand-in: finds <Area>/<action> in the path, reads the body
// (JSON written by the client's HttpManager.SimplePost, or the raw bytes of HttpManager.Post), finds
// the player from the session token (header "token"/"Authorization"/query/body), runs the action and
// wraps its answer. Unknown actions are logged and answered with an error the client shows as a tip.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Ctx
    {
        public string Action;
        public JsonObject P = new JsonObject();
        public byte[] Body;
        public string[] Extra;
        public Player Me;

        public JsonNode this[string key] => P[key];
        public int Int(string k, int def = 0) => Api.ToInt(P[k], def);
        public long Long(string k, long def = 0) => P[k] != null && long.TryParse(P[k].ToString(), out var v) ? v : def;
        public string Str(string k, string def = null) => P[k] == null ? def : (P[k] is JsonValue v && v.TryGetValue<string>(out var s) ? s : P[k].ToJsonString());
        public bool Bool(string k, bool def = false)
        {
            var n = P[k];
            if (n == null) return def;
            var s = n.ToString().ToLowerInvariant();
            return s == "true" || s == "1";
        }
        public JsonArray Arr(string k) => P[k] as JsonArray ?? new JsonArray();
        public List<int> Ints(string k) => Arr(k).Select(x => Api.ToInt(x)).ToList();
    }

    public static class Api
    {
        static readonly Dictionary<string, Func<Ctx, Reply>> handlers = new Dictionary<string, Func<Ctx, Reply>>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> noToken = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "User.CheckUpdate", "User.Login", "User.superLogin", "Report.Upload", "Report.Alive", "Feedback.RedPoint" };
        static readonly HashSet<string> areas = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static void On(string action, Func<Ctx, Reply> h)
        {
            handlers[action] = h;
            areas.Add(action.Split('.')[0]);
        }

        static Api()
        {
            UserApi.Register();
            SocialApi.Register();
            EventApi.Register();
            // The client's analytics/feedback service (XGameCenter: <url>/api/<area>/<action>, replies {"P": ...}).
            On("Report.Upload", c => Reply.Json(new JsonObject { ["P"] = true }));
            On("Report.Alive", c => Reply.Json(new JsonObject { ["P"] = true }));
            On("Feedback.RedPoint", c => Reply.Json(new JsonObject { ["P"] = (Store.Get(c.Int("uid"))?.FeedbackReplies ?? 0) > 0 }));
        }

        public static Reply Handle(HttpReq req)
        {
            var body = req.Body;
            var path = req.Path;
            var seg = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            int i = Array.FindIndex(seg, s => areas.Contains(s));
            if (seg.Length == 3 && seg[0] == "ucenter" && seg[1] == "user") return SignInApi.Handle(seg[2], ParseParams(req, body));
            if (i < 0 && (path.EndsWith("/CheckUpdate", StringComparison.OrdinalIgnoreCase) || path.IndexOf("update/check", StringComparison.OrdinalIgnoreCase) >= 0))
                return EventApi.UpdateCheck(ParseParams(req, body));
            if (i < 0 || i + 1 >= seg.Length)
            {
                Console.WriteLine("[server] unknown request " + req.Method + " " + path);
                return Reply.Fail("Server_UnknownAction");
            }
            var ctx = new Ctx { Action = seg[i] + "." + seg[i + 1], Body = body, Extra = seg.Skip(i + 2).ToArray() };
            if (!handlers.TryGetValue(ctx.Action, out var h))
            {
                Console.WriteLine("[server] unknown action " + ctx.Action + " " + Encoding.UTF8.GetString(body));
                return Reply.Fail("Server_UnknownAction");
            }
            ctx.P = ParseParams(req, body);
            var token = req.Header("token") ?? req.Header("X-Token") ?? (req.Query.TryGetValue("token", out var qt) ? qt : null) ?? (ctx.P["token"] as JsonValue)?.ToString();
            var auth = req.Header("Authorization");
            if (token == null && auth != null) token = auth.StartsWith("Bearer ") ? auth.Substring(7) : auth;
            ctx.Me = Store.ByToken(token);
            if (ctx.Me == null && !noToken.Contains(ctx.Action) && !ctx.Action.StartsWith("Admin.", StringComparison.OrdinalIgnoreCase))
                return Reply.Fail("Server_TokenInvalid", 1);
            if (ctx.Me != null) Touch(ctx.Me);
            try
            {
                return h(ctx);
            }
            catch (GameError e)
            {
                return Reply.Fail(e.Message, e.Code);
            }
        }

        static JsonObject ParseParams(HttpReq req, byte[] body)
        {
            if (body.Length == 0) return new JsonObject();
            var text = body[0] == '{' || body[0] == '[' || body[0] == ' ' ? Encoding.UTF8.GetString(body) : null;
            if (text == null && (req.ContentType ?? "").Contains("form"))
            {
                var form = new JsonObject();
                foreach (var kv in Encoding.UTF8.GetString(body).Split('&'))
                {
                    var p = kv.Split('=', 2);
                    var v = p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "";
                    form[WebUtility.UrlDecode(p[0])] = v.StartsWith("{") ? JsonNode.Parse(v) : JsonValue.Create(v);
                }
                var inner = form["data"] ?? form["param"] ?? form["P"];
                return inner as JsonObject ?? form;
            }
            if (text == null) return new JsonObject();
            try
            {
                var o = JsonNode.Parse(text) as JsonObject ?? new JsonObject();
                if (o.Count == 1 && o["P"] is JsonObject wrapped) return wrapped;
                return o;
            }
            catch (Exception)
            {
                return new JsonObject();
            }
        }

        /// <summary>Marks the player seen and runs the daily reset when the UTC day changed.</summary>
        public static void Touch(Player p)
        {
            p.LastSeen = Rules.Now;
            if (p.Day == Rules.Today) return;
            p.Day = Rules.Today;
            p.DailyVipExpReward = false;
            p.DailyVipExpGet = 0;
            p.StealCakeNum = 0;
            p.HelpToday = 0;
            p.AteFrom.Clear();
            // The rewards of cakes eaten wait until the day ends.
            p.CakeEaters.Clear();
            p.LikedToday.Clear();
            p.DailyTaskDays.Clear();
        }

        public static int ToInt(JsonNode n, int def = 0)
        {
            if (n == null) return def;
            return int.TryParse(n.ToString(), out var v) ? v : (double.TryParse(n.ToString(), out var d) ? (int)d : def);
        }

        /// <summary>A player as BaseUserInfo reads it.</summary>
        public static JsonObject User(Player p, Player viewer = null)
        {
            var o = new JsonObject
            {
                ["id"] = p.Id,
                ["uid"] = p.Id,
                ["name"] = p.Name,
                ["avatar"] = p.Avatar?.DeepClone(),
                ["flag"] = p.Flag,
                ["level"] = p.Level,
                ["vipLevel"] = p.VipLevel,
                ["vipExp"] = p.VipExp,
                ["avatarFrame"] = p.AvatarFrame,
                ["avatarBG"] = p.AvatarBG,
                ["canInvite"] = p.GuildId == 0 && (viewer == null || !SocialApi.InvitedBy(viewer, p)),
                ["offlineTime"] = p.LastSeen,
                ["status"] = Rules.Now - p.LastSeen < Rules.OnlineWindow,
                ["npc"] = p.Npc,
            };
            if (Store.S.Guilds.TryGetValue(p.GuildId, out var g)) o["guild"] = SocialApi.GuildJson(g, p);
            return o;
        }

        public static JsonArray Arr(IEnumerable<JsonNode> items) => new JsonArray(items.ToArray());
    }
}
