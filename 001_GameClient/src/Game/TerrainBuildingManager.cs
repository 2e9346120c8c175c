/*
 * Owns every landmark building in the scene. Start initializes each building and indexes it by
 * BuildingID, then initializes the special building. Other code refreshes or fetches a building by
 * ID, and an unknown ID only logs an error and returns nothing or null. While enabled, it listens
 * to the area unlock event and unlocks any locked building whose area opened up.
 */
using System.Collections.Generic;
using System.Linq;
using GameClient;
using UnityEngine;

namespace Game
{
    //地标建筑管理器
    public class TerrainBuildingManager : Singleton<TerrainBuildingManager>
    {
        //地标建筑预设
        private Dictionary<int, TerrainBuilding> TerrainBuildingDict = new Dictionary<int, TerrainBuilding>();

        public TerrainBuilding[] TerrainBuildingArr;   //场景上所有的地标建筑
        public SpecialBuilding SpecialBuilding;   //特殊建筑
        public TerrainBuilding ChooseTerrainBuilding;   //选中的地标建筑

        private void Start()
        {
            foreach (var item in TerrainBuildingArr)
            {
                item.Init();
                // Init runs before registration. Dictionary.Add throws on a repeated key, so every
                // BuildingID in TerrainBuildingArr must be unique.
                TerrainBuildingDict.Add(item.BuildingID, item);
            }
            
            SpecialBuilding.Init();
        }

        private void OnEnable()
        {
            // Registered in OnEnable and removed in OnDisable so the handler is attached only
            // while this object is active; if the event is null, both calls are skipped.
            MineralDepMoudle.UnLockGridEvent?.Register(UnLockGridEvent);
        }
        private void OnDisable()
        {
            MineralDepMoudle.UnLockGridEvent?.Remove(UnLockGridEvent);
        }
        private void Update()
        {
        }

        //刷新建筑锁定情况
        public void RefreshBuildLockState(int id)
        {
            if (!TerrainBuildingDict.ContainsKey(id))
            {
                Debug.LogError("错误，未找到地标建筑" + id);
                return;
            }
            TerrainBuildingDict[id].RefreshLockState();
        }

        //刷新建筑生产情况
        public void RefreshBuildProduceState(int id)
        {
            if (!TerrainBuildingDict.ContainsKey(id))
            {
                Debug.LogError("错误，未找到地标建筑" + id);
                return;
            }
            TerrainBuildingDict[id].RefreshRewardState();
        }

        //获取地标建筑
        public TerrainBuilding GetTerrainBuilding(int id)
        {
            if (!TerrainBuildingDict.ContainsKey(id))
            {
                Debug.LogError("错误，未找到地标建筑" + id);
                return null;
            }
            return TerrainBuildingDict[id];
        }

        //解锁格子
        public void UnLockGridEvent(ClientEvent clientEvent, object[] args)
        {
            // args[0] is the unlocked area ID, which is matched against each building's MapID
            // list.
            int tid = (int)args[0];
            Debug.Log("解锁区域" + tid);
            foreach (var item in Client.Ins.TerrainBuilding.TerrainBuildingDatas)
            {
                // Only buildings that are still locked and list this area are considered.
                if (item.Value.MapID.Contains(tid) && Client.Ins.TerrainBuilding.GetTerrainBuildingInfo(item.Key).BuildingState == TerrainBuildingState.Lock)
                {
                    foreach (var index in item.Value.MapGridID)
                    {
                        // The building unlocks when any of its grids is unblocked, unlocked and
                        // out of fog; the break keeps UnlockBuilding to at most one call per
                        // building per event.
                        if (!GameManager.Ins.AllGridItems[index].IsBlock && !GameManager.Ins.AllGridItems[index].gridInfo.IsLock && !GameManager.Ins.AllGridItems[index].gridInfo.IsFogLock)
                        {
                            Debug.Log("格子" + index + "解锁地标建筑" + item.Key);
                            Client.Ins.TerrainBuilding.UnlockBuilding(item.Key);
                            break;
                        }
                    }
                }
            }
        }
    }
}
