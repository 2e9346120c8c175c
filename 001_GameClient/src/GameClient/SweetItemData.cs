/*
 * One sweet item row from a table. The constructor reads the plain fields, parses the
 * pipe-separated Formula into positive ints, and parses the pipe-separated Reward into triples of
 * type, id and amount. CheckMerge tests whether a set of ingredient ids matches the formula as a
 * multiset. The two LoadIcon methods put the item's icon into an Image and size it within a square
 * limit.
 */
using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class SweetItemData
    {
        public int ID;
        public string Name;
        public int Icon;
        public ESweetItemType Type;
        public int Price;
        public int Color;
        public List<int> Formula = new List<int>();
        public List<SweetReward> Rewards = new List<SweetReward>();
        public int ColorIndex;

        public SweetItemData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].OptInt();
            Name = reader["Name"].OptString();
            Icon = reader["Icon"].OptInt();
            Type = reader["Type"].OptEnum(ESweetItemType.Mat);
            Price = reader["Price"].OptInt();
            // Color is -1 when the row has none.
            Color = reader["Color"].OptInt(-1);

            Formula.Clear();
            var formulaStrs = reader["Formula"].OptString().Split("|");
            var rewardStrs = reader["Reward"].OptString().Split("|");
            foreach (var str in formulaStrs)
            {
                // Unparsable and non-positive pieces are dropped; for example, "3|0|x|7" gives
                // Formula [3, 7].
                int.TryParse(str, out var intVal);
                if (intVal > 0)
                    Formula.Add(intVal);
            }
            // A one-ingredient formula is logged as an error but still kept.
            if(Formula.Count == 1)
                Debug.LogError($"Panda Formula value is error key is {ID}");
            Rewards.Clear();
            foreach (var str in rewardStrs)
            {
                var strs = str.Split(",");
                // Each reward piece needs at least three comma-separated values; for example,
                // "1,200,5" gives Type 1, ID 200 and Amount 5. Shorter pieces are skipped, but a
                // non-numeric value in a long enough piece makes int.Parse throw.
                if (strs.Length >= 3)
                {
                    var reward = new SweetReward();
                    reward.SetValue(int.Parse(strs[0]), int.Parse(strs[1]), int.Parse(strs[2]));
                    Rewards.Add(reward);
                }
            }
        }

        public bool CheckMerge(params int[] args)
        {
            // Matches regardless of order but counts duplicates, because each argument removes one
            // equal entry from a copy of Formula. Formula [3, 3, 7] accepts (7, 3, 3) but rejects
            // (3, 7, 7), and an empty formula matches only an empty argument list.
            if (args.Length != Formula.Count) return false;
            var copyFormula = new List<int>(Formula.ToArray());
            foreach (var arg in args)
            {
                if (!copyFormula.Contains(arg)) return false;
                copyFormula.Remove(arg);
            }
            return copyFormula.Count == 0;
        }

        public void LoadIcon(UnityEngine.UI.Image img)
        {
            img.sprite = Client.Ins.Icon[Icon].GetIcon();
            // Resizes the image so the sprite fits within 110 by 110; LoadIconGet does the same
            // within 75 by 75.
            img.GetComponent<RectTransform>().sizeDelta = UI.ImageScaleHelper.GetImageSizeWithLimit(img.sprite, new Vector2(110, 110));
        }

        public void LoadIconGet(UnityEngine.UI.Image img)
        {
            img.sprite = Client.Ins.Icon[Icon].GetIcon();
            img.GetComponent<RectTransform>().sizeDelta = UI.ImageScaleHelper.GetImageSizeWithLimit(img.sprite, new Vector2(75, 75));
        }
    }

    /// <summary>
    /// A plain value triple. Because it is a struct, it is copied when added to Rewards, so
    /// SetValue has to run before Add.
    /// </summary>
    public struct SweetReward
    {
        public int Type;
        public int ID;
        public int Amount;

        public void SetValue(int type, int id, int count)
        {
            Type = type;
            ID = id;
            Amount = count;
        }
    }
}
