/*
 * Runs a friend visit end to end. A second player is made on the test server and becomes a friend
 * through the request and accept calls. The client then visits, eats a cake, likes and returns
 * home. Wait turns the callback-based module calls into blocking ones by pumping the client until
 * the callback has fired.
 */
using System;
using XPlugin.Data.Json;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>Eating a friend's cake on a visit, through the client's own modules and the server stand-in.</summary>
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
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        private int Bob => _bob["id"].AsInt();
        private string BobToken => _bob["token"].AsString();

        /// <summary>
        /// ok stays null until the callback sets it. Pump therefore runs until the call has
        /// answered either way, and its bool is returned.
        /// </summary>
        private static bool Wait(Action<Action<bool>> call)
        {
            bool? ok = null;
            call(b => ok = b);
            TestClient.Pump(() => ok.HasValue);
            return ok.Value;
        }

        private void MakeFriends()
        {
            // Bob sends the request to this player's ID with his own token. The client then finds
            // it in the requests made to it and accepts it.
            TestServer.Post("Friend.request", "{\"uid\":" + _me + "}", BobToken);
            var friends = Client.Ins.Friend;
            Assert.True(Wait(cb => friends.GetApplyListToMe(cb)));
            Assert.True(Wait(cb => friends.AcceptApply(Bob, cb)));
        }

        // Visiting Bob's home switches the home lookups to his; eating his cake takes one
        // from his stock; back home the own data shows again.
        [Fact]
        public void VisitFriendHome_EatCakeAndGoBack()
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
            // Bob's home was saved at level 2, and the visited home reports a cake capacity of 4
            // for that level.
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
            // Back home, the cake count comes from the own curCakeNum again, not from Bob's stock.
            Assert.Equal(home.Vo.curCakeNum, home.GetCurCakeNum());
        }
    }
}
