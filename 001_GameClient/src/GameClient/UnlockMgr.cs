/*
 * Tracks which map areas are revealed and which obstacles are unlocked under each unlock ID. Two
 * CSV loaders build the area table (unlock ID to cells, also filling the module's cell-to-ID
 * lookup) and the object table (unlock ID to object IDs); the Init overloads restore unlocked
 * obstacles from saved JSON or protobuf. Unlocking an area fades and removes clouds at its cells,
 * records them in HasRemovedCloud and rescans paths; ToSubJsonValue and ToProtobuf write the
 * unlocked sets back out with revive times.
 */
using System;
using System.Collections.Generic;
using Auth;
using DG.Tweening;
using UnityEngine;
using XPlugin;
using XPlugin.Data.Json;

namespace GameClient
{
    [Serializable]
    public class UnlockMgr
    {
        /// <summary>
        /// Resolved on each access through MapMgr, so it works only after a SubislandMapMgr has
        /// registered itself.
        /// </summary>
        private UnityEngine.Tilemaps.Tilemap cloudMap => Client.Ins.SubIsland.MapMgr.cloudMap;

        public Dictionary<int, List<Vector3Int>> UnlockAreaList = new Dictionary<int, List<Vector3Int>>();
        public Dictionary<int, List<string>> UnlockObjList = new Dictionary<int, List<string>>();
        
        /// <summary>
        /// 已解锁建筑表，初始化后，解锁一个area时计算出area内的建筑添进来，并且影响如何显示迷雾
        /// </summary>
        public ObservableDictionary<int, HashSet<string>> HasUnlockedObstacles = new ObservableDictionary<int, HashSet<string>>(ObserveType);

        /// <summary>
        /// Area revealed by InitCloud on every map load.
        /// </summary>
        private int InitialUnlockArea = 9;//初始的云朵id
        private static readonly ObserveType ObserveType = ObserveType.Subisland;
        
        
        #region 初始化
        
        public void Init(JObject json)
        {
            foreach (var key in json.Keys)
            {
                int unlockId = int.Parse(key);
                JArray infoList = json[key].OptArray();
                var set = new HashSet<string>();
                foreach (var obj in infoList)
                {
                    string infoId = obj["InfoId"].AsString();
                    long time = obj["ReviveTime"].AsLong();
                    // Only obstacles for which InitObstacleRevive returns true are kept; each
                    // unlock ID's set is replaced, not merged.
                    if (Client.Ins.SubIsland.InitObstacleRevive(infoId, time))
                    {
                        set.Add(infoId);
                    }
                }
                HasUnlockedObstacles[unlockId] = set;
            }
        }
        /// <summary>
        /// Same restore as the JSON overload, reading info IDs and revive times from the protobuf
        /// map.
        /// </summary>
        public void Init(PbSubIslandUnlock pb)
        {
            foreach (var kvp in pb.Infos)
            {
                int unlockId = kvp.Key;
                var dict = kvp.Value;
                var set = new HashSet<string>();
                foreach (var dictKvp in dict.Dict)
                {
                    string infoId = dictKvp.Key;
                    long time = dictKvp.Value;
                    if (Client.Ins.SubIsland.InitObstacleRevive(infoId, time))
                    {
                        set.Add(infoId);
                    }
                }
                HasUnlockedObstacles[unlockId] = set;
            }
        }
        #endregion
        
        /// <summary>
        /// 解析解锁区域数据（一个解锁ID可以含有多个坐标点）
        /// </summary>
        public void SetUnlockAreaData(CsvStreamReader reader)
        {
            // Rows start at 2 and run through RowCount inclusive; column 1 holds the unlock ID and
            // column 2 a |-separated list of cells.
            for (int y = 2; y <= reader.RowCount; y++)
            {
                int id = int.Parse(reader[y, 1]);
                string[] tiles = reader[y, 2].Split("|", StringSplitOptions.None);
                List<Vector3Int> list = new List<Vector3Int>();
                foreach (var str in tiles)
                {
                    var tilePos = Util.GALTAVIOUtil.StringToVector3Int(str);
                    list.Add(tilePos);
                    Client.Ins.SubIsland.CellUnlockAreaDic.Add(tilePos, id); //根据地图格子位置找解锁ID
                }
                // Dictionary.Add throws on a repeated unlock ID, so each ID may appear in only one
                // row.
                UnlockAreaList.Add(id, list);//根据解锁ID找需要换的云的位置
            }
            
        }

        
        
        public void SetUnlockObjList(CsvStreamReader reader)
        {
            for (int y = 2; y <= reader.RowCount; y++)
            {
                string id = reader[y, 1];
                // Column 1 is the object ID and column 6 its unlock ID; objects are grouped under
                // their unlock ID in row order.
                int num = int.Parse(reader[y, 6]);//解锁ID
                if (UnlockObjList.ContainsKey(num))
                {
                    UnlockObjList[num].Add(id);
                }
                else
                {
                    List<string> list = new List<string> {id};
                    UnlockObjList.Add(num, list);
                }
            }
        }

        public void InitCloud(Action cb = null)
        {
            // 特供地图是在资源加载完弄完的，因此在这中途要检测是否需要解锁区域
            CheckSpecialUnlock();
            
            cb?.Invoke();
        }

        /// <summary>
        /// 最开始时解锁一开始就能解锁的区域，非一开始解锁的建筑弹
        /// </summary>
        void CheckSpecialUnlock()
        {
            SpecialUnlock(InitialUnlockArea);
        }

        void CheckSpecialUnlockWithID(int id)
        {
        }

        /// <summary>
        /// 提前解锁没有的区域，剧情解锁
        /// </summary>
        public void SpecialUnlock(int id, Action cb = null)//特殊指定id的解锁方式
        {
            //如果解锁ID存在的话
            if (UnlockAreaList.ContainsKey(id))
            {
                // A known ID removes its clouds and rescans inside RemoveCloudWithPositions; an
                // unknown ID logs an error but still refreshes paths, and cb runs either way.
                RemoveCloudWithPositions(UnlockAreaList[id]);
            }
            else
            {
                Debug.LogError("没找到解锁id->" + id + "的区域");
                Client.Ins.SubIsland.PathRefresh();
            }
            
            cb?.Invoke();
        }
        
        /// <summary>
        /// Same removal as RemoveCloudWithPositions but leaves the path refresh to the caller.
        /// </summary>
        public void RemoveCloudWithPositionsNoFresh(List<Vector3Int> posList, Action cb = null)
        {
            foreach (var pos in posList)
            {
                RemoveCloudWithPos(pos);
            }
            cb?.Invoke();
        }
        public void RemoveCloudWithPositions(List<Vector3Int> posList, Action cb = null)
        {
            foreach (var pos in posList)
            {
                RemoveCloudWithPos(pos);
            }
            Client.Ins.SubIsland.PathRefresh();
            cb?.Invoke();
        }

        /// <summary>
        /// 移除pos位置的云
        /// </summary>
        public void RemoveCloudWithPos(Vector3Int pos, Action cb = null)
        {
            // Only cells with a spawned cloud fade, but the position is recorded as removed and
            // the RemoveCloud event fires even when no cloud was there.
            var go = cloudMap.GetInstantiatedObject(pos);
            if (go != null)
            {
                var cloud = go.GetComponent<Cloud>();
                cloud.realBodyCollider.enabled = false;
                // The collider is disabled first so it is off during the 0.5 s fade to
                // transparent; the completion callback then destroys the object and clears the
                // tile.
                cloud.SRenderer.DOColor(new Color(1, 1, 1, 0), 0.5f).onComplete += () =>
                {
                    UnityEngine.Object.Destroy(cloudMap.GetInstantiatedObject(pos));
                    cloudMap.SetTile(pos, null);
                };
            }

            Client.Ins.SubIsland.HasRemovedCloud.Add(Util.GALTAVIOUtil.Vector3IntToId(pos));
            SubIslandModule.RemoveCloud.Trigger(pos);
            cb?.Invoke();
        }
        
        /// <summary>
        /// Restores a random cloud tile and un-marks the cell, without a path refresh.
        /// </summary>
        public void AddCloudNoFresh(Vector3Int pos)
        {
            Client.Ins.SubIsland.MapMgr.SetCloudTile(pos);
            Client.Ins.SubIsland.HasRemovedCloud.Remove(Util.GALTAVIOUtil.Vector3IntToId(pos));
        }

        public bool BreakObstacle(ObstacleInfo info)
        {
            //有解锁其他物件的情况：用户破坏其某个物件后，直接全部解锁
            HashSet<string> hashSet;
            // The obstacle is recorded under its unlock ID before any check, so even unlock ID 0
            // collects broken obstacles.
            HasUnlockedObstacles.TryGetValue(info.unlockID, out hashSet);
            if (hashSet != null)
            {
                hashSet.Add(info.ID);
            }
            else
            {
                hashSet = new HashSet<string>{info.ID};
                HasUnlockedObstacles[info.unlockID] = hashSet;
            }
            
            // For a non-zero ID the area unlocks only when UnlockObjList also has that ID, else an
            // error is logged and false returned; ID 0 always returns false.
            if (info.unlockID!=0)
            {
                if (!HasUnlockedObstacles.ContainsKey(info.unlockID) || !UnlockObjList.ContainsKey(info.unlockID))
                {
                    Debug.LogError("特殊解锁没有key" + info.unlockID);
                    return false;
                }

                if (info.unlockID != 0)
                {
                    SpecialUnlock(info.unlockID);
                }

                return true;
            }

            return false;
        }
        
        public JObject ToSubJsonValue()
        {
            var json = new JObject();
            // Each unlock ID becomes a string key holding an array of {InfoId, ReviveTime}, the
            // form Init(JObject) reads; obstacles without info are dropped, though the key is
            // still written, possibly with an empty array.
            foreach (var unlockedObstacle in HasUnlockedObstacles)
            {
                var set = unlockedObstacle.Value;
                var arr = new JArray();
                foreach (var key in set)
                {
                    var obj = new JObject();
                    var info = Client.Ins.SubIsland.GetObstacleInfo(key);
                    if (info != null)
                    {
                        obj.Add("InfoId",key);
                        obj.Add("ReviveTime",info.revive.ReviveTime);
                        arr.Add(obj);
                    }
                }
                json.Add(unlockedObstacle.Key.ToString(), arr);
            }

            return json;
        }
        public PbSubIslandUnlock ToProtobuf()
        {
            var pb = new PbSubIslandUnlock();
            foreach (var unlockedObstacle in HasUnlockedObstacles)
            {
                var set = unlockedObstacle.Value;
                var dictPb = new PbSubIslandDic();
                foreach (var key in set)
                {
                    var info = Client.Ins.SubIsland.GetObstacleInfo(key);
                    if (info != null)
                    {
                        // Mirrors ToSubJsonValue as the protobuf map read by
                        // Init(PbSubIslandUnlock).
                        dictPb.Dict.Add(key,info.revive.ReviveTime);
                    }
                }
                pb.Infos.Add(unlockedObstacle.Key,dictPb);
            }
            return pb;
        }
        public void Log()
        {
            foreach (var unlockedObstacle in HasUnlockedObstacles)
            {
            }
        }

    }
}
