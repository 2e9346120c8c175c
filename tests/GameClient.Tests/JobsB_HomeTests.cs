using System.Linq;
using Game;
using UI;
using UnityEngine;
using XPlugin.Data.Json;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The manor's rules on the shipped config DB (the shop, the upgrade and the cake also run from the start in Start_HomeTests).</summary>
    [Collection("Engine")]
    public class JobsB_HomeTests : System.IDisposable
    {
        private readonly TestClient _client = new TestClient();
        private readonly HomeModel _home;

        public JobsB_HomeTests()
        {
            _home = Client.Ins.Home;
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        // A shop buy with points takes the points first; the first copy of an item
        // brings its exp and its "new" badge, a second copy neither.
        [Fact]
        public void ShopBuyWithPoints_FirstCopyGivesExpAndBadge()
        {
            Assert.False(_home.Vo.SpendExchangePoint(101));
            Assert.Equal(100, _home.Vo.ExchangePoint);

            Assert.True(_home.Vo.SpendExchangePoint(60));
            _home.AddUnknownTypeDecorate(1100001);
            Assert.Equal(40, _home.Vo.ExchangePoint);
            Assert.Equal(1, _home.GetTrimBagInfo(1100001).TotalNum);
            Assert.True(_home.HasNewDecorateTag(1100001));
            int exp = _home.Vo.Exp;
            Assert.Equal(3, exp);

            _home.AddUnknownTypeDecorate(1100001);
            Assert.Equal(2, _home.GetTrimBagInfo(1100001).TotalNum);
            Assert.Equal(exp, _home.Vo.Exp);
            Assert.Equal(1, _home.GetNewDecorateTagNum());
        }

        // An upgrade carries the surplus exp over; prosperity counts every level's exp.
        [Fact]
        public void UpgradeLevel_CarriesSurplusExp()
        {
            _home.Vo.Exp = 130;
            _home.UpgradeLevel();
            Assert.Equal(2, _home.Vo.Level);
            Assert.Equal(30, _home.Vo.Exp);
            Assert.Equal(400, _home.GetMaxExp());
            Assert.Equal(130, _home.GetProsperity());
            Assert.True(_home.HaveLevel(5));
            Assert.False(_home.HaveLevel(6));
        }

        // The blind box (box 1) draws only decorations unlocked at the home level, and
        // prefers ones never had when the player's "new decoration" chance is certain.
        [Fact]
        public void BlindBox_DrawsUnlockedAndPrefersNew()
        {
            _home.Vo.Level = 4;
            _home.AddOneDecorate(10006);
            _home.AddOneDecorate(10007);
            Client.Ins.Player.CanGetNewDecorate = 6;
            var fresh = Client.Ins.Reward.GetBoxDecorateRewards(5, 1);
            Assert.Equal(5, fresh.Count);
            Assert.All(fresh, id => Assert.Equal(10008, id));

            // The box's trims (1110002, 1110003) come at home level 5.
            Client.Ins.Player.CanGetNewDecorate = -4;
            var any = Client.Ins.Reward.GetBoxDecorateRewards(20, 1);
            Assert.Equal(20, any.Count);
            Assert.All(any, id => Assert.Contains(id, new[] { 10006, 10007, 10008 }));

            _home.AddUnknownTypeDecorate(fresh[0]);
            Assert.Equal(1, _home.GetDecorateItemBagInfo(10008).TotalNum);
        }

        // The cake's rules: an NPC home refills one cake per 4 h since the last eat (capped), an
        // empty one is refilled at once; the own cake timer adds one cake when it runs out.
        [Fact]
        public void CakeRecovery()
        {
            _home.NPCCakeNum = 3;
            _home.EatNPCCakeTime = System.DateTime.Now.AddSeconds(-30000);
            _home.RefreshNPCCakeNum();
            Assert.Equal(5, _home.NPCCakeNum);
            _home.EatNPCCakeTime = System.DateTime.Now.AddDays(-2);
            _home.RefreshNPCCakeNum();
            Assert.Equal(HomeModel.NPCCakeMaxNum, _home.NPCCakeNum);
            _home.NPCCakeNum = 0;
            _home.RefreshNPCCakeNum();
            Assert.Equal(HomeModel.NPCCakeMaxNum, _home.NPCCakeNum);

            _home.Vo.curCakeNum = 1;
            _home.Vo.cakeRecoveryTime = 10;
            Assert.False(_home.ReduceRecoverTime(5));
            Assert.True(_home.ReduceRecoverTime(6));
            Assert.Equal(2, _home.Vo.curCakeNum);
            Assert.Equal(HomeModel.RecoveryOneCakeTime, _home.Vo.cakeRecoveryTime);
        }

        // The draw's rules on the shipped hot-fix dialog (by touch: Start_HomeTests.DreamFurnitureDraw): a rare is
        // forced at the 10th miss with no rare yet and at 30 misses, at most 3 rares per 30 draws. The dialog is the
        // loaded hot-fix part's, so its draw step is reached by name.
        [Fact]
        public void DrawCard_PityCap()
        {
            var go = (GameObject)Object.Instantiate(XUI.UIMod.GetHotFixPrefab("DrawCardDialog", XUI.UIStack.HotFixBundleIndex));
            go.SetActive(false);
            var dialog = go.GetComponents<Component>().First(c => c.GetType().Name == "DrawCardDialog");
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            var draw = dialog.GetType().GetMethod("GetSingleDraw", flags);
            var activity = Client.Ins.Activity;
            activity.RareProbability = 0;

            activity.LotteryCount = 9;
            Assert.False((bool)draw.Invoke(dialog, null));
            Assert.True((bool)draw.Invoke(dialog, null));
            Assert.Equal(0, activity.LotteryCount);
            Assert.Equal(1, activity.BestCount);

            activity.LotteryCount = 30;
            Assert.True((bool)draw.Invoke(dialog, null));

            activity.RareProbability = 1;
            activity.BestCount = 3;
            activity.ThirtyLotteryCount = 5;
            Assert.False((bool)draw.Invoke(dialog, null));
            activity.ThirtyLotteryCount = 29;
            Assert.True((bool)draw.Invoke(dialog, null));
            Assert.Equal(1, activity.BestCount);
            Object.DestroyImmediate(go);
        }
    }
}
