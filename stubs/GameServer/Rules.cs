// Fixed rules of the game server stand-in: the client versions it holds, the clock, the event
// calendars (design contest, world tree, season pass and sweet inventor cycles), cake and guild limits,
// and the default shop catalog (written to state.json on first start, where a test may edit it).
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class Rules
    {
        public const int CakeRecover = 14400, DailyCakeEat = 3;
        public const int GuildMaxMembers = 30, HelpCooldown = 4 * 3600, DailyHelps = 10;
        public const int OnlineWindow = 300, FriendMax = 100;
        public const int DesignSeasonDays = 7, TreeCycleDays = 7, TreeGrowDays = 5, TreeTeamSize = 8;
        public const int PassDays = 14, SweetDays = 7;
        /// <summary>Monday 2024-01-01 00:00 UTC: day 0 of every calendar.</summary>
        public const long Epoch = 1704067200;

        public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        public static string Today => DateTimeOffset.FromUnixTimeSeconds(Now).ToString("yyyy-MM-dd");
        public static int DayIndex => (int)((Now - Epoch) / 86400);

        /// <summary>Cycle number, start time and day-in-cycle (1-based) of a calendar of length days.</summary>
        public static (int id, long start, long end, int day) Cycle(int days)
        {
            int id = DayIndex / days + 1;
            long start = Epoch + (long)(id - 1) * days * 86400;
            return (id, start, start + days * 86400L, DayIndex % days + 1);
        }

        /// <summary>The oldest client version User.CheckUpdate lets in (a test may raise it).</summary>
        public static string MinClientVersion = "0.0";

        /// <summary>The newest main package's version code, which the update check offers.</summary>
        public static int LatestVersionCode = 1;

        public static bool VersionAllowed(string version)
        {
            return !Version.TryParse(version, out var v) || v >= Version.Parse(MinClientVersion);
        }

        /// <summary>Default in-app products: gem packs and the first-charge offer, paid through the store (never paid here).</summary>
        public static JsonArray DefaultProducts()
        {
            var arr = new JsonArray();
            int[] gems = { 80, 500, 1200, 2500, 6500, 14000 };
            double[] us = { 0.99, 4.99, 9.99, 19.99, 49.99, 99.99 };
            double[] cn = { 6, 30, 68, 128, 328, 648 };
            for (int i = 0; i < gems.Length; i++)
            {
                arr.Add(new JsonObject
                {
                    ["id"] = i + 1,
                    ["name"] = "forest_diamond_pack_" + (i + 1),
                    ["payload"] = new JsonArray(new JsonArray(2, gems[i])),
                    ["info"] = new JsonObject { ["ptype"] = i + 1, ["vipExp"] = (int)Math.Round(us[i] * 10), ["name"] = "Gem_Pack_" + (i + 1), ["desc"] = "", ["img"] = "" },
                    ["usPrice"] = us[i],
                    ["cnPrice"] = cn[i],
                    ["appStoreID"] = "forest_diamond_pack_" + (i + 1),
                    ["order"] = i + 1,
                });
            }
            // The first-purchase diamond packs (ptype 16-21: twice the gems) and the first tile's initial one (ptype 22).
            for (int i = 0; i < 7; i++)
            {
                int gem = i < 6 ? gems[i] * 2 : gems[0] * 8;
                string name = i < 6 ? "forest_diamond_pack_first_" + (i + 1) : "forest_diamond_pack_initial_first_1";
                arr.Add(new JsonObject
                {
                    ["id"] = 16 + i,
                    ["name"] = name,
                    ["payload"] = new JsonArray(new JsonArray(2, gem)),
                    ["info"] = new JsonObject { ["ptype"] = 16 + i, ["vipExp"] = (int)Math.Round(us[i % 6] * 10), ["name"] = "Gem_Pack_First_" + (i + 1), ["desc"] = "", ["img"] = "" },
                    ["usPrice"] = us[i % 6],
                    ["cnPrice"] = cn[i % 6],
                    ["appStoreID"] = name,
                    ["order"] = 16 + i,
                });
            }
            // The first-charge / month-card offer: one reward list per claim slot (three).
            var slot = new Func<JsonNode>(() => new JsonArray(new JsonArray(2, 100), new JsonArray(1, 1000)));
            arr.Add(new JsonObject
            {
                ["id"] = 7,
                ["name"] = "forest_special_offer_9_99",
                ["payload"] = new JsonArray(slot(), slot(), slot()),
                ["info"] = new JsonObject { ["ptype"] = 7, ["vipExp"] = 100, ["name"] = "Special_Offer", ["desc"] = "", ["img"] = "" },
                ["usPrice"] = 9.99,
                ["cnPrice"] = 68,
                ["appStoreID"] = "forest_special_offer_9_99",
                ["order"] = 7,
            });
            // The packs of the event and purchase dialogs (ptype = the client's ProductEnum): the 72-hour
            // pack holds its goods and its three extra awards, the first-charge pack one list a day, the others one reward list.
            var packs = new (int id, string name, double us, JsonArray payload)[]
            {
                (8, "forest_limited_pack_4_99", 4.99, new JsonArray(new JsonArray(new JsonArray(1, 1000), new JsonArray(2, 50)), new JsonArray(new JsonArray(2, 10), new JsonArray(2, 20), new JsonArray(2, 30)))),
                (9, "forest_pass_vip_3_99", 3.99, new JsonArray(new JsonArray(2, 300))),
                (10, "forest_pass_svip_7_99", 7.99, new JsonArray(new JsonArray(2, 600))),
                (11, "SevenDayGift_12_99", 12.99, new JsonArray(new JsonArray(2, 120))),
                (12, "SevenDayGift_9_99", 9.99, new JsonArray(new JsonArray(2, 120))),
                (13, "SevenDayGift_8_99", 8.99, new JsonArray(new JsonArray(2, 120))),
                (14, "SevenDayGift_6_99", 6.99, new JsonArray(new JsonArray(2, 120))),
                (15, "special_offer_special", 9.99, new JsonArray(new JsonArray(2, 200))),
                (46, "forest_monthlycard_bundle_pack", 9.99, new JsonArray(new JsonArray(2, 900))),
                (47, "forest_continuous_recharge_pack1", 1.99, new JsonArray(new JsonArray(2, 100))),
                (48, "forest_continuous_recharge_pack2", 4.99, new JsonArray(new JsonArray(2, 300))),
                (49, "forest_first_charge_improve", 0.99, new JsonArray(slot(), slot(), slot())),
            };
            // The discount gift's packs (info.discount: the tier, info.priority: the order within it; the initial
            // packs 32-35 and 45 come first) and the custom bundle's select packs (info.customBundleDiscount).
            var tiers = new JsonObject[50];
            int[] discounts = { 1, 1, 1, 3, 3, 3, 5, 5, 5 };
            for (int i = 0; i < 9; i++)
            {
                packs = packs.Append((23 + i, "forest_discount_pack_" + (i + 1), 1.99 + i, new JsonArray(new JsonArray(2, 100 * (i + 1)), new JsonArray(1, 500 * (i + 1))))).ToArray();
                tiers[23 + i] = new JsonObject { ["discount"] = discounts[i], ["priority"] = i % 3 + 1 };
            }
            int[] initial = { 32, 33, 34, 35, 45 };
            for (int i = 0; i < initial.Length; i++)
            {
                packs = packs.Append((initial[i], "forest_discount_initial_pack_" + (i + 1), 0.99, new JsonArray(new JsonArray(2, 80), new JsonArray(1, 1000)))).ToArray();
                tiers[initial[i]] = new JsonObject { ["discount"] = 1, ["priority"] = 11 + i };
            }
            double[] selects = { 4.99, 5.99, 7.99, 1.99, 2.99, 3.99, 19.99, 39.99, 72.99 };
            for (int i = 0; i < selects.Length; i++)
            {
                packs = packs.Append((36 + i, "forest_select_pack_" + selects[i].ToString(System.Globalization.CultureInfo.InvariantCulture).Replace('.', '_'), selects[i], new JsonArray(new JsonArray(2, (int)(selects[i] * 100))))).ToArray();
                tiers[36 + i] = new JsonObject { ["customBundleDiscount"] = discounts[i] };
            }
            foreach (var p in packs)
            {
                var info = new JsonObject { ["ptype"] = p.id, ["vipExp"] = (int)Math.Round(p.us * 10), ["name"] = p.name, ["desc"] = "", ["img"] = "" };
                foreach (var kv in tiers[p.id] ?? new JsonObject())
                {
                    info[kv.Key] = kv.Value.GetValue<int>();
                }
                arr.Add(new JsonObject
                {
                    ["id"] = p.id,
                    ["name"] = p.name,
                    ["payload"] = p.payload,
                    ["info"] = info,
                    ["usPrice"] = p.us,
                    ["cnPrice"] = Math.Round(p.us * 7),
                    ["appStoreID"] = p.name,
                    ["order"] = p.id,
                });
            }
            return arr;
        }
    }
}
