using System;
using XPlugin.Data.Json;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Jobs 30, 34-43: the social jobs, through the client's own modules and the server stand-in.</summary>
    [Collection("Engine")]
    public class JobsB_SocialTests : IDisposable
    {
        private readonly TestClient _client = new TestClient();
        private readonly int _me;
        private readonly JObject _bob;

        public JobsB_SocialTests()
        {
            _me = Client.Ins.Player.Me.ID;
            _bob = TestServer.NewPlayer("Bob");
            // A guild costs 100 diamonds (the shipped CreateCost).
            Client.Ins.Item.FindItemByType(ItemType.Diamond).ChangeAmount(1000);
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        private int Bob => _bob["id"].AsInt();
        private string BobToken => _bob["token"].AsString();

        private static bool Wait(Action<Action<bool>> call)
        {
            bool? ok = null;
            call(b => ok = b);
            TestClient.Pump(() => ok.HasValue);
            return ok.Value;
        }

        private void MakeFriends()
        {
            TestServer.Post("Friend.request", "{\"uid\":" + _me + "}", BobToken);
            var friends = Client.Ins.Friend;
            Assert.True(Wait(cb => friends.GetApplyListToMe(cb)));
            Assert.True(Wait(cb => friends.AcceptApply(Bob, cb)));
        }

        // Job 34: a request from Bob shows in my list; accepting makes him a friend; delete removes him.
        [Fact]
        public void Job34_Friends_AcceptThenDelete()
        {
            var friends = Client.Ins.Friend;
            TestServer.Post("Friend.request", "{\"uid\":" + _me + "}", BobToken);
            Assert.True(Wait(cb => friends.GetApplyListToMe(cb)));
            Assert.True(friends.ApplyFriendMap.ContainsKey(Bob));

            Assert.True(Wait(cb => friends.AcceptApply(Bob, cb)));
            Assert.False(friends.ApplyFriendMap.ContainsKey(Bob));
            Assert.True(friends.IsMyFriend(Bob));

            Assert.True(Wait(cb => friends.GetFriendList(cb)));
            Assert.True(friends.FriendMap.ContainsKey(Bob));

            Assert.True(Wait(cb => friends.DeleteFriend(Bob, cb)));
            Assert.False(friends.IsMyFriend(Bob));
            Assert.True(Wait(cb => friends.GetFriendList(cb)));
            Assert.False(friends.FriendMap.ContainsKey(Bob));
        }

        // Job 35 + 30: visiting Bob's home switches the home lookups to his; eating his cake takes one
        // from his stock; back home the own data shows again.
        [Fact]
        public void Job35_VisitFriendHome_EatCakeAndGoBack()
        {
            MakeFriends();
            JobsB.SaveHome(Bob, new Auth.PbHome { Level = 2 });
            var home = Client.Ins.Home;
            var bob = Client.Ins.Friend.FriendMap[Bob];
            Assert.True(Wait(cb => Client.Ins.Friend.AccessFriend(bob, cb)));
            Assert.True(home.Vo.isNoMyHome);
            Assert.True(home.Vo.isMyFriend);
            Assert.Equal(Bob, home.Vo.CurHomeUserID);
            Assert.Equal(2, home.Vo.FriendLevel);
            Assert.Equal(4, home.GetMaxCakeNum());

            int cakes = home.GetCurCakeNum();
            Assert.True(cakes > 0);
            bool eaten = false;
            home.EatFriendCake(() => eaten = true);
            TestClient.Pump(() => eaten);
            Assert.Equal(cakes - 1, home.GetCurCakeNum());
            Assert.True(home.Vo.FriendCakeEatToday);

            bool liked = Wait(cb => Client.Ins.Friend.OnClickLike(true, cb));
            Assert.True(liked);

            home.BackToSelfHome();
            Assert.False(home.Vo.isNoMyHome);
            Assert.Equal(home.Vo.curCakeNum, home.GetCurCakeNum());
        }

        private static void Done(Action<Action> call)
        {
            bool done = false;
            call(() => done = true);
            TestClient.Pump(() => done);
        }

        // Job 39: a search finds Bob's guild; my request to join shows as sent; once Bob agrees
        // the guild info makes me a member.
        [Fact]
        public void Job39_Guild_SearchRequestAndJoin()
        {
            var guild = Client.Ins.Guild;
            int id = TestServer.Post("Guild.Create", "{\"name\":\"Oaks\",\"type\":2}", BobToken)["R"]["id"].AsInt();

            Done(cb => guild.SearchGuild(null, "Oak", null, cb));
            var found = Assert.Single(guild.GuildList);
            Assert.Equal(id, found.id);

            Assert.True(Wait(cb => guild.RequestJoinGuild(found, cb)));
            Assert.True(guild.MeRequestOtherList.ContainsKey(id));
            Assert.True(Wait(cb => guild.GetGuildInfo(cb)));
            Assert.False(Client.Ins.Player.Me.isInGuild);

            TestServer.Post("Guild.AgreeRequest", "{\"uid\":" + _me + "}", BobToken);
            Assert.True(Wait(cb => guild.GetGuildInfo(cb)));
            Assert.True(Client.Ins.Player.Me.isInGuild);
            Assert.Equal(id, Client.Ins.Player.Me.GuildInfo.id);
            Assert.False(Client.Ins.Player.Me.isGuildMaster);
        }

        // Job 40: the master approves a request and kicks the member; a plain member may not.
        [Fact]
        public void Job40_GuildManagement_ApproveAndKick()
        {
            var guild = Client.Ins.Guild;
            Done(cb => guild.CreateGuild(new Guild.GuildData { name = "Elms", guildType = Guild.GuildType.Apply }, cb));
            Assert.True(Client.Ins.Player.Me.isGuildMaster);
            Assert.True(Wait(cb => guild.GetGuildInfo(cb)));
            int id = Client.Ins.Player.Me.GuildInfo.id;

            TestServer.Post("Guild.RequestJoin", "{\"guildId\":" + id + "}", BobToken);
            Assert.True(Wait(cb => guild.GetOtherRequestMyGuildList(cb)));
            Assert.True(guild.OtherRequestMeList.ContainsKey(Bob));
            Assert.True(Wait(cb => guild.AgreeJoinRequest(Bob, cb)));
            Done(cb => guild.GetMemberList(cb));
            Assert.Equal(2, guild.memberList.Count);

            Assert.True(Wait(cb => guild.KickOutMember(Bob, cb)));
            Done(cb => guild.GetMemberList(cb));
            Assert.Equal(new[] { _me }, guild.memberList.Keys);

            Client.Ins.Player.Me.GuildInfo.duty = Guild.GuildDuty.Member;
            Assert.False(Wait(cb => guild.KickOutMember(_me, cb)));
        }

        // Job 42: a sent line is kept and comes back from the server with the guild's messages.
        [Fact]
        public void Job42_GuildChat_SendThenRead()
        {
            Done(cb => Client.Ins.Guild.CreateGuild(new Guild.GuildData { name = "Ash" }, cb));
            var chat = new Guild.GuildChat();
            Guild.ChatMsg sent = null;
            chat.SendMsg("hello", m => sent = m);
            TestClient.Pump(() => sent != null);
            Assert.Equal("hello", sent.msg);

            System.Collections.Generic.List<Guild.ChatMsg> read = null;
            chat.GetMsg(list => read = list);
            TestClient.Pump(() => read != null);
            Assert.Contains(read, m => m.msg == "hello" && m.uid == _me);
        }

        private void SendMail(string title, string items)
        {
            TestServer.Post("Admin.sendMail", "{\"uid\":" + _me + ",\"title\":\"" + title + "\",\"content\":\"c\",\"items\":" + items + "}");
        }

        // Job 43: list, read a plain mail, claim a gift (exchange points), then delete what was read.
        [Fact]
        public void Job43_Mail_ReadClaimAndDeleteRead()
        {
            int points = Client.Ins.Home.Vo.ExchangePoint;
            SendMail("note", "[]");
            SendMail("gift", "[[11,50]]");
            var mail = Client.Ins.Mail;
            Assert.True(Wait(cb => mail.GetMailInfo(cb)));
            var ids = mail.GetMailIds();
            Assert.Equal(2, ids.Count);
            Assert.True(mail.IsPoint);
            int gift = ids.Find(i => mail[i].HaveGift), note = ids.Find(i => !mail[i].HaveGift);

            mail.ReadMail(note);
            TestClient.Pump(() => mail.SelectedMid == note);
            Assert.Equal("c", mail[note].Content);
            Assert.True(mail[note].IsReward);
            // The unclaimed gift now comes first although its id is higher.
            Assert.True(gift > note);
            Assert.Equal(new[] { gift, note }, mail.GetMailIds());

            mail.ReceiveOneMail(gift, null);
            TestClient.Pump(() => mail[gift].IsReward);
            Assert.Equal(points + 50, Client.Ins.Home.Vo.ExchangePoint);
            Assert.False(mail.IsPoint);

            mail.DeleteReadMail();
            TestClient.Pump(() => mail.GetMailIds().Count == 0);
            Assert.True(Wait(cb => mail.GetMailInfo(cb)));
            Assert.Empty(mail.GetMailIds());
        }

        // Job 43, claim all: the gifts of every unclaimed mail are summed per item.
        [Fact]
        public void Job43_Mail_ClaimAllSumsTheGifts()
        {
            int points = Client.Ins.Home.Vo.ExchangePoint;
            SendMail("a", "[[11,2]]");
            SendMail("b", "[[11,3]]");
            var mail = Client.Ins.Mail;
            Assert.True(Wait(cb => mail.GetMailInfo(cb)));
            mail.ReceiveAllMail(null);
            TestClient.Pump(() => mail.GetMailIds().TrueForAll(i => mail[i].IsReward));
            Assert.Equal(points + 5, Client.Ins.Home.Vo.ExchangePoint);
        }

        // Job 38: a chosen flag reaches the server and the player; an unknown saved flag falls
        // back to the default one (the shipped Flag: 1 is the default, 2 and 3 of map 1).
        [Fact]
        public void Job38_Flag_ChangeAndFallback()
        {
            var flags = Client.Ins.Flag;
            Assert.True(Wait(cb => flags.SetPlayFlag(flags[2], cb)));
            Assert.Equal(2, Client.Ins.Player.Me.Flag);
            Assert.Equal(2, GameServer.Store.Get(_me).Flag);

            Assert.Equal(2, flags.CheckExitFlag(2));
            Assert.Equal(1, flags.CheckExitFlag(99));
            TestClient.Pump(() => Client.Ins.Player.Me.Flag == 1);
            Assert.Equal(1, GameServer.Store.Get(_me).Flag);
        }

        // Job 37: a new avatar and background reach the server and the player; the frame left out stays.
        [Fact]
        public void Job37_OwnProfile_ChangeAvatar()
        {
            var me = Client.Ins.Player.Me;
            me.AvatarFrame = 7;
            Client.Ins.Player.ChangeAvatar(5, null, 3);
            TestClient.Pump(() => me.AvatarBG == 3);
            Assert.Equal(5, me.Avatar.OptInt());
            Assert.Equal(7, me.AvatarFrame);
            var server = GameServer.Store.Get(_me);
            Assert.Equal("5", server.Avatar.ToJsonString());
            Assert.Equal(3, server.AvatarBG);
            Assert.Equal(0, server.AvatarFrame);
        }

        // Job 36: from Bob's card: ask to be friends (the add button turns grey), and as guild
        // master invite him; once he accepts he can no longer be invited.
        [Fact]
        public void Job36_OtherProfile_AddFriendAndGuildInvite()
        {
            Assert.True(Wait(cb => Client.Ins.Friend.SendApply(Bob, cb)));
            Assert.True(Client.Ins.Friend.IsApplyFriend(Bob));

            var guild = Client.Ins.Guild;
            Assert.False(Wait(cb => guild.InviteJoin(Bob, cb)));
            Done(cb => guild.CreateGuild(new Guild.GuildData { name = "Firs", guildType = Guild.GuildType.Invite }, cb));
            Assert.True(Wait(cb => guild.GetGuildInfo(cb)));
            Assert.True(Wait(cb => guild.GetUserCanInvite(Bob, cb)));
            Assert.True(Wait(cb => guild.InviteJoin(Bob, cb)));

            TestServer.Post("Guild.AgreeInvite", "{\"guildId\":" + Client.Ins.Player.Me.GuildInfo.id + "}", BobToken);
            Done(cb => guild.GetMemberList(cb));
            Assert.True(guild.memberList.ContainsKey(Bob));
            Assert.False(Wait(cb => guild.GetUserCanInvite(Bob, cb)));
        }

        // Job 41: I ask the guild for 3 of a crop; Bob helps once; collecting gives me some of it,
        // and a second collect gives nothing more.
        [Fact]
        public void Job41_GuildHelp_AskHelpCollect()
        {
            var guild = Client.Ins.Guild;

            Done(cb => guild.CreateGuild(new Guild.GuildData { name = "Yews", guildType = Guild.GuildType.Open }, cb));
            Assert.True(Wait(cb => guild.GetGuildInfo(cb)));
            TestServer.Post("Guild.RequestJoin", "{\"guildId\":" + Client.Ins.Player.Me.GuildInfo.id + "}", BobToken);

            Done(cb => guild.RequestHelp(new GuildHelpData(GuildHelpType.Crop, 1201, 0, 0) { targetCount = 3 }, false, cb));
            Assert.True(Wait(cb => guild.GetGuildHelpList(cb)));
            var help = Assert.Single(guild.GuildHelpList.Values);
            Assert.Equal(1201, help.targetItemId);
            Assert.Equal(3, help.targetItemCount);

            Assert.Null(TestServer.Post("Guild.Help", "{\"type\":0,\"id\":" + help.id + "}", BobToken)["E"].OptString(null));
            System.Collections.Generic.List<(int, int)> got = null;
            guild.CollectCropHelp(r => got = r);
            TestClient.Pump(() => got != null);
            // One help brings 1 to 3 of the crop (the shipped MutualAidProbability).
            var first = Assert.Single(got);
            Assert.Equal(1201, first.Item1);
            Assert.InRange(first.Item2, 1, 3);
            Assert.Equal(first.Item2, help.collectCount);

            got = null;
            guild.CollectCropHelp(r => got = r);
            TestClient.Pump(() => got != null);
            Assert.Equal(new[] { (1201, 0) }, got);
        }

        // Job 30: Bob eats my cake; my cake info lists him for a reward; collecting the reward
        // empties the list on the server.
        [Fact]
        public void Job30_OwnCake_EatenThenRewardCollected()
        {
            MakeFriends();
            TestServer.Post("Friend.stealVeGeTables", "{\"uid\":" + _me + "}", BobToken);
            var home = Client.Ins.Home;
            bool done = false;
            home.RefreshCakeInfo(() => done = true);
            TestClient.Pump(() => done);
            Assert.Equal(2, home.GetCurCakeNum());
            Assert.True(home.Vo.cakeRecoveryTime > 0);
            Assert.Equal("Bob", Assert.Single(home.Vo.eatCakeRewardInfoList).Name);

            done = false;
            home.GetCakeReward(() => done = true);
            TestClient.Pump(() => done);
            done = false;
            home.RefreshCakeInfo(() => done = true);
            TestClient.Pump(() => done);
            Assert.Empty(home.Vo.eatCakeRewardInfoList);
        }

        // Job 35, likes: a like from Bob shows on his friend entry and can be claimed once.
        [Fact]
        public void Job35_LikeReward_ClaimedOnce()
        {
            MakeFriends();
            TestServer.Post("Friend.Like", "{\"ids\":[" + _me + "]}", BobToken);
            var friends = Client.Ins.Friend;
            Assert.True(Wait(cb => friends.GetFriendList(cb)));
            Assert.True(friends.FriendMap[Bob].TargetLike);

            int? count = null;
            friends.GetLikeReward((ok, n) => count = ok ? n : -1);
            TestClient.Pump(() => count.HasValue);
            Assert.Equal(1, count);

            Assert.True(Wait(cb => friends.GetFriendList(cb)));
            Assert.True(friends.FriendMap[Bob].TargetLikeReward);
        }
    }
}
