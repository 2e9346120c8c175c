/*
 * Pairs a trim bag entry with its table data, packs its style indexes into styleBit, and splits
 * VIP from non-VIP items with < and >.
 */
using GameClient;

namespace UI
{
    public class StarTrimCellInfo
    {
        public TrimBagInfo ItemBagInfo;
        public TrimData ItemData;   //道具的表格数据
        public int styleBit; //道具的风格 bit表示
        public bool isRecommend;
        public int RecommendValue;

        public StarTrimCellInfo(TrimBagInfo bagInfo)
        {
            ItemBagInfo = bagInfo;
            ItemData = Client.Ins.Home.GetTrimData(ItemBagInfo.TrimID);
            styleBit = 0;
            // Each style index sets one bit, e.g. styles 1 and 3 give 2 | 8 = 10.
            for(int i = 0; i < ItemData.Style.Count; i++)
            {
                styleBit |= 1 << ItemData.Style[i];
            }
        }

        /// <summary>
        /// Same as the other constructor, but uses the given table data instead of looking it up by
        /// TrimID.
        /// </summary>
        public StarTrimCellInfo(TrimBagInfo bagInfo, TrimData itemData)
        {
            ItemBagInfo = bagInfo;
            ItemData = itemData;
            styleBit = 0;
            for (int i = 0; i < ItemData.Style.Count; i++)
            {
                styleBit |= 1 << ItemData.Style[i];
            }
        }

        /// <summary>
        /// True only for VIP versus non-VIP; items in the same tier compare false both ways.
        /// </summary>
        public static bool operator <(StarTrimCellInfo cell1, StarTrimCellInfo cell2)
        {
            if (cell1.ItemData.IsVIP > 0 && cell2.ItemData.IsVIP == 0)
            {
                return true;
            }
            return false;
        }

        public static bool operator >(StarTrimCellInfo cell1, StarTrimCellInfo cell2)
        {
            if (cell1.ItemData.IsVIP == 0 && cell2.ItemData.IsVIP > 0)
            {
                return true;
            }
            return false;
        }
    }
}
