/*
 * Holds one shop row read from a table reader, turning the IncrementPrice and CommodityType
 * columns into integer lists through GetSplitString. The CaptionType column fills GoodsType. Other
 * columns are read as single integers.
 */
using System.Collections.Generic;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class ShopData
    {
        public int ID;
        public int ShopType;
        public int UnLock;
        public int ItemID;
        public int ItemAmount;
        public int Price;
        public List<int> IncrementPrice; //涨价间隔
        public int CurrencyType;
        public int LimitCount;
        public int ShopNameType;
        public List<int> CommodityType;
        public int GoodsType;
        public int CaptionID;//TAG金币标签ID

        public ShopData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            ShopType = reader["ShopType"].AsInt();
            UnLock = reader["UnLock"].AsInt();
            ItemID = reader["ItemID"].AsInt();
            ItemAmount = reader["ItemAmount"].AsInt();
            Price = reader["Price"].AsInt();
            // Null rather than a list when the column holds -1, so code reading IncrementPrice or
            // CommodityType must handle null.
            IncrementPrice = GetSplitString(reader["IncrementPrice"].OptString());
            CurrencyType = reader["CurrencyType"].AsInt();
            LimitCount = reader["LimitCount"].AsInt();
            ShopNameType = reader["ShopNameType"].AsInt();
            GoodsType= reader["CaptionType"].AsInt();
            CaptionID = reader["CaptionID"].AsInt();
            CommodityType= GetSplitString(reader["CommodityType"].OptString());
        }


        /// <summary>
        /// 把字符串表中每一条数据用|分割，组成列表
        /// </summary>
        /// <param name="data"></param>
        /// <returns>把详细数据按照类型组合到了列表里</returns>
        public List<int> GetSplitString(string data)
        {
            // Only the exact text "-1" maps to null; "-1|2" is parsed as the numbers -1 and 2.
            // Example: "5|10|20" gives [5, 10, 20]; any piece that is not an integer makes
            // int.Parse throw.
            if(data == "-1")
            {
                return null;
            }
            List<int> model = new List<int>();
            string[] values = data.Split('|');
            foreach (var item in values)
            {
                int value = int.Parse(item);
                model.Add(value);
            }
            return model;
        }
    }
}
