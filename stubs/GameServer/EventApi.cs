// Design.*, WorldTree.*, GamePass.*, Vip.*, Sweet.*, Order.* and the update check of the game server
// stand-in, plus Admin.* calls a test may make (mark an order paid, send mail, add an exchange code).
// Billing stands in unpaid: an order is created but only Admin.markPaid pays it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class EventApi
    {
        public static void Register()
        {
            // ---- design contest: weekly seasons, one topic a day ----
            Api.On("Design.GetSeason", c => Reply.Ok(Season(c.Me)));
            Api.On("Design.GetDailyRank", c => Reply.Ok(Rank(c.Me, DayScores(Rules.Cycle(Rules.DesignSeasonDays).id, Rules.Cycle(Rules.DesignSeasonDays).day))));
            Api.On("Design.GetSeasonRank", c => Reply.Ok(Rank(c.Me, SeasonScores(Rules.Cycle(Rules.DesignSeasonDays).id))));
            Api.On("Design.GetLastSeasonInfo", c =>
            {
                int season = c.Int("season", Rules.Cycle(Rules.DesignSeasonDays).id - 1);
                var scores = SeasonScores(season);
                var o = SeasonTimes(season);
                o["rank"] = RankOf(scores, c.Me.Id);
                o["seasonScore"] = scores.TryGetValue(c.Me.Id, out var s) ? s : 0;
                o["bestScore"] = Enumerable.Range(1, Rules.DesignSeasonDays).Select(d => Score(season, d, c.Me.Id, false)?.Best ?? 0).Max();
                return Reply.Ok(o);
            });
            Api.On("Design.CheckCanDesign", c => Reply.Ok(CanDesign(c)));
            Api.On("Design.UploadScore", UploadScore);
            Api.On("Design.GetDailyReward", c =>
            {
                var cy = Rules.Cycle(Rules.DesignSeasonDays);
                var s = Score(cy.id, cy.day, c.Me.Id, false);
                if (s == null || s.Times == 0 || s.Reward) throw new GameError("HomeStar_NoReward");
                s.Reward = true;
                return Reply.Ok(true);
            });

            // ---- world tree: weekly cycles, teams of up to eight of one tier ----
            Api.On("WorldTree.Start", c => { JoinTree(c.Me); return Reply.Ok(TreeInfo(c.Me)); });
            Api.On("WorldTree.GetInfo", c => Reply.Ok(TreeInfo(c.Me)));
            // "Already settled?": false only while a grown-out cycle waits for FetchSettle (the client settles on false).
            Api.On("WorldTree.isSettled", c => Reply.Ok(!(c.Me.TreeCycle > 0 && !c.Me.TreeSettled && Rules.Now >= TreeEnd(c.Me.TreeCycle))));
            Api.On("WorldTree.FetchSettle", SettleTree);
            Api.On("WorldTree.AddExp", c =>
            {
                if (c.Me.TreeCycle != Rules.Cycle(Rules.TreeCycleDays).id) JoinTree(c.Me);
                if (Rules.Now >= TreeEnd(c.Me.TreeCycle)) throw new GameError("WorldTree_Ended");
                c.Me.TreeExp += Math.Max(0, c.Int("exp"));
                return Reply.Ok(c.Me.TreeExp);
            });
            Api.On("WorldTree.getTeamRank", c => Reply.Ok(Team(c.Me)));
            Api.On("WorldTree.getTeam", c => Reply.Ok(Team(c.Me)));
            Api.On("WorldTree.deleteRobotHomeInfo", c => Reply.Ok(true));

            // ---- season pass ----
            Api.On("GamePass.unlockGamePass", c => { c.Me.PassUnlocked = true; SyncPass(c.Me); return Reply.Ok(true); });
            Api.On("GamePass.checkRedPoint", c => Reply.Ok(c.Me.PassUnlocked && PassLevels(c.Me).Any(l => l.score <= c.Me.PassExp && !c.Me.PassReceived.Contains(l.level))));
            Api.On("GamePass.getGamePassInfo", PassInfo);
            Api.On("GamePass.dealLastInfo", c =>
            {
                // The last pass is closed; bought at its end (isBuy), it gives the golden rewards of the levels reached.
                var last = c.Me.PassLast;
                c.Me.PassLast = null;
                var rewards = c.Bool("isBuy") && last?["rewards"] is JsonArray high ? (JsonArray)high.DeepClone() : new JsonArray();
                return Reply.Ok(new JsonObject { ["isReward"] = rewards.Count > 0, ["rewards"] = rewards });
            });
            Api.On("GamePass.queryData", c =>
            {
                SyncPass(c.Me);
                var cy = Rules.Cycle(Rules.PassDays);
                return Reply.Ok(new JsonObject
                {
                    ["type"] = PassType(cy.id),
                    ["endTime"] = cy.end - Rules.Now,
                    ["exp"] = c.Me.PassExp,
                    ["highPass"] = c.Me.PassHigh,
                    ["infos"] = Api.Arr(PassLevels(c.Me).Select(l => (JsonNode)new JsonObject { ["level"] = l.level, ["receive"] = c.Me.PassReceived.Contains(l.level) })),
                });
            });
            Api.On("GamePass.setPassExp", c => { SyncPass(c.Me); c.Me.PassExp = Math.Max(c.Me.PassExp, c.Int("exp")); return Reply.Ok(true); });
            Api.On("GamePass.buyHighPass", c =>
            {
                SyncPass(c.Me);
                if (c.Me.PassHigh) throw new GameError("Already_Unlock_Golden_Ticket");
                // The golden ticket of the running pass only, at its price in the GoldenTicket table; the client pays that cost.
                int type = PassType(Rules.Cycle(Rules.PassDays).id);
                var row = GameConfig.Table("GoldenTicket").Where(r => GameConfig.Int(r, "TicketType") == type).OrderBy(r => GameConfig.Int(r, "TicketLevel")).FirstOrDefault();
                if (c.Int("type") != type || row == null || GameConfig.Int(row, "TicketPrice") <= 0) throw new GameError("Pass_NoTicket");
                c.Me.PassHigh = true;
                var reward = new JsonArray();
                foreach (var l in PassLevels(c.Me).Where(l => c.Me.PassReceived.Contains(l.level))) foreach (var r in l.high) reward.Add(r.DeepClone());
                return Reply.Ok(new JsonObject { ["highPass"] = true, ["cost"] = GameConfig.Int(row, "TicketPrice"), ["reward"] = reward });
            });
            Api.On("GamePass.receiveAllReward", c =>
            {
                SyncPass(c.Me);
                var reward = new JsonArray();
                int level = 0;
                foreach (var l in PassLevels(c.Me).Where(l => l.score <= c.Me.PassExp))
                {
                    level = Math.Max(level, l.level);
                    if (c.Me.PassReceived.Contains(l.level)) continue;
                    c.Me.PassReceived.Add(l.level);
                    foreach (var r in l.free) reward.Add(r.DeepClone());
                    if (c.Me.PassHigh) foreach (var r in l.high) reward.Add(r.DeepClone());
                }
                return Reply.Ok(new JsonObject { ["reward"] = reward, ["level"] = level });
            });
            Api.On("GamePass.receiveADReward", c =>
            {
                SyncPass(c.Me);
                var l = PassLevels(c.Me).FirstOrDefault(x => x.level == c.Int("level"));
                if (l.high == null || l.score > c.Me.PassExp || c.Me.PassAdReceived.Contains(l.level)) throw new GameError("Pass_NoReward");
                c.Me.PassAdReceived.Add(l.level);
                return Reply.Ok(new JsonArray(l.high.Select(r => r.DeepClone()).ToArray()));
            });

            // ---- VIP ----
            Api.On("Vip.GetDailyVipExp", c =>
            {
                if (!c.Bool("ad"))
                {
                    if (c.Me.DailyVipExpReward) throw new GameError("Received");
                    c.Me.DailyVipExpReward = true;
                }
                return Reply.Ok(AddVipExp(c.Me, int.TryParse(GameConfig.SpecialValue("VIPDailyFree"), out var v) ? v : 10));
            });
            Api.On("Vip.GetDailyTaskExp", c =>
            {
                int day = c.Int("day");
                if (c.Me.DailyTaskDays.Contains(day)) throw new GameError("Received");
                c.Me.DailyTaskDays.Add(day);
                var row = GameConfig.Table("Misc").FirstOrDefault(r => r.TryGetValue("#", out var raw) && raw is JsonArray a && a.Count > 2 && a[0]?.ToString() == "DailyTaskReward" + day);
                int exp = row != null ? Api.ToInt(((JsonArray)row["#"])[2]) : 0;
                return Reply.Ok(AddVipExp(c.Me, exp));
            });
            Api.On("Vip.GetTodayVipRewarded", c => Reply.Ok(c.Me.DailyVipExpReward));
            Api.On("Vip.ExchangeExp", c =>
            {
                var code = c.Str("orderId", "");
                if (!Store.S.ExchangeCodes.TryGetValue(code, out var exp)) throw new GameError("VIP_Exchange_Invalid");
                Store.S.ExchangeCodes.Remove(code);
                var o = AddVipExp(c.Me, exp);
                o["addExp"] = exp;
                return Reply.Ok(o);
            });

            // ---- sweet inventor: weekly activity ----
            Api.On("Sweet.Check", c =>
            {
                var cy = Rules.Cycle(Rules.SweetDays);
                var sp = Sweet(cy.id, c.Me.Id);
                sp.GivenPerDay.TryGetValue(cy.day, out var given);
                return Reply.Ok(new JsonObject { ["id"] = cy.id, ["day"] = cy.day, ["remain"] = cy.end - Rules.Now, ["start"] = cy.start, ["end"] = cy.end, ["helpTimes"] = given });
            });
            Api.On("Sweet.GetInfo", c =>
            {
                var raw = Store.ReadBlob(c.Me.Id, "Sweet_" + Rules.Cycle(Rules.SweetDays).id);
                return Reply.Bytes(raw ?? Zip.Deflate(new byte[0]));
            });
            Api.On("Sweet.UploadInfo", c =>
            {
                if (c.Body == null || c.Body.Length == 0) throw new GameError("Server_EmptyData");
                Zip.Inflate(c.Body);
                Store.WriteBlob(c.Me.Id, "Sweet_" + Rules.Cycle(Rules.SweetDays).id, c.Body);
                return Reply.Ok(true);
            });
            Api.On("Sweet.GetSelfRequest", c =>
            {
                var cy = Rules.Cycle(Rules.SweetDays);
                var day = SweetRequests(Sweet(c.Int("sweetId", cy.id), c.Me.Id), cy.day);
                return Reply.Ok(Api.Arr(day.Items.Select(i => (JsonNode)new JsonObject { ["itemId"] = i["itemId"]?.DeepClone(), ["give"] = Api.ToInt(i["giveId"]) != 0 })));
            });
            Api.On("Sweet.Request", c =>
            {
                var cy = Rules.Cycle(Rules.SweetDays);
                if (c.Int("sweetId") != cy.id || c.Int("day") != cy.day) throw new GameError("Sweet_Expired");
                var day = SweetRequests(Sweet(cy.id, c.Me.Id), cy.day);
                var items = new JsonArray();
                var asked = c.Arr("items");
                for (int i = 0; i < asked.Count; i++)
                {
                    var id = Api.ToInt(asked[i]?["itemId"]);
                    var old = i < day.Items.Count ? day.Items[i] : null;
                    var giver = old != null && Api.ToInt(old["itemId"]) == id ? Api.ToInt(old["giveId"]) : 0;
                    items.Add(new JsonObject { ["itemId"] = id, ["giveId"] = giver });
                }
                day.Items = items;
                // A neighbour among the player's friends answers the first wish no one has answered yet.
                var neighbour = c.Me.Friends.Select(Store.Get).FirstOrDefault(f => f != null && f.Neighbour);
                for (int i = 0; neighbour != null && i < items.Count; i++)
                {
                    if (Api.ToInt(items[i]["giveId"]) != 0) continue;
                    items[i]["giveId"] = neighbour.Id;
                    Sweet(cy.id, c.Me.Id).Received.Add(new SweetGift { From = neighbour.Id, ItemId = Api.ToInt(items[i]["itemId"]), Day = cy.day, Index = i });
                    break;
                }
                return Reply.Ok(true);
            });
            Api.On("Sweet.GetFriendRequest", c =>
            {
                var cy = Rules.Cycle(Rules.SweetDays);
                var list = new JsonArray();
                foreach (var f in c.Me.Friends.Select(Store.Get).Where(f => f != null && !f.Npc))
                {
                    var day = SweetRequests(Sweet(cy.id, f.Id), cy.day);
                    // A neighbour asks each day for the week's first sweet and its tool.
                    if (f.Neighbour && day.Items.Count == 0)
                    {
                        foreach (var r in GameConfig.Table("ActivitySweet").Where(r => r["Type"]?.ToString() == "Sweet").Take(1)
                                     .Concat(GameConfig.Table("ActivitySweet").Where(r => r["Type"]?.ToString() == "Tool").Take(1)))
                        {
                            day.Items.Add(new JsonObject { ["itemId"] = GameConfig.Int(r, "ID"), ["giveId"] = 0 });
                        }
                    }
                    if (day.Items.Count == 0) continue;
                    var o = Api.User(f, c.Me);
                    o["day"] = cy.day;
                    o["items"] = day.Items.DeepClone();
                    list.Add(o);
                }
                return Reply.Ok(list);
            });
            Api.On("Sweet.Give", c =>
            {
                var cy = Rules.Cycle(Rules.SweetDays);
                var f = SocialApi.Need(c.Int("uid"));
                if (!c.Me.Friends.Contains(f.Id)) throw new GameError("Friend_NotFriend");
                var day = SweetRequests(Sweet(cy.id, f.Id), c.Int("day", cy.day));
                int index = c.Int("index");
                if (index < 0 || index >= day.Items.Count || Api.ToInt(day.Items[index]["itemId"]) != c.Int("itemId") || Api.ToInt(day.Items[index]["giveId"]) != 0)
                    throw new GameError("Sweet_AlreadyGiven");
                day.Items[index]["giveId"] = c.Me.Id;
                Sweet(cy.id, f.Id).Received.Add(new SweetGift { From = c.Me.Id, ItemId = c.Int("itemId"), Day = c.Int("day", cy.day), Index = index });
                var mine = Sweet(cy.id, c.Me.Id);
                mine.GivenPerDay.TryGetValue(cy.day, out var given);
                mine.GivenPerDay[cy.day] = given + 1;
                return Reply.Ok(true);
            });
            Api.On("Sweet.GetReceive", c =>
            {
                var sp = Sweet(c.Int("sweetId", Rules.Cycle(Rules.SweetDays).id), c.Me.Id);
                return Reply.Ok(Api.Arr(sp.Received.Where(g => Store.Get(g.From) != null).Select(g =>
                {
                    var o = Api.User(Store.Get(g.From), c.Me);
                    o["itemId"] = g.ItemId; o["day"] = g.Day; o["index"] = g.Index; o["receiveTime"] = g.ReceiveTime;
                    return (JsonNode)o;
                })));
            });
            Api.On("Sweet.Receive", c =>
            {
                var sp = Sweet(c.Int("sweetId", Rules.Cycle(Rules.SweetDays).id), c.Me.Id);
                var g = sp.Received.FirstOrDefault(x => x.ReceiveTime == 0 && x.Day == c.Int("day") && x.ItemId == c.Int("itemId") && x.Index == c.Int("index"))
                        ?? throw new GameError("Received");
                g.ReceiveTime = Rules.Now;
                return Reply.Ok(true);
            });

            // ---- billing (unpaid) ----
            Api.On("Order.GetList", c => Reply.Ok(Store.S.Products.DeepClone()));
            Api.On("Order.CreateOrder", c =>
            {
                var prod = Store.S.Products.OfType<JsonObject>().FirstOrDefault(p => Api.ToInt(p["id"]) == c.Int("id")) ?? throw new GameError("Order_NoProduct");
                var o = new Order { OrderId = "ord" + Store.S.NextOrder++, Uid = c.Me.Id, ProductId = c.Int("id"), Count = Math.Max(1, c.Int("count", 1)), Time = Rules.Now };
                Store.S.Orders[o.OrderId] = o;
                return Reply.Ok(new JsonObject { ["orderId"] = o.OrderId, ["usPrice"] = prod["usPrice"]?.DeepClone(), ["cnPrice"] = prod["cnPrice"]?.DeepClone(), ["ext"] = new JsonObject() });
            });
            Api.On("Order.GetPayResult", c =>
            {
                var paid = Store.S.Orders.Values.Where(o => o.Uid == c.Me.Id && o.Paid && !o.Delivered).ToList();
                if (paid.Count == 0) return Reply.Ok(null);
                var arr = new JsonArray();
                foreach (var o in paid)
                {
                    o.Delivered = true;
                    var prod = Store.S.Products.OfType<JsonObject>().FirstOrDefault(p => Api.ToInt(p["id"]) == o.ProductId);
                    arr.Add(new JsonObject { ["iapId"] = o.ProductId, ["orderId"] = o.OrderId, ["count"] = o.Count, ["payload"] = prod?["payload"]?.DeepClone() ?? new JsonArray() });
                }
                return Reply.Ok(arr);
            });

            // ---- calls a test makes itself ----
            Api.On("Admin.markPaid", c =>
            {
                if (!Store.S.Orders.TryGetValue(c.Str("orderId", ""), out var o)) throw new GameError("Order_NotFound");
                o.Paid = true;
                return Reply.Ok(true);
            });
            Api.On("Admin.sendMail", c =>
            {
                var to = c["uid"] == null ? Store.All.Where(p => !p.Npc).ToList() : new List<Player> { SocialApi.Need(c.Int("uid")) };
                foreach (var p in to) SocialApi.SendMail(p, c.Str("title", ""), c.Str("content", ""), (JsonArray)c.Arr("items").DeepClone(), c.Str("sender", "System"));
                return Reply.Ok(to.Count);
            });
            Api.On("Admin.addExchangeCode", c => { Store.S.ExchangeCodes[c.Str("code", "")] = c.Int("exp"); return Reply.Ok(true); });
        }

        /// <summary>The answer to UpdateManager.CheckUpdate: the newest main version the server holds, and no patch.</summary>
        public static Reply UpdateCheck(JsonObject form)
        {
            return Reply.Ok(new JsonObject { ["Main"] = new JsonObject { ["Version"] = Rules.LatestVersionCode, ["URL"] = "", ["Info"] = "" } });
        }

        // ---- design contest ----

        static JsonObject SeasonTimes(int season)
        {
            long start = Rules.Epoch + (long)(season - 1) * Rules.DesignSeasonDays * 86400;
            var titles = Store.S.DesignTitles;
            string title = titles.Count > 0 ? titles[(season - 1) % titles.Count] : "";
            return new JsonObject { ["season"] = season, ["title"] = title, ["start"] = start, ["end"] = start + Rules.DesignSeasonDays * 86400L };
        }

        static JsonObject Season(Player me)
        {
            var cy = Rules.Cycle(Rules.DesignSeasonDays);
            var o = SeasonTimes(cy.id);
            var topics = GameConfig.Table("StarDesign").Select(r => GameConfig.Int(r, "ID", Api.ToInt(r.TryGetValue("#", out var raw) ? (raw as JsonArray)?[0] : null))).Where(i => i > 0).ToList();
            var s = Score(cy.id, cy.day, me.Id, false);
            o["remain"] = cy.end - Rules.Now;
            o["day"] = cy.day;
            o["topic"] = topics.Count > 0 ? topics[(Rules.DayIndex) % topics.Count] : 1;
            o["times"] = s?.Times ?? 0;
            o["reward"] = s?.Reward ?? false;
            return o;
        }

        static DesignScore Score(int season, int day, int uid, bool create)
        {
            var key = season + ":" + day;
            if (!Store.S.Design.TryGetValue(key, out var d))
            {
                if (!create) return null;
                Store.S.Design[key] = d = new Dictionary<int, DesignScore>();
            }
            if (!d.TryGetValue(uid, out var s) && create) d[uid] = s = new DesignScore();
            return s;
        }

        static Dictionary<int, int> DayScores(int season, int day) =>
            Store.S.Design.TryGetValue(season + ":" + day, out var d) ? d.Where(kv => kv.Value.Times > 0).ToDictionary(kv => kv.Key, kv => kv.Value.Best) : new Dictionary<int, int>();

        static Dictionary<int, int> SeasonScores(int season)
        {
            var r = new Dictionary<int, int>();
            for (int day = 1; day <= Rules.DesignSeasonDays; day++)
                foreach (var kv in DayScores(season, day)) r[kv.Key] = (r.TryGetValue(kv.Key, out var v) ? v : 0) + kv.Value;
            return r;
        }

        static List<int> Ranked(Dictionary<int, int> scores) => scores.OrderByDescending(kv => kv.Value).ThenBy(kv => kv.Key).Select(kv => kv.Key).ToList();
        static int RankOf(Dictionary<int, int> scores, int uid) => scores.ContainsKey(uid) ? Ranked(scores).IndexOf(uid) + 1 : 0;

        static JsonObject Rank(Player me, Dictionary<int, int> scores)
        {
            var list = new JsonArray();
            int rank = 0;
            foreach (var uid in Ranked(scores).Take(50))
            {
                rank++;
                var p = Store.Get(uid);
                if (p == null) continue;
                var o = Api.User(p, me);
                o["rank"] = rank;
                o["score"] = scores[uid];
                list.Add(o);
            }
            return new JsonObject { ["myRank"] = RankOf(scores, me.Id), ["myScore"] = scores.TryGetValue(me.Id, out var s) ? s : 0, ["list"] = list };
        }

        static bool CanDesign(Ctx c)
        {
            var cy = Rules.Cycle(Rules.DesignSeasonDays);
            return c.Int("season") == cy.id && c.Int("day") == cy.day;
        }

        static Reply UploadScore(Ctx c)
        {
            if (!CanDesign(c)) throw new GameError("HomeStar_DesignEnded");
            var cy = Rules.Cycle(Rules.DesignSeasonDays);
            int before = RankOf(DayScores(cy.id, cy.day), c.Me.Id);
            var s = Score(cy.id, cy.day, c.Me.Id, true);
            int score = Math.Max(0, c.Int("score"));
            bool best = s.Times == 0 || score > s.Best;
            if (best) s.Best = score;
            s.Times++;
            int after = RankOf(DayScores(cy.id, cy.day), c.Me.Id);
            return Reply.Ok(new JsonObject { ["best"] = best, ["upRank"] = before == 0 ? 0 : Math.Max(0, before - after), ["curRank"] = after, ["times"] = s.Times });
        }

        // ---- world tree ----

        static long TreeStart(int cycle) => Rules.Epoch + (long)(cycle - 1) * Rules.TreeCycleDays * 86400;
        static long TreeEnd(int cycle) => TreeStart(cycle) + Rules.TreeGrowDays * 86400L;

        static JsonObject TreeInfo(Player me)
        {
            int cycle = me.TreeCycle > 0 && !me.TreeSettled ? me.TreeCycle : Rules.Cycle(Rules.TreeCycleDays).id;
            return new JsonObject { ["uid"] = me.Id, ["rank"] = me.TreeRank, ["startTime"] = TreeStart(cycle), ["endTime"] = TreeEnd(cycle), ["exp"] = me.TreeCycle == cycle ? me.TreeExp : 0, ["score"] = me.TreeScore };
        }

        static void JoinTree(Player me)
        {
            var cy = Rules.Cycle(Rules.TreeCycleDays).id;
            if (me.TreeCycle == cy) return;
            if (me.TreeCycle > 0 && !me.TreeSettled) Settle(me);
            var team = Store.S.TreeTeams.FirstOrDefault(t => t.Key.StartsWith(cy + ":") && t.Value.Count < Rules.TreeTeamSize
                && t.Value.Select(Store.Get).All(p => p == null || p.TreeRank == me.TreeRank));
            string key = team.Key ?? (cy + ":" + Store.S.NextTeam++);
            if (!Store.S.TreeTeams.ContainsKey(key)) Store.S.TreeTeams[key] = new List<int>();
            Store.S.TreeTeams[key].Add(me.Id);
            me.TreeCycle = cy;
            me.TreeTeam = int.Parse(key.Split(':')[1]);
            me.TreeExp = 0;
            me.TreeSettled = false;
        }

        static List<Player> TeamMembers(Player me) =>
            Store.S.TreeTeams.TryGetValue(me.TreeCycle + ":" + me.TreeTeam, out var t) ? t.Select(Store.Get).Where(p => p != null).ToList() : new List<Player> { me };

        static JsonArray Team(Player me)
        {
            if (me.TreeCycle <= 0) return new JsonArray();
            return Api.Arr(TeamMembers(me).Select(p =>
            {
                var o = Api.User(p, me);
                o["exp"] = p.TreeCycle == me.TreeCycle ? p.TreeExp : 0;
                return (JsonNode)o;
            }));
        }

        /// <summary>Ends a player's cycle: the team's top three move up a tier, the last two down.</summary>
        static void Settle(Player me)
        {
            var team = TeamMembers(me).OrderByDescending(p => p.TreeExp).ThenBy(p => p.Id).ToList();
            int place = team.FindIndex(p => p.Id == me.Id);
            me.TreeScore += me.TreeExp;
            // Tiers are the WorldTreeTier table's (11 Newbie 1, 12, ... 31), the ranks the client reads.
            var tiers = GameConfig.Table("WorldTreeTier").Select(r => GameConfig.Int(r, "Tier")).OrderBy(t => t).ToList();
            int at = Math.Max(0, tiers.IndexOf(me.TreeRank));
            if (place >= 0 && place < 3 && me.TreeExp > 0) me.TreeRank = tiers[Math.Min(tiers.Count - 1, at + 1)];
            else if (team.Count > 5 && place >= team.Count - 2) me.TreeRank = tiers[Math.Max(0, at - 1)];
            me.TreeSettled = true;
        }

        static Reply SettleTree(Ctx c)
        {
            if (c.Me.TreeCycle <= 0 || c.Me.TreeSettled || Rules.Now < TreeEnd(c.Me.TreeCycle)) throw new GameError("WorldTree_NotSettled");
            Settle(c.Me);
            return Reply.Ok(TreeInfo(c.Me));
        }

        // ---- season pass ----

        static int PassType(int passId) => (passId - 1) % 3 + 1;

        /// <summary>The pass levels of the current type from the GoldenTicket table (score to reach, free and golden rewards).</summary>
        static List<(int level, int score, JsonArray free, JsonArray high)> PassLevels(Player me)
        {
            int type = PassType(Rules.Cycle(Rules.PassDays).id);
            var rows = GameConfig.Table("GoldenTicket").Where(r => GameConfig.Int(r, "TicketType") == type).OrderBy(r => GameConfig.Int(r, "TicketLevel")).ToList();
            var r2 = new List<(int, int, JsonArray, JsonArray)>();
            foreach (var r in rows)
                r2.Add((GameConfig.Int(r, "TicketLevel"), GameConfig.Int(r, "AllScore"), Rewards(r, "NormalReward", "RewardAmount"), Rewards(r, "SuperReward", "GoldenAmount")));
            return r2;
        }

        static JsonArray Rewards(Dictionary<string, JsonNode> row, string idCol, string amountCol)
        {
            var ids = GameConfig.Ints(row, idCol);
            var amounts = GameConfig.Ints(row, amountCol);
            var arr = new JsonArray();
            for (int i = 0; i < ids.Count; i++) arr.Add(new JsonObject { ["id"] = ids[i], ["amount"] = i < amounts.Count ? amounts[i] : 1 });
            return arr;
        }

        /// <summary>Moves a player into the current pass. Of the last one, PassLast keeps the rewards of the levels reached:
        /// "cur", those not taken (the golden ones too with the golden ticket), given at its end; "rewards", without the
        /// golden ticket, the golden rewards that buying it at the end gives.</summary>
        static void SyncPass(Player me)
        {
            int id = Rules.Cycle(Rules.PassDays).id;
            if (me.PassId == id) return;
            if (me.PassId > 0)
            {
                var cur = new JsonArray();
                var buy = new JsonArray();
                foreach (var l in PassLevels(me).Where(l => l.score <= me.PassExp))
                {
                    if (!me.PassReceived.Contains(l.level))
                    {
                        foreach (var r in l.free) cur.Add(r.DeepClone());
                        if (me.PassHigh) foreach (var r in l.high) cur.Add(r.DeepClone());
                    }
                    if (!me.PassHigh) foreach (var r in l.high) buy.Add(r.DeepClone());
                }
                me.PassLast = new JsonObject { ["isReward"] = cur.Count + buy.Count > 0, ["passId"] = me.PassId, ["high"] = me.PassHigh, ["rewards"] = buy, ["cur"] = cur };
            }
            me.PassId = id;
            me.PassExp = 0;
            me.PassHigh = false;
            me.PassReceived.Clear();
            me.PassAdReceived.Clear();
        }

        static Reply PassInfo(Ctx c)
        {
            if (!c.Me.PassUnlocked) return Reply.Ok(new JsonObject { ["state"] = 3 });
            SyncPass(c.Me);
            var cy = Rules.Cycle(Rules.PassDays);
            var last = c.Me.PassLast;
            return Reply.Ok(new JsonObject
            {
                ["state"] = 2,
                ["type"] = PassType(cy.id),
                ["endTime"] = cy.end - Rules.Now,
                ["exp"] = c.Me.PassExp,
                ["highPass"] = c.Me.PassHigh,
                ["lastReward"] = last == null ? new JsonObject { ["isReward"] = false } : new JsonObject
                {
                    ["isReward"] = last["isReward"]?.DeepClone(),
                    ["passId"] = last["passId"]?.DeepClone(),
                    ["high"] = last["high"]?.DeepClone(),
                    ["rewards"] = last["rewards"]?.DeepClone(),
                },
                ["curReward"] = last?["cur"]?.DeepClone() ?? new JsonArray(),
            });
        }

        // ---- VIP ----

        /// <summary>VIP exp is a total; the VIP table's Exp of a level is the total it takes to reach it.</summary>
        static JsonObject AddVipExp(Player me, int amount)
        {
            me.VipExp += Math.Max(0, amount);
            me.DailyVipExpGet += Math.Max(0, amount);
            var need = GameConfig.Table("VIP").Select(r => (level: GameConfig.Int(r, "Level"), exp: GameConfig.Int(r, "Exp"))).ToList();
            int level = need.Count > 0
                ? need.Where(n => n.exp <= me.VipExp).Select(n => n.level).DefaultIfEmpty(0).Max()
                : Math.Min(10, me.VipExp / 100);
            me.VipLevel = Math.Max(me.VipLevel, level);
            return new JsonObject { ["vipLevel"] = me.VipLevel, ["vipExp"] = me.VipExp, ["todayExp"] = me.DailyVipExpGet };
        }

        // ---- sweet inventor ----

        static SweetPlayer Sweet(int activity, int uid)
        {
            var key = activity + ":" + uid;
            if (!Store.S.Sweet.TryGetValue(key, out var sp)) Store.S.Sweet[key] = sp = new SweetPlayer();
            return sp;
        }

        static SweetDay SweetRequests(SweetPlayer sp, int day)
        {
            if (!sp.Requests.TryGetValue(day, out var d)) sp.Requests[day] = d = new SweetDay();
            return d;
        }
    }
}
