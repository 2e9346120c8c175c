/*
 * Loads every ResSprite table row into a dictionary of IconData keyed by ID and lets callers look
 * one up by id; the remaining module methods do nothing or return null.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class IconModule : BaseModule
    {
        public readonly Dictionary<int, IconData> IconDatas = new Dictionary<int, IconData>();

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public IconData this[int id]
        {
            get
            {
                IconData data;
                IconDatas.TryGetValue(id, out data);
                return data;
            }
        }

        public void Destroy()
        {
            
        }

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            var reader = db["ResSprite"].GetReader();
            while (reader.Read())
            {
                var data = new IconData(reader);
                // A row whose ID is already loaded is skipped, so the first row with that ID wins.
                if (!IconDatas.ContainsKey(data.ID))
                    IconDatas.Add(data.ID, data);
            }
            // Runs the callback synchronously after every row is read; passing a null cb throws
            // here.
            cb.Invoke();
        }

        public void InitJson(JObject json)
        {
            
        }

        public void Ready()
        {
            
        }

        public string ToJsonKey()
        {
            return "Icon";
        }

        public JObject ToJsonValue()
        {
            return null;
        }

        public void InitProtobuf(ByteString msg)
        {
            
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
