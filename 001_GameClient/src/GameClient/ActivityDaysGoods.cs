/*
 * Holds the data for a seven-day gift activity. SevenDayGiftData reads one table row per day and
 * turns the FreeID, BuyID1 and BuyID2 cells into lists of integer ids. SevenDayGotInfo tracks
 * which of that day's three rewards have been claimed. Every change to a claim flag calls
 * Client.Ins.SetAndSaveLocalUploadTime with the Activity module, including the changes the
 * constructors make. The flags round-trip through JSON as 1 or 0. GotBuyItemsData pairs an item id
 * and count with a scene Transform.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UI;
using XPlugin.Data.Json;
using static XPlugin.Data.Json.JObject;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class GotBuyItemsData
    {
        public int ItemID;
        public int ItemCount;
        public Transform ItemNode;
        public GotBuyItemsData(int itemID, int itemCount, Transform itemNode)
        {
            ItemID = itemID;
            ItemCount = itemCount;
            ItemNode = itemNode;
        }
    }
    public class SevenDayGiftData
    {
        public int Day;
        public List<int> FreeID;
        public List<int> BuyID1;
        public List<int> BuyID2;

        /// <summary>
        /// The Day, FreeID, BuyID1 and BuyID2 columns of the current table row are read, and each
        /// id cell is parsed through GetSplitString.
        /// </summary>
        public SevenDayGiftData(JsonLiteDB.TableReader reader)
        {
            this.Day = reader["Day"].AsInt();
            this.FreeID = GetSplitString(reader["FreeID"].OptString());
            this.BuyID1 = GetSplitString(reader["BuyID1"].OptString());
            this.BuyID2 = GetSplitString(reader["BuyID2"].OptString());
        }

        /// <summary>
        /// Splits a '|'-separated cell into ints, so "101|102|5" gives [101, 102, 5]. The marker
        /// "-1" yields null rather than an empty list, so callers must null-check each list. Any
        /// part that int.Parse rejects throws a FormatException.
        /// </summary>
        public List<int> GetSplitString(string data)
        {
            if (data == "-1")
            {
                return null;
            }
            else
            {
                List<int> tempData = new List<int>();
                string[] strArry = data.Split('|');
                foreach (string i in strArry)
                {
                    int wayNum = int.Parse(i);
                    tempData.Add(wayNum);
                }
                return tempData;
            }
        }
    }
    public class SevenDayGotInfo
    {
        private bool freeGot;
        private bool buyGot1;
        private bool buyGot2;

        public bool FreeGot
        {
            get { return freeGot; }
            // Every assignment stores the flag and asks the client to record and save a local
            // upload time for the Activity module, even when the value does not change.
            set
            {
                freeGot = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Activity);
            }
        }

        public bool BuyGot1
        {
            get { return buyGot1; }
            set
            {
                buyGot1 = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Activity);
            }
        }

        public bool BuyGot2
        {
            get { return buyGot2; }
            set
            {
                buyGot2 = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Activity);
            }
        }
        /// <summary>
        /// Assigns through the properties, so building an instance makes three save calls.
        /// </summary>
        public SevenDayGotInfo(bool freeGot, bool buyGot1, bool buyGot2)
        {
            this.FreeGot = freeGot;
            this.BuyGot1 = buyGot1;
            this.BuyGot2 = buyGot2;
        }
        public SevenDayGotInfo(JObject json)
        {
            // Any nonzero stored value reads as claimed, and a missing key defaults to 0, meaning
            // unclaimed.
            this.FreeGot = json["FreeGot"].OptInt(0) == 0 ? false : true;
            this.BuyGot1 = json["BuyGot1"].OptInt(0) == 0 ? false : true;
            this.BuyGot2 = json["BuyGot2"].OptInt(0) == 0 ? false : true;
        }
        /// <summary>
        /// Writes the flags as 1 or 0 under the same keys the JSON constructor reads, so the two
        /// round-trip.
        /// </summary>
        public JToken TOJson()
        {
            return new JObject
            {
                ["FreeGot"] = FreeGot ? 1 : 0,
                ["BuyGot1"] = BuyGot1 ? 1 : 0,
                ["BuyGot2"] = BuyGot2 ? 1 : 0,
            };
        }
    }
}
