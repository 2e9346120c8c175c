namespace GameClient.Tests
{
    /// <summary>
    /// Section A set-up: the client started as the start does it (TestClient), at its main screen on
    /// TileScene with the shipped board.
    /// </summary>
    internal sealed class JobsAWorld : System.IDisposable
    {
        public readonly TestClient Test = new TestClient();

        public Client Client => Test.Client;

        public long Gold => Client.Item.FindItemByType(ItemType.Gold).NowAmount;
        public long Diamond => Client.Item.FindItemByType(ItemType.Diamond).NowAmount;

        public void Give(ItemType type, int amount)
        {
            Client.Item.FindItemByType(type).ChangeAmount(amount);
        }

        /// <summary>The player past the tutorial, as a returning player starts (IslandStart.PastTutorial).</summary>
        public void EndFirstGuide()
        {
            IslandStart.PastTutorial();
        }

        /// <summary>The VIP level the login reply gives (table VIP must hold it).</summary>
        public void Vip(int level)
        {
            Client.Player.Me.VipLevel = new VIPLevel(level);
        }

        public void Dispose()
        {
            Test.Dispose();
        }
    }
}
