/*
 * Builds a bait's catch table from one table row: it reads the item ID, looks up that item's
 * shared data, then splits the Fish_pro column into two parallel lists of fish IDs and catch
 * probabilities.
 */
using System.Collections.Generic;
using DG.Tweening;
using GameClient.SubItem;
using UnityEngine;
using XPlugin.Data.JsonLiteDB;

namespace GameClient.Fish
{
    public class SubBaitData
    {
        public int Id;
        public SubItemData itemData;
        public List<int> fishList = new List<int>();
        public List<float> probabilityList = new List<float>();

        public SubBaitData(JsonLiteDB.TableReader reader)
        {
            Id = reader["ItemID"].AsInt();
            itemData = Client.Ins.SubItem[Id];
            SetList(reader);
        }

        void SetList(JsonLiteDB.TableReader reader)
        {
            //fish_pro:"4101,1500|4102,8500"
            var str = reader["Fish_pro"].AsString();
            string[] tmps1 = str.Split("|", System.StringSplitOptions.None);
            for (int i = 0; i < tmps1.Length; i++)
            {
                string[] tmps2 = tmps1[i].Split(",", System.StringSplitOptions.None);
                fishList.Add(int.Parse(tmps2[0]));//钓鱼表称为fish表的fishid
                // Weights are stored in ten-thousandths, so "4101,1500|4102,8500" gives fishList
                // [4101, 4102] and probabilityList [0.15, 0.85]; a malformed pair throws from
                // int.Parse.
                probabilityList.Add(int.Parse(tmps2[1])/10000f);
            }
        }
    }
}
