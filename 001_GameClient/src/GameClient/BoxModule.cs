using System;
using System.Collections.Generic;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using IMessage = Google.Protobuf.IMessage;

namespace GameClient
{
    /// <summary>
    /// 宝箱. The reward rows of every box on the board (table Box, one BoxData per row): opening
    /// box BoxID draws NumMin..NumMax rewards from reward library RewardID. Config only, nothing
    /// saved.
    /// </summary>
    public class BoxModule : BaseModule
    {
        /// <summary>
        /// All rows in table order; a box may have several.
        /// </summary>
        public List<BoxData> BoxRewardDatas = new List<BoxData>();

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            BoxRewardDatas.Clear();
            var reader = db["Box"].GetReader();
            while (reader.Read())
            {
                BoxRewardDatas.Add(new BoxData(reader));
            }
            cb?.Invoke();
        }

        /// <summary>
        /// The first row of the box, or null when the box has none.
        /// </summary>
        public BoxData GetBoxData(int boxId)
        {
            return BoxRewardDatas.Find(d => d.BoxID == boxId);
        }

        public void Ready()
        {
        }

        public void Destroy()
        {
        }

        public void InitJson(JObject json)
        {
        }

        public void InitProtobuf(Google.Protobuf.ByteString msg)
        {
        }

        public string ToJsonKey()
        {
            return null;
        }

        public JObject ToJsonValue()
        {
            return null;
        }

        public IMessage ToProtobuf()
        {
            return null;
        }

        public void Clear()
        {
        }
    }
}
