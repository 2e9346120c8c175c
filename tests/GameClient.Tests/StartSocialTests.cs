using System;
using System.IO;
using System.Linq;
using GameClient;
using UI;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>
    /// The social jobs (34-43) from the start: the client booted against the server stand-in, whose world
    /// holds the neighbours Mia and Leo (SocialApi.MeetNeighbours), the dialogs from the shipped prefabs.
    /// </summary>
    internal static class Social
    {
        public static void Boot(string data = null)
        {
            StartWorld.Boot(data);
            Assert.True(StartWorld.ShowsMain(), "the main screen never showed");
        }

        public static T Shows<T>(Func<T, bool> ready = null) where T : Component
        {
            T found = null;
            Assert.True(StartWorld.Pump(() => (found = UnityEngine.Object.FindObjectOfType<T>()) != null && (ready == null || ready(found)), 600, 1f / 30, 20), typeof(T).Name + " never showed");
            return found;
        }

        public static void Until(Func<bool> done, string what)
        {
            Assert.True(StartWorld.Pump(done, 600, 1f / 30, 20), what);
        }

        public static GameServer.Player Me
        {
            get { lock (GameServer.Store.Lock) return GameServer.Store.Get(Client.Ins.Player.ID); }
        }

        /// <summary>Quits and starts again on the same install (the data folder the test's boot made).</summary>
        public static void Restart()
        {
            string install = Path.GetDirectoryName(Application.persistentDataPath);
            StartWorld.Quit();
            Boot(install);
        }
    }

    /// <summary>43 Mail: the three mails of a new player; read one, claim its gift, claim the rest, delete what was read.</summary>
    public class Start_MailTests : IDisposable
    {
        [Fact]
        public void ReadClaimClaimAllAndDeleteRead()
        {
            Social.Boot();
            StartWorld.Click(MainDialog.Ins.GetComponentInChildren<TopPanel>(true).OnClickMail);
            var dialog = Social.Shows<MailDialog>(d => d.MailScroll.GetItemsCount() == 3);
            var cells = dialog.MailScroll.Content.GetComponentsInChildren<ItemMail>();
            Assert.Equal(new[] { "Welcome", "Hello neighbour", "From Leo" }, cells.Select(c => c.TextTitle.text));

            StartWorld.Click(cells[0].OnClickSelf);
            Social.Until(() => dialog.MailUI.TxtTitle.text == "Welcome" && dialog.MailUI.BtnReceive.activeSelf, "the gift never opened");
            Assert.Equal(2, dialog.MailUI.RewardScroll.GetItemsCount());
            long coins = Client.Ins.Item.FindItemByType(ItemType.Gold).NowAmount;
            StartWorld.Click(dialog.MailUI.OnBtnReceive);
            Social.Until(() => dialog.MailUI.BtnDelete.activeSelf, "the gift was never claimed");
            Assert.Equal(coins + 100, Client.Ins.Item.FindItemByType(ItemType.Gold).NowAmount);

            long points = Client.Ins.Home.Vo.ExchangePoint;
            StartWorld.Click(dialog.OnClickReceive);
            Social.Until(() => Client.Ins.Home.Vo.ExchangePoint == points + 20, "Leo's gift was never claimed");
            // Nothing is left to claim: a second tap asks nothing.
            StartWorld.Click(dialog.OnClickReceive);
            StartWorld.Pump(() => false, 30);
            Assert.Equal(points + 20, Client.Ins.Home.Vo.ExchangePoint);

            StartWorld.Click(dialog.OnClickDeleteRead);
            Social.Until(() => dialog.MailScroll.GetItemsCount() == 1, "the read mails were never deleted");
            Assert.Equal("Hello neighbour", Assert.Single(Social.Me.Mails).Title);

            Social.Restart();
            bool? ok = null;
            Client.Ins.Mail.GetMailInfo(r => ok = r);
            Social.Until(() => ok == true, "no mail list after the restart");
            Assert.Equal("Hello neighbour", Client.Ins.Mail[Assert.Single(Client.Ins.Mail.GetMailIds())].Title);
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
