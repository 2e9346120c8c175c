/*
 * Loads the MapLockCond table into a dictionary of per-map unlock conditions keyed by MapID, and
 * declares static events that carry no data. The remaining BaseModule members do nothing or return
 * null.
 */
using System.Collections.Generic;
using UnityEngine;
using XPlugin;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using IMessage = Google.Protobuf.IMessage;

namespace GameClient
{
    /// <summary>
    /// One row of the MapLockCond table; every column, IsVIP included, is read and stored as an
    /// int.
    /// </summary>
    public class MapLockCondData
    {
        public int MapID;
        public int Level;
        public int CharacterID; //关联的角色id
        public int SolicitationID;
        public int IsVIP;
        public int Keys; //魔钥数量
        public int FirstGridIndex;
        public MapLockCondData(JsonLiteDB.TableReader reader)
        {
            MapID = reader["MapID"].AsInt();
            Level = reader["Level"].AsInt();
            CharacterID = reader["CharacterID"].AsInt();
            SolicitationID = reader["SolicitationID"].AsInt();
            IsVIP = reader["IsVIP"].AsInt();
            Keys = reader["Keys"].AsInt();
            FirstGridIndex = reader["FirstGridIndex"].AsInt();
        }

    }
    
    public class MapLockCondModule : BaseModule
    {
        /// <summary>
        /// Keyed by MapID and filled only by InitData, so it stays empty until the table has been
        /// loaded.
        /// </summary>
        public Dictionary<int,MapLockCondData> MapLockCondData=new Dictionary<int, MapLockCondData>();


        public void InitData(JsonLiteDB db, JObject json, System.Action cb)
        {
            // Each row read becomes one entry; Dictionary.Add throws ArgumentException if two rows
            // share a MapID, which stops loading before cb runs.
            var tr = db["MapLockCond"].GetReader();
            while (tr.Read())
            {
                var data = new MapLockCondData(tr);
                MapLockCondData.Add(data.MapID, data);
            }
            cb?.Invoke();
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
            return "MapLockCond";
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
        
        /// <summary>
        /// Handlers get no payload, so they must read whatever state they need themselves.
        /// </summary>
        public static readonly ClientEvent MapLockCondEvent = new ClientEvent();

        public static readonly ClientEvent ClickAreaMapEvent = new ClientEvent();
        
        public static readonly ClientEvent MapLockIsCompEvent = new ClientEvent();
        
        public static readonly ClientEvent MapLockIsBrokeEvent = new ClientEvent();


        public static readonly ClientEvent MapHiddenEvent = new ClientEvent();
        public static readonly ClientEvent InitVIPMapLandEvent = new ClientEvent();
        public static readonly ClientEvent HideVipUnderCloudTagEvent = new ClientEvent();
        public static readonly ClientEvent MapShadowAreaEvent = new ClientEvent();
        public static readonly ClientEvent ChangeMapShadowEvent = new ClientEvent();
    }
}
