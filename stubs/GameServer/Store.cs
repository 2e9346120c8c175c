// The game server stand-in's state: players, friends, guilds, mail, events and orders, kept in
// memory and written to <data>/state.json after each request; save blobs live in <data>/saves/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Player
    {
        public int Id;
        public string Udid;
        public string LoginKey;
        public string Name;
        public JsonNode Avatar = 0;
        public int AvatarFrame, AvatarBG, Flag, Level = 1, VipLevel, VipExp;
        public string Lang = "en", Timezone = "";
        public string Token;
        public bool Npc, Neighbour, Deleted;
        public JsonArray Binds = new JsonArray();
        public long MonthCardEnd, Created, LastSeen;
        public JsonObject UploadTimes = new JsonObject();
        // daily
        public string Day = "";
        public bool DailyVipExpReward;
        public int DailyVipExpGet, StealCakeNum, HelpToday;
        public List<int> AteFrom = new List<int>(), LikedToday = new List<int>(), DailyTaskDays = new List<int>();
        // home and friends
        // Full (up to the home level's MaxCake) until the first cake is eaten
        public int CakeNum = int.MaxValue;
        public long CakeClock;
        public List<int> CakeEaters = new List<int>();
        public List<int> Friends = new List<int>();
        public Dictionary<int, long> Requests = new Dictionary<int, long>();
        public Dictionary<int, Visit> Visitors = new Dictionary<int, Visit>();
        public Dictionary<int, bool> LikedBy = new Dictionary<int, bool>();
        public int LikeCount;
        // guild
        public int GuildId;
        // feedback replies not yet read (the feedback service's red point)
        public int FeedbackReplies;
        public long GuildSeenRequest, GuildSeenHelp, GuildSeenChat, SpeedHelpAt, CropHelpAt;
        // mail
        public List<Mail> Mails = new List<Mail>();
        // world tree
        public int TreeRank = 11, TreeScore, TreeExp, TreeCycle = -1, TreeTeam;
        public bool TreeSettled = true;
        // game pass
        public bool PassUnlocked, PassHigh;
        public int PassId = -1, PassExp;
        public List<int> PassReceived = new List<int>(), PassAdReceived = new List<int>();
        public JsonObject PassLast;
    }

    public class Visit { public long Time; public bool Eat; }

    public class Mail
    {
        public int Id;
        public string Sender = "System", Title = "", Content = "";
        public long SendTime, ValidTime;
        public JsonArray Items = new JsonArray();
        public bool Read, Rewarded;
    }

    public class Guild
    {
        public int Id, Icon, Background, Country, Type = 1, Creator;
        public string Name = "", Declaration = "";
        public Dictionary<int, Member> Members = new Dictionary<int, Member>();
        public Dictionary<int, GuildReq> Requests = new Dictionary<int, GuildReq>();
        public Dictionary<int, GuildReq> Invites = new Dictionary<int, GuildReq>();
        public List<Help> Helps = new List<Help>();
        public List<Chat> Chats = new List<Chat>();
    }

    public class Member { public int Duty = 10, Prestige; public long Joined; }
    public class GuildReq { public int State = 1, By; public long Time; }
    public class Help
    {
        public int Id, Uid, Type, ItemId, Count, HelpCount, CollectCount, ItemUid;
        public long Time;
        public List<int> Helpers = new List<int>();
    }
    public class Chat { public int Uid, Type = 1; public string Msg = ""; public long Time; }

    public class DesignScore { public int Best, Times; public bool Reward; }

    public class SweetDay
    {
        public JsonArray Items = new JsonArray(); // [{itemId, giveId}]
    }
    public class SweetGift { public int From, ItemId, Day, Index; public long ReceiveTime; }
    public class SweetPlayer
    {
        public Dictionary<int, SweetDay> Requests = new Dictionary<int, SweetDay>();
        public List<SweetGift> Received = new List<SweetGift>();
        public Dictionary<int, int> GivenPerDay = new Dictionary<int, int>();
    }

    public class Order
    {
        public string OrderId;
        public int Uid, ProductId, Count;
        public bool Paid, Delivered;
        public long Time;
    }

    public class State
    {
        public int NextPlayerId = 100001, NextGuildId = 1, NextMailId = 1, NextHelpId = 1, NextOrder = 1, NextTeam = 1;
        public Dictionary<int, Player> Players = new Dictionary<int, Player>();
        public Dictionary<string, int> Logins = new Dictionary<string, int>();
        // The account service stand-in's accounts: by name, or "visitor:<device>"
        public Dictionary<string, SignInAccount> SignIn = new Dictionary<string, SignInAccount>();
        public Dictionary<int, Guild> Guilds = new Dictionary<int, Guild>();
        // "season:day" -> uid -> score
        public Dictionary<string, Dictionary<int, DesignScore>> Design = new Dictionary<string, Dictionary<int, DesignScore>>();
        // "cycle:team" -> uids
        public Dictionary<string, List<int>> TreeTeams = new Dictionary<string, List<int>>();
        // "activity:uid"
        public Dictionary<string, SweetPlayer> Sweet = new Dictionary<string, SweetPlayer>();
        public Dictionary<string, Order> Orders = new Dictionary<string, Order>();
        public Dictionary<string, int> ExchangeCodes = new Dictionary<string, int>();
        public JsonArray Products;
        // The design contest's season titles, one a season in turn (a test may set them)
        public List<string> DesignTitles = new List<string>();
    }

    public static class Store
    {
        public static readonly object Lock = new object();
        public static State S = new State();
        static string dir;
        static readonly JsonSerializerOptions opts = new JsonSerializerOptions { IncludeFields = true };

        public static void Load(string dataDir)
        {
            dir = dataDir;
            var f = Path.Combine(dir, "state.json");
            if (File.Exists(f))
                S = JsonSerializer.Deserialize<State>(File.ReadAllText(f), opts) ?? new State();
            if (S.Products == null) S.Products = Rules.DefaultProducts();
        }

        public static void Save()
        {
            var f = Path.Combine(dir, "state.json");
            File.WriteAllText(f + ".tmp", JsonSerializer.Serialize(S, opts));
            File.Move(f + ".tmp", f, true);
        }

        public static Player Get(int id)
        {
            S.Players.TryGetValue(id, out var p);
            return p != null && !p.Deleted ? p : null;
        }

        public static IEnumerable<Player> All => S.Players.Values.Where(p => !p.Deleted);

        public static Player ByToken(string token)
        {
            if (string.IsNullOrEmpty(token)) return null;
            return All.FirstOrDefault(p => p.Token == token);
        }

        // ---- save blobs: "<kind>" -> map of module key -> bytes, kept as one PbData per kind ----

        static string BlobPath(int uid, string kind) => Path.Combine(dir, "saves", uid.ToString(), kind + ".bin");

        public static byte[] ReadBlob(int uid, string kind)
        {
            var f = BlobPath(uid, kind);
            return File.Exists(f) ? File.ReadAllBytes(f) : null;
        }

        public static void WriteBlob(int uid, string kind, byte[] data)
        {
            var f = BlobPath(uid, kind);
            Directory.CreateDirectory(Path.GetDirectoryName(f));
            File.WriteAllBytes(f, data);
        }

        public static void DeleteBlobs(int uid)
        {
            var d = Path.Combine(dir, "saves", uid.ToString());
            if (Directory.Exists(d)) Directory.Delete(d, true);
        }
    }
}
