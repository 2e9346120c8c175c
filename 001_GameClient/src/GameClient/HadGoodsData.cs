/*
 * Holds a player's state for one goods entry: whether its reward was received, how many times it
 * was bought, and a separate gem purchase count. Every property setter asks the client to save a
 * local upload time for the Book module, including the setters the constructors run. TOJson writes
 * the same Received, Num and GemNum keys that the JSON constructor reads.
 */
using XPlugin.Data.Json;

namespace GameClient
{
    public class HadGoodsData
    {
        private bool isGetReward;
        private int buyCounts;
        /// <summary>
        /// This field is public, so writing it directly skips the save that the BuyCountsDiamond
        /// setter triggers.
        /// </summary>
        public int buyCountsDiamond;

        public bool IsGetReward
        {
            get { return isGetReward; }
            set
            {
                isGetReward = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Book);
            }
        }
        public int BuyCounts
        {
            get { return buyCounts; }
            set
            {
                buyCounts = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Book);
            }
        }

        public int BuyCountsDiamond
        {
            get { return buyCountsDiamond; }
            set
            {
                buyCountsDiamond = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Book);
            }
        }
        public HadGoodsData(bool isGetReward, int buyCounts, int buyCountsDiamond)
        {
            this.IsGetReward = isGetReward;
            this.BuyCounts = buyCounts;
            this.BuyCountsDiamond = buyCountsDiamond;
        }
        public HadGoodsData(JObject json)
        {
            this.IsGetReward = (json["Received"].OptInt(0) == 0 ? 0 : 1) == 0 ? false : true;
            this.BuyCounts = json["Num"].OptInt(0);
            this.BuyCountsDiamond = json["GemNum"].OptInt(0);
        }
        public JObject TOJson()
        {
            return new JObject
            {

                ["Received"] = IsGetReward ? 1 : 0,
                ["Num"] = BuyCounts,
                ["GemNum"] = BuyCountsDiamond,

            };
        }
    }
}
