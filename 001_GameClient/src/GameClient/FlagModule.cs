/*
 * Loads world-map and flag rows and tracks two map IDs: _curMapId is the map of the player's flag,
 * and _showMapId is the map the flag list is showing. A flag with MapID -1 is the default: it is
 * returned for unknown IDs and put first in each map's list. Maps that no flag points to are
 * dropped after loading. The JSON and protobuf methods store nothing for this module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Auth;
using Google.Protobuf;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    /// <summary>
    /// One world-map row. Icon and Selected are IDs looked up in Client.Ins.Icon.
    /// </summary>
    public class WorldMapData
    {
        public readonly int ID;
        public readonly string Name;
        
        private readonly int Icon;
        private readonly int SelectedIcon;

        public WorldMapData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].OptInt();
            Name = reader["Name"].OptString();

            Icon = reader["Icon"].OptInt();
            SelectedIcon = reader["Selected"].OptInt();
        }

        /// <summary>
        /// If the icon is missing, the error is logged and the image's sprite is left unchanged.
        /// </summary>
        public void LoadIcon(Image img, bool select = false)
        {
            var iconData = select ? Client.Ins.Icon[SelectedIcon] : Client.Ins.Icon[Icon];
            if(iconData != null) img.sprite = iconData?.GetIcon();
            else Debug.LogError($"Panda world map is load icon error {(select ? SelectedIcon : Icon)}");
        }
    }

    /// <summary>
    /// One flag row. MapId links to WorldMapData.ID, -1 marks the default flag, and CheckExitFlag
    /// compares Name with the device's two-letter ISO code.
    /// </summary>
    public class FlagData
    {
        public readonly int ID;
        public readonly int MapID;
        public readonly string Name;
        
        private readonly int Icon;

        public FlagData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].OptInt();
            MapID = reader["MapId"].OptInt();
            Name = reader["Name"].OptString();
            Icon = reader["Icon"].OptInt();
        }

        public void LoadIcon(Image img)
        {
            var iconData = Client.Ins.Icon[Icon];
            if(iconData != null) img.sprite = iconData?.GetIcon();
            else Debug.LogError($"Panda world map is load icon error {Icon}");
        }
    }

    public class FlagModule : BaseModule
    {
        public Dictionary<int, WorldMapData> WorldMapDatas = new Dictionary<int, WorldMapData>();
        public Dictionary<int, FlagData> FlagDatas = new Dictionary<int, FlagData>();

        /// <summary>
        /// Fallback map for ResetSelectMapId. It starts at 1, and InitData replaces it with a
        /// flag's map when map 1 is absent.
        /// </summary>
        private int _defMapId = 1;
        private int _curMapId = 1;
        private int _showMapId = 1;

        private FlagData _defFlagData = null;
        
        //ClientEvent
        public static readonly ClientEvent EventChangeMapTag = new ClientEvent();
        public static readonly ClientEvent EventChangeFlag = new ClientEvent();

        public List<WorldMapData> GetWorldMapDatas() => WorldMapDatas.Values.ToList();
        
        /// <summary>
        /// Flags on the shown map, with the default flag first. When the shown map is -1, the
        /// filter already includes the default flag, so it is not inserted a second time.
        /// </summary>
        public List<FlagData> GetFlagDatas()
        {
            var result = FlagDatas.Values.Where(data => data.MapID == _showMapId).ToList();
            if(_showMapId != -1 && _defFlagData != null) result.Insert(0, _defFlagData);
            return result;
        }
        /// <summary>
        /// Unknown IDs fall back to the default flag, which is null if no flag has MapID -1.
        /// </summary>
        public FlagData this[int id]
        {
            get
            {
                if (!FlagDatas.TryGetValue(id, out var data)) data = _defFlagData;
                return data ;
            }
        }

        /// <summary>
        /// A known ID just sets the current map. Otherwise it picks the flag named after the
        /// device's two-letter ISO code, or else the default flag. It then requests the change and
        /// returns that flag's ID at once, without waiting for the server's answer.
        /// </summary>
        public int CheckExitFlag(int flagId)
        {
            if (FlagDatas.ContainsKey(flagId))
            {
                _curMapId = FlagDatas[flagId].MapID;
                return flagId;
            }

            var target = _defFlagData;
            var iso = Utils.GetCurTwoISO();
            foreach (var data in FlagDatas.Values)
            {
                if (data.Name == iso)
                {
                    target = data;
                    break;
                }
            }
            
            _curMapId = target.MapID;
            SetPlayFlag(target);
            return target.ID;
        }

        public int ShowMapId => _showMapId;
        
        /// <summary>
        /// Shows the current map if it survived loading, and the default map otherwise.
        /// </summary>
        public void ResetSelectMapId()
        {
            _showMapId = WorldMapDatas.ContainsKey(_curMapId) ? _curMapId : _defMapId;
        }

        /// <summary>
        /// Returns false when the map is already shown, so callers can skip a redraw.
        /// </summary>
        public bool SetSelectMapId(int mapId)
        {
            if (_showMapId == mapId) return false;
            
            _showMapId = mapId;
            return true;
        }

        /// <summary>
        /// curOpenMapId starts with every map ID, and each flag removes its own map's ID. Whatever
        /// remains are the maps without flags, which are removed only after cb runs, so the
        /// callback still sees them.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            var curOpenMapId = new List<int>();
            
            WorldMapDatas.Clear();
            var reader = db["WorldMap"].GetReader();
            while (reader.Read())
            {
                var data = new WorldMapData(reader);
                WorldMapDatas.Add(data.ID, data);
                curOpenMapId.Add(data.ID);
            }

            FlagDatas.Clear();
            var reader2 = db["Flag"].GetReader();
            while (reader2.Read())
            {
                var data = new FlagData(reader2);
                FlagDatas.Add(data.ID, data);
                // Keeps replacing the fallback until it is a real map. For example, with no map 1
                // and flags whose MapIDs are -1 and then 2, it becomes -1 and then 2, and stays at
                // 2.
                if(!WorldMapDatas.ContainsKey(_defMapId)) _defMapId = data.MapID;
                // The first flag with MapID -1 becomes the default.
                if(data.MapID == -1 && _defFlagData == null) _defFlagData = data;

                if (curOpenMapId.Contains(data.MapID)) curOpenMapId.Remove(data.MapID);
            }
            
            cb?.Invoke();
            
            foreach (var id in curOpenMapId)
            {
                WorldMapDatas.Remove(id);
            }
        }

        public void Clear()
        {

        }

        public void Destroy()
        {

        }
		
        public void InitJson(JObject json)
        {

        }

        public void InitProtobuf(ByteString msg)
        {

        }

        public void Ready()
        {

        }

        public string ToJsonKey()
        {
            return "Flag";
        }

        public JObject ToJsonValue()
        {
            return null;
        }

        public IMessage ToProtobuf()
        {
            return null;
        }

        /// <summary>
        /// Local state changes only on success. The callback gets the success flag in either case.
        /// </summary>
        public void SetPlayFlag(FlagData flag, Action<bool> act = null)
        {
            Client.Ins.NewNetWork.Req("User.changeFlag", new JObject() { { "id", flag.ID } }, false, res =>
            {
                if (res.Success)
                {
                    _curMapId = flag.MapID;
                    Client.Ins.Player.Me.ChangeFlag(flag.ID);
                }
                act?.Invoke(res.Success);
            }, true, false);
        }
    }
}
