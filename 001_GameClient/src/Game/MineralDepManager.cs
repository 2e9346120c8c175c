/*
 * Holds the scene nodes of the mineral deposits and updates their lock state when fog areas are
 * unlocked. On Start, each node's MineralDepItem binds its data. While enabled, the manager
 * listens for UnLockGridEvent. For each unlocked area at or above the event's area, it collects
 * the deposits mapped to that area and marks each deposit that has not yet progressed as Lock or
 * UnLock, depending on whether any of its grids is free. Deposit 0 turning UnLock can also queue a
 * guide dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using GameClient;

namespace Game
{
    public class MineralDepManager : Singleton<MineralDepManager>
    {
        /// <summary>
        /// Indexed by MineralID in UnLockGridEvent, so the array order must match the deposit ids.
        /// </summary>
        public GameObject[] mineralDepNode;
        public bool isCuting;

        void Start()
        {
            InitMineralDepData();
        }

        /// <summary>
        /// Indexes by array position; FindMineral instead searches by each item's MineralID.
        /// </summary>
        public Transform GetPointMineral(int index)
        {
            return mineralDepNode[index].transform;
        }

        void InitMineralDepData()
        {
            for (int i = 0; i < mineralDepNode.Length; i++)
            {
                mineralDepNode[i].GetComponent<MineralDepItem>().BindData();
            }
        }

        void OnEnable()
        {
            // Registration is paired with OnEnable and OnDisable, so the handler runs only while
            // this object is active.
            MineralDepMoudle.UnLockGridEvent?.Register(UnLockGridEvent);
        }

        void OnDisable()
        {
            MineralDepMoudle.UnLockGridEvent?.Remove(UnLockGridEvent);
        }

        // 解锁迷雾区域后 刷新矿藏状态
        public void UnLockGridEvent(ClientEvent clientEvent, object[] args)
        {
            // args[0] must be a boxed int area id; any other type throws on this cast.
            int area = (int)args[0];
            if (!Client.Ins.MergeForest.allUnlockFogArea.Contains((GridArea)area))
            {
                return;
            }

            List<int> areaList = new List<int>();
            // Collects every unlocked area whose value is at or above the event's area; for
            // example, unlocked [1, 2, 3] with area 2 gives [2, 3].
            for (int i = 0; i < Client.Ins.MergeForest.allUnlockFogArea.Count; i++)
            {
                if ((int)Client.Ins.MergeForest.allUnlockFogArea[i] >= area)
                {
                    areaList.Add((int)Client.Ins.MergeForest.allUnlockFogArea[i]);
                }
            }

            for (int i = 0; i < areaList.Count; i++)
            {
                Dictionary<int, List<MineralDepData>> dataDict = Client.Ins.MineralDep.MineralDepData;
                List<int> mineralIds = new List<int>();
                // Reads dictionary keys 0 through Count - 1, so the keys must run contiguously
                // from 0, or the indexer throws KeyNotFoundException.
                for (int j = 0; j < dataDict.Count; j++)
                {
                    List<MineralDepData> dataList = dataDict[j];
                    for (int k = 0; k < dataList.Count; k++)
                    {
                        // Gathers each distinct MineralID that has at least one entry mapped to
                        // this area.
                        if (dataList[k].MapID == areaList[i] && !mineralIds.Contains(dataList[k].MineralID))
                        {
                            mineralIds.Add(dataList[k].MineralID);
                        }
                    }
                }

                if (mineralIds.Count > 0)
                {
                    for (int j = 0; j < mineralIds.Count; j++)
                    {
                        List<MineralDepData> mineralData;
                        // The mineral id must be a key here; otherwise mineralData stays null and
                        // the first-entry access below throws.
                        Client.Ins.MineralDep.MineralDepData.TryGetValue(mineralIds[j], out mineralData);
                        ObservableDictionary<int, MineralDepInfo> infoDict = Client.Ins.MineralDep.MineralDepInfo;
                        // A deposit found in state 1 or above is skipped; the rest of this area
                        // is still checked. The check only runs when infoDict has entries.
                        if (infoDict.Count > 0 && (int)infoDict[mineralIds[j]].MineralDepState >= 1)
                        {
                            continue;
                        }

                        // Only the first data entry's grid list decides the deposit's state.
                        List<int> gridIds = mineralData[0].MapGridID;
                        // If no grid is free, the deposit is locked; as soon as one grid is free,
                        // it becomes unlockable.
                        if (!JudgeGridIsGery(gridIds))
                        {
                            mineralDepNode[mineralIds[j]].GetComponent<MineralDepItem>().IsCanLock(MineralDepState.Lock);
                        }
                        else
                        {
                            mineralDepNode[mineralIds[j]].GetComponent<MineralDepItem>().IsCanLock(MineralDepState.UnLock);
                            // A MineralID above zero moves on to the next deposit. Only deposit
                            // 0 can reach the guide step.
                            if (mineralData[0].MineralID > 0)
                            {
                                continue;
                            }

                            if (!Client.Ins.Guide.Guide16.IsEnd && !Client.Ins.Guide.Guide16.IsActive)
                            {
                                // The guide is queued rather than run directly, so it waits its
                                // turn behind other queued dialogs.
                                Client.Ins.DialogQueue.Enqueue(() =>
                                {
                                    Client.Ins.Guide.JudgeIsGuiding(15);
                                }, DialogType.Guide, "矿藏引导", false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as one non-blocked grid is empty or holds an item that is not an
        /// IObstacle; for example, grids [blocked, obstacle, empty] return true at the third grid.
        /// It returns false when every grid is blocked or holds an obstacle, and also for an empty
        /// list.
        /// </summary>
        bool JudgeGridIsGery(List<int> gridIdArr)
        {
            for (int i = 0; i < gridIdArr.Count; i++)
            {
                // AllGridItems is indexed by grid id, so each id must be a valid index.
                var grid = GameManager.Ins.AllGridItems[gridIdArr[i]];
                if (!grid.IsBlock)
                {
                    if (grid.gridInfo.CurrentItem == null || !(grid.gridInfo.CurrentItem.goods is IObstacle))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Linear search by each item's MineralID; returns null when no node matches.
        /// </summary>
        public Transform FindMineral(int id)
        {
            for (int i = 0; i < mineralDepNode.Length; i++)
            {
                if (mineralDepNode[i].GetComponent<MineralDepItem>().MineralID == id)
                {
                    return mineralDepNode[i].transform;
                }
            }
            return null;
        }
    }
}
