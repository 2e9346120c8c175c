/*
 * Holds one fish's table row: star level, a tension value scaled from ten-thousandths, weight and
 * length ranges parsed into Vector2 pairs, and an optional list of guaranteed-receive counts.
 * GetRandomWeight and GetRandomLength draw values from those ranges.
 */
using System.Collections.Generic;
using GameClient.SubItem;
using UnityEngine;
using XPlugin.Data.JsonLiteDB;

namespace GameClient.Fish
{
    public class SubFishData
    {
        public float InitialTensionLength;
        public int Id;
        public SubItemData itemData;
        public int StarLevel;
        private Vector2 weightRange;
        private Vector2 lengthRange;
        public List<int> guaranteedToReceiveTimes = new List<int>();
        
        public SubFishData(JsonLiteDB.TableReader reader)
        {
            Id = reader["ID"].AsInt();
            itemData = Client.Ins.SubItem[Id];
            // A stored 5000 becomes 0.5.
            InitialTensionLength = reader["Fish_GameAreaInit"].AsInt() / 10000f;
            StarLevel = reader["Star"].AsInt();
            weightRange = Util.GALTAVIOUtil.ParsePosVector2(reader["Weight"].AsString());
            lengthRange = Util.GALTAVIOUtil.ParsePosVector2(reader["Length"].AsString());
            //drop 单个数字列表 0|1|10|5,存储的是背包的第几次对应可以获取到的
            var basicStr = reader["Guaranteed_Times"].OptString();
            // An empty or missing Guaranteed_Times leaves the list empty; otherwise "0|1|10|5"
            // yields [0, 1, 10, 5] in order.
            if (!Util.GALTAVIOUtil.IsNullOrEmpty(basicStr))
            {
                string[] timeStrArray = basicStr.Split("|", System.StringSplitOptions.None);
                foreach (var str in timeStrArray)
                {
                    guaranteedToReceiveTimes.Add(int.Parse(str));
                }
            }
        }
        
        public float GetRandomWeight()
        {
            // Float Random.Range includes both ends; the result is rounded to two decimals, so
            // 1.234 becomes 1.23.
            return (float)System.Math.Round(UnityEngine.Random.Range(weightRange.x, weightRange.y),2);
        }
        public float GetRandomLength()
        {
            return (float)System.Math.Round(UnityEngine.Random.Range(lengthRange.x, lengthRange.y),2);
        }
    }
}
