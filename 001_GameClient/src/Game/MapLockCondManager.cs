/*
 * Drives the two-stage unlock of map areas, each gated by a MapLockCondData entry holding a player
 * level, an optional character ID and home level, and a key cost. Two events registered while
 * enabled feed it: MapLockCondEvent refreshes every area's lock display and fires
 * MapLockIsBrokeEvent per met condition, and ClickAreaMapEvent routes a tap into
 * ChangeMapLockStat. MapStepOne adds an area to allUnlockArea once its conditions hold and the
 * area one value lower has its fog cleared. On a later tap with enough relics, MapStepTwo adds it
 * to allUnlockFogArea, plays the fly animation and spends the keys. After each change
 * HideAllMapItems keeps items of locked, still-fogged areas hidden.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using GameClient;
using UI;
using UnityEngine;

namespace Game
{
    public class MapLockCondManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to reach Start; later instances leave it unchanged.
        /// </summary>
        public static MapLockCondManager Ins;
        
        /// <summary>
        /// Guards the task-node arrow tip in ChangeMapLockStat so repeated taps don't stack arrows;
        /// the arrow's completion callback clears it.
        /// </summary>
        private bool isClickLockMap = false;
        
        /// <summary>
        /// Same guard for CheckKeysToGuide; reset when its arrow finishes, or at once when the
        /// found key has no HUD.
        /// </summary>
        private bool isClickOnce = false;
        
        private void Start()
        {
            if (Ins == null)
            {
                Ins = this;
            }
        }

        /// <summary>
        /// Handlers live only while the component is enabled, so a disabled manager ignores both
        /// events; with ?. nothing is registered if an event object is null at this moment.
        /// </summary>
        private void OnEnable()
        {
            MapLockCondModule.MapLockCondEvent?.Register(MapLockCondEvent);
            MapLockCondModule.ClickAreaMapEvent?.Register(ClickAreaMapEvent);
        }

        private void OnDisable()
        {
            MapLockCondModule.MapLockCondEvent?.Remove(MapLockCondEvent);
            MapLockCondModule.ClickAreaMapEvent?.Remove(ClickAreaMapEvent);
        }

        /// <summary>
        /// 进入界面的地图进度加载
        /// </summary>
        /// <param name="clientEvent"></param>
        /// <param name="args"></param>
        public void MapLockCondEvent(ClientEvent clientEvent, object[] args)
        {
            int level = Client.Ins.Experience.NowLevel;
            int[] humanOwns = Client.Ins.MergeForest.HumanOwned;

            var mapLockCondDatas = Client.Ins.MapLockCond.MapLockCondData;

            List<GridArea> areas = new List<GridArea>();
            
            foreach (var area in Client.Ins.MergeForest.allUnlockArea)
            {
                if ((int)area < 990)
                {
                    areas.Add(area);
                }
            }
            
            // Only unlocked areas with a value below 990 count, plus one, capped at 26; e.g. 3
            // such areas give count 4, so entries 0 to 3 are checked.
            int count = areas.Count + 1;

            count = count >= 26 ? 26 : count;

            for (int i = 0; i < count; i++)     //看的地图需要的条件
            {
                // The table is read by key i, so entries must exist for every key below count.
                MapLockCondData lockCondData = mapLockCondDatas[i];
                //判断已经走过
                if (Client.Ins.MergeForest.allUnlockFogArea.Contains((GridArea)lockCondData.MapID))
                {
                    // Fog already cleared: show this area's items (uncleared areas are re-hidden
                    // inside HideAllMapItems) and set tip state 2.
                    HideAllMapItems((GridArea)lockCondData.MapID, true);
                    MapTopTipManager.Ins.HideMap(lockCondData.MapID, 2);
                    continue;
                }
                
                if (Client.Ins.MergeForest.allUnlockArea.Contains((GridArea)lockCondData.MapID))        //已经沟通过需要的条件
                {
                    // Unlocked but still fogged: items stay hidden, tip state 1, and the key
                    // display is asked to refresh once per such area.
                    HideAllMapItems((GridArea)lockCondData.MapID, false);
                    MapTopTipManager.Ins.HideMap(lockCondData.MapID, 1);
                    PlayerModule.EventRefreshKeys?.Trigger();
                    continue;
                }

                // VIP-gated entries get no tip update and no condition events.
                if (lockCondData.IsVIP > 0)
                {
                    continue;
                }
                
                // Still locked: tip state 0, then one MapLockIsBrokeEvent per condition already
                // met, tagged "level", "home" or "human", even while other conditions are unmet.
                MapTopTipManager.Ins.HideMap(lockCondData.MapID, 0);

                
                if (lockCondData.CharacterID > 0)
                {
                    if (level >= lockCondData.Level)
                    {
                        MapLockCondModule.MapLockIsBrokeEvent?.Trigger(lockCondData.MapID, "level");
                    }

                    if (Client.Ins.HomeCallForIdeas.CurLevel >= lockCondData.SolicitationID)
                    {
                        MapLockCondModule.MapLockIsBrokeEvent?.Trigger(lockCondData.MapID, "home");
                    }

                    // UnLockHuman only supplies a count of owned humans; that count picks the
                    // first TokenHumanDatas entries, whose HumanIDs are treated as unlocked.
                    if (UnLockHuman(humanOwns).Count > 0)
                    {
                        int unLockPeoCount = UnLockHuman(humanOwns).Count;
                        List<int> unLockIDs = UnLockHumanID(unLockPeoCount);

                        if (unLockIDs.Contains(lockCondData.CharacterID))
                        {
                            MapLockCondModule.MapLockIsBrokeEvent?.Trigger(lockCondData.MapID, "human");
                        }
                    }

                    continue;
                }
                else
                {
                    // Entries without a character requirement check only the level.
                    if (level >= lockCondData.Level)
                    {
                        MapLockCondModule.MapLockIsBrokeEvent?.Trigger(lockCondData.MapID, "level");
                    }
                }
            }
        }

        /// <summary>
        /// Handles a tap (isClickMap true) or a refresh (false) on one area and advances it a stage
        /// when allowed; clickCloud true only skips UpTwoLocks in the character-gated branch.
        /// </summary>
        private void ChangeMapLockStat(GridArea mapID,bool isClickMap, bool clickCloud = false)//去掉云层做的改变
        {
            // data is the condition entry for mapID; its Keys, Level, CharacterID and
            // SolicitationID steer every branch below.
            var lockCondData = Client.Ins.MapLockCond.MapLockCondData.TryGetValue((int)mapID, out var data);

            // Stage two done: nothing left to unlock, so only the display is refreshed.
            if (Client.Ins.MergeForest.allUnlockFogArea.Contains(mapID))
            {
                HideAllMapItems(mapID, true);
                MapTopTipManager.Ins.HideMap((int)mapID, 2);
                return;
            }
                
            if (Client.Ins.MergeForest.allUnlockArea.Contains(mapID))
            {
                HideAllMapItems(mapID, false);
                MapTopTipManager.Ins.HideMap((int)mapID, 1);
                
                // Stage one done: with enough relics and the area one value lower already cleared,
                // a tap clears this area's fog via MapStepTwo; a refresh only updates the display.
                if (Client.Ins.Player.Relic >= data.Keys)
                {
                    if (Client.Ins.MergeForest.allUnlockFogArea.Contains((GridArea)((int)mapID - 1)))
                    {
                        if (isClickMap)
                        {
                            MapStepTwo(mapID, data.Keys);
                        }
                        return;
                    }

                    // Keys suffice but the preceding area still has fog.
                    if (isClickMap)
                    {
                        CommonTip.Show(LocalizedUtil.T("GAME_MAPLOCKCONDMANAGER_CHANGEMAPLOCKSTAT"));
                    }
                }
                else
                {
                    // Too few keys: areas with a value above 5 only get a tip; lower ones are
                    // guided to a key by CheckKeysToGuide instead.
                    if (isClickMap)
                    {
                        if ((int)mapID > 5)
                        {
                            CommonTip.Show(LocalizedUtil.T("GAME_MAPLOCKCONDMANAGER_CHANGEMAPLOCKSTAT_1"));
                            return;
                        }
                        
                        CheckKeysToGuide();
                    }
                }

                return;
            }

            // Not yet unlocked: tip state 0, then requirements are checked; unLockIDs holds the
            // HumanIDs of the first n TokenHumanDatas entries, n being the number of owned humans.
            MapTopTipManager.Ins.HideMap((int)mapID, 0);
            
            var level = Client.Ins.Experience.NowLevel;
            int[] humanOwns = Client.Ins.MergeForest.HumanOwned;
            int unLockPeoCount = UnLockHuman(humanOwns).Count;
            List<int> unLockIDs = UnLockHumanID(unLockPeoCount);

            if (data.CharacterID > 0)
            {
                // Level, human and home level all met plus a cleared preceding area unlock stage
                // one at once, on a refresh as well as a tap.
                if (Client.Ins.MergeForest.allUnlockFogArea.Contains((GridArea)((int)mapID - 1)))
                {
                    if (level >= data.Level && 
                        unLockIDs.Contains(data.CharacterID) && 
                        Client.Ins.HomeCallForIdeas.CurLevel >= data.SolicitationID)
                    {
                        MapStepOne(mapID);
                        return;
                    }

                    // Otherwise a tap explains an unmet need; nothing is shown while a guide runs.
                    if (isClickMap)
                    {
                        if (data.SolicitationID > 0)
                        {
                            // Home level short: the level tip wins if the player level is also
                            // short, else the home-level tip; home level met: the level tip plus
                            // one task-node arrow, guarded by isClickLockMap.
                            if (Client.Ins.HomeCallForIdeas.CurLevel < data.SolicitationID)
                            {
                                if (Client.Ins.Guide.IsGuiding) return;
                                //lock需求提示
                                if (level < data.Level)
                                {
                                    CommonTip.Show(LocalizedUtil.T("LockMapLevelTip"));
                                    return;
                                }
                                CommonTip.Show(LocalizedUtil.T("CommonTip_Home_Level_Lock", data.SolicitationID));
                            }
                            else
                            {
                                if (Client.Ins.Guide.IsGuiding) return;
                                CommonTip.Show(LocalizedUtil.T("LockMapLevelTip"));
                                var taskNode = MainDialog.Ins.taskNode;
                                if (isClickLockMap)
                                {
                                    return;
                                }
                                
                                isClickLockMap = true;
                                TipsManager.Ins.InitArrowUI(taskNode.transform, 7, 3, false, -50, -400, () =>
                                {
                                    isClickLockMap = false;
                                });
                            }

                            return;
                        }
                        
                        // No home requirement: a missing human queues a bubble tip, otherwise the
                        // level tip and the guarded task-node arrow.
                        if (!unLockIDs.Contains(data.CharacterID))
                        {
                            if (Client.Ins.Guide.IsGuiding) return;
                            Client.Ins.DialogQueue.Enqueue(() => { BubbleTipDialog.Show(12); }, DialogType.First, "地图人物等级都不满足提示");
                        }
                        else
                        {
                            if (Client.Ins.Guide.IsGuiding) return;
                            CommonTip.Show(LocalizedUtil.T("LockMapLevelTip"));
                            var taskNode = MainDialog.Ins.taskNode;
                            if (isClickLockMap)
                            {
                                return;
                            }
                                
                            isClickLockMap = true;
                            TipsManager.Ins.InitArrowUI(taskNode.transform, 7, 3, false, -50, -400, () =>
                            {
                                isClickLockMap = false;
                            });
                        }
                    }

                    return;
                }

                // Preceding area only at stage one: a tap gets a tip, and the lock icons are
                // raised unless the call came from a cloud tap.
                if (isClickMap && Client.Ins.MergeForest.allUnlockArea.Contains((GridArea)((int)mapID - 1)))
                {
                    CommonTip.Show(LocalizedUtil.T("GAME_MAPLOCKCONDMANAGER_CHANGEMAPLOCKSTAT_2"));
                }

                if (!clickCloud)
                {
                    MapTopTipManager.Ins.UpTwoLocks(data.MapID);
                }
                
            }
            else
            {
                // Level met with a cleared preceding area unlocks stage one; level met without it
                // raises the icons and, on a tap, shows a tip; level unmet changes nothing.
                if (level >= data.Level)
                {
                    if (Client.Ins.MergeForest.allUnlockFogArea.Contains((GridArea)((int)mapID - 1)))
                    {
                        MapStepOne(mapID);
                    }
                    else
                    {
                        if (isClickMap)
                        {
                            CommonTip.Show(LocalizedUtil.T("GAME_MAPLOCKCONDMANAGER_CHANGEMAPLOCKSTAT"));
                        }
                        MapTopTipManager.Ins.UpTwoLocks(data.MapID);
                    }
                }
            }
        }

        public void ClickAreaMapEvent(ClientEvent clientEvent, object[] args)
        {
            // args follow the Trigger(area, isClickMap, clickCloud) order used by the lock
            // widgets; the area is read as int, then converted to GridArea.
            GridArea mapID = (GridArea)Enum.ToObject(typeof(GridArea), (int) args[0]);
            bool isClickMap = (bool) args[1];
            bool clickCloud = (bool) args[2];
            ChangeMapLockStat(mapID, isClickMap, clickCloud);
        }

        /// <summary>
        /// Stage one: records the area in allUnlockArea unless its fog is already cleared; Area2
        /// also pans the camera to a fixed grid item first.
        /// </summary>
        private void MapStepOne(GridArea mapID)
        {
            if (!Client.Ins.MergeForest.allUnlockFogArea.Contains(mapID))
            {
                if (mapID == GridArea.Area2)
                {
                    var randomPos = GameManager.Ins.AllGridItems[831].centerPos;
                    SmoothFollow.Ins.MoveToDropArea(new Vector3(randomPos.x, randomPos.y, -10), 1, () => { });
                }
                
                MergeForestGameModule.EventOnUnlockArea?.Trigger((int)mapID);
                MergeForestGameModule.EventOnRefreshFogArea?.Trigger(mapID);

                Client.Ins.MergeForest.allUnlockArea.Add(mapID);

            }

            
            HideAllMapItems(mapID, false);
            MapTopTipManager.Ins.HideMap((int)mapID, 1);
            // The area is now in allUnlockArea or allUnlockFogArea, so this refresh takes a
            // display-only branch and cannot reach MapStepOne again.
            ChangeMapLockStat(mapID, false);
            MapLockCondModule.MapLockIsCompEvent?.Trigger();
        }

        /// <summary>
        /// Stage two: marks the fog cleared and blocks input with the click mask; the events, item
        /// pop-in, relic spend and unmask wait for the fly animation to end.
        /// </summary>
        private void MapStepTwo(GridArea mapID, int keyCount)
        {
            if (!Client.Ins.MergeForest.allUnlockFogArea.Contains(mapID))
            {
                AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.MapUnlocked);
                Client.Ins.MergeForest.allUnlockFogArea.Add(mapID);
                MapTopTipManager.Ins.HideMap((int)mapID, 2);
            }

            MainDialog.Ins.SetClickMaskState(true);
            MapShadowManager.Ins.FlyToDesMapGlass(mapID, () =>
            {
                MergeForestGameModule.EventOnUnlockFogArea?.Trigger((int)mapID);
                MapLockCondModule.ChangeMapShadowEvent?.Trigger(mapID);
                MergeForestGameModule.EventOnRestoreGrid?.Trigger(mapID);
                HideAllMapItems(mapID, true, true);
                Client.Ins.Player.SpendRelic(keyCount);
                Client.Ins.MergeForest.RefreshBlockGridLockState((int)mapID);
                MapLockCondModule.MapLockIsCompEvent?.Trigger();
                MainDialog.Ins.SetClickMaskState(false);
            });
            
            // Task, guide and stat events below fire immediately, before the animation callback
            // runs.
            TaskEvent.EventOnClearFog.Trigger((int)mapID);

            // Each ClearFog task in progress is also triggered with its own info.
            var doingTaskInfos = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.ClearFog);
            for (int i = 0; i < doingTaskInfos.Count; i++)
            {
                TaskEvent.EventOnClearFog.Trigger(doingTaskInfos[i]);
            }

            // Area-specific follow-ups: guides for Area1 (only during the first guide step),
            // Area3, Area5 and Area10, and the pass card and world tree for Area6.
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0 && mapID == GridArea.Area1)
            {
                Client.Ins.Guide.Guide1.UpStep(1);
                Client.Ins.Guide.Guide1.CheckGuide();
            }

            if (mapID == GridArea.Area3) 
            {
                Client.Ins.Guide.Guide6.IsActive = true;
                Client.Ins.DialogQueue.Enqueue(() =>
                {
                    Client.Ins.Guide.JudgeIsGuiding(5);
                }, DialogType.Guide, "五合二引导");
            }

            if (mapID == GridArea.Area5)
            {
                Client.Ins.Guide.Guide8.IsActive = true;
                Client.Ins.DialogQueue.Enqueue(() =>
                {
                    Client.Ins.Guide.JudgeIsGuiding(7);
                }, DialogType.Guide, "万能合并引导");
            }
            
            if (mapID == GridArea.Area6)
            {
                Client.Ins.PassCardModule.UnlockGamePass((ret) =>
                {
                    if (ret)
                    {
                        XUI.SingleUiBehaviour<MainDialog>.Ins.DisplayBtnPassCard();
                    }
                });
                Client.Ins.WorldTree.FirstOpenWorldTree();
            }

            if (mapID == GridArea.Area10)
            {
                XUI.SingleUiBehaviour<MainDialog>.Ins.SetClickMaskState(true);
                Client.Ins.Guide.Guide20.IsActive = true;
                Client.Ins.DialogQueue.Enqueue(() =>
                {
                    Client.Ins.Guide.JudgeIsGuiding(19);
                }, DialogType.Guide, "假引导之摄像机移动到vip岛");
            }





            StatEvent.Map_Unlock.Trigger("map_unlock_id", (int) mapID);
        }

        /// <summary>
        /// Returns one entry (value 1) per slot equal to 1, so only Count matters; e.g. {1,0,1}
        /// gives a list of two.
        /// </summary>
        private List<int> UnLockHuman(int[] peoArr)
        {
            List<int> havePeo = new List<int>();

            for (int i = 0; i < peoArr.Length; i++)
            {
                if (peoArr[i] == 1)
                {
                    havePeo.Add(peoArr[i]);
                }
            }
            
            return havePeo;
        }

        /// <summary>
        /// Returns the HumanIDs of the first count TokenHumanDatas entries in list order; count
        /// must not exceed that list's length.
        /// </summary>
        private List<int> UnLockHumanID(int count)
        {
            List<int> havePeoID = new List<int>();
            
            List<TokenHumanData> tokenHumanDatas = Client.Ins.MergeForest.TokenHumanDatas;

            for (int i = 0; i < count; i++)
            {
                havePeoID.Add(tokenHumanDatas[i].HumanID);
            }
            
            return havePeoID;
        }

        /// <summary>
        /// Grid indexes of sundries entries in mapID with id &gt; 0; GetHadItemGridID returns those
        /// entries' ids in the same order.
        /// </summary>
        public List<int> GetHadItemGrid(GridArea mapID)
        {
            List<int> hadItemGrid = new List<int>();

            var sundriesDataList = Client.Ins.MergeForest.SundriesDataMap;

            for (int i = 0; i < sundriesDataList.Count; i++)
            {
                if (sundriesDataList[i].area == mapID && sundriesDataList[i].id > 0)
                {
                    hadItemGrid.Add(sundriesDataList[i].gridIndex);
                }
            }

            return hadItemGrid;
        }
        
        public List<int> GetHadItemGridID(GridArea mapID)
        {
            List<int> hadItemGrid = new List<int>();

            var sundriesDataList = Client.Ins.MergeForest.SundriesDataMap;

            for (int i = 0; i < sundriesDataList.Count; i++)
            {
                if (sundriesDataList[i].area == mapID && sundriesDataList[i].id > 0)
                {
                    hadItemGrid.Add(sundriesDataList[i].id);
                }
            }

            return hadItemGrid;
        }

        /// <summary>
        /// Applies showOrHide to mapID, then re-hides items of every locked area below 990 still
        /// under fog, so showing one area leaves those areas hidden.
        /// </summary>
        private void HideAllMapItems(GridArea mapID, bool showOrHide, bool needUpAction = false)
        {
            HideAllMapAndItems(mapID, showOrHide, needUpAction);
            
            // TempGridArea is a shared buffer, rebuilt from scratch on each call.
            TempGridArea.Clear();

            foreach (var area in Client.Ins.MergeForest.allLockArea)
            {
                if ((int)area < 990)
                {
                    TempGridArea.Add(area);
                }
            }
            
            for (int i = 0; i < Client.Ins.MergeForest.allUnlockFogArea.Count; i++)
            {
                if (TempGridArea.Contains(Client.Ins.MergeForest.allUnlockFogArea[i]))
                {
                    TempGridArea.Remove(Client.Ins.MergeForest.allUnlockFogArea[i]);
                }
            }
            
            for (int i = 0; i < TempGridArea.Count; i++)
            {
                HideAllMapAndItems(TempGridArea[i], false);
            }
        }
        
        /// <summary>
        /// Scratch list for HideAllMapItems, meaningful only during that call.
        /// </summary>
        private List<GridArea> TempGridArea = new List<GridArea>();
        
        public void HideAllMapAndItems(GridArea mapID, bool showOrHide, bool needUpAction = false)
        {
            var grids = GetHadItemGrid(mapID);
            
            if (grids.Count <= 0)
            {
                return;
            }
            
            // Grids whose CurrentItem is null are skipped; the rest are activated or deactivated.
            for (int i = 0; i < grids.Count; i++)
            {
                var gridItem = GameManager.Ins.AllGridItems[grids[i]];
                if (gridItem.gridInfo.CurrentItem != null)
                {
                    gridItem.gridInfo.CurrentItem.gameObject.SetActive(showOrHide);
                    if (showOrHide)
                    {
                        if (needUpAction)
                        {
                            // Pop-in: scale 0 to 1.1 over 0.3 s, then back to 1 over 0.3 s.
                            gridItem.gridInfo.CurrentItem.transform.localScale = new Vector3(0, 0, 0);
                            var seq1 = DOTween.Sequence();
                            seq1.Append(gridItem.gridInfo.CurrentItem.transform.DOScale(new Vector3(1.1f, 1.1f, 1f), 0.3f)).OnComplete(
                                () =>
                                {
                                    gridItem.gridInfo.CurrentItem.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
                                });
                        }
                        
                        (gridItem.gridInfo.CurrentItem.goods as BasePlant)?.RenoveryCollectState();

                        // Only items on grids that aren't fog-locked lose the under-cloud flag,
                        // which is saved by UID.
                        if (!gridItem.gridInfo.IsFogLock)
                        {
                            gridItem.gridInfo.CurrentItem.gameItemInfo.IsUnderCloud = false;
                            Client.Ins.MergeForest.SaveGameItemInfo(gridItem.gridInfo.CurrentItem.gameItemInfo.UID, gridItem.gridInfo.CurrentItem.gameItemInfo);
                        }

                        gridItem.gridInfo.CurrentItem.goods.OnMapUnlock();
                    }
                }
            }
        }

        /// <summary>
        /// True when the goods on grid index is an obstacle; that grid must hold a current item.
        /// </summary>
        private bool IsCanObs(int index)
        {
            if (GameManager.Ins.AllGridItems[index].gridInfo.CurrentItem.goods.IsObstacle())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 查看是否达到指定悬空钥匙的点击环节
        /// </summary>
        private void CheckKeysToGuide()
        {
            // Only one guidance run at a time; every path below resets the flag when it ends.
            if (isClickOnce) return;
            isClickOnce = true;
            BaseGoods flyKeys = null;
            //找到最近的飞向钥匙
            for (int i = 1; i <= 6; i++)
            {
                // Tries i from 1 to 6 in order and keeps the first RemainsCoin item found.
                flyKeys =  Client.Ins.Book.GetFromMap(MergeForestItemType.RemainsCoin, i);
                if (flyKeys != null)
                {
                    break;
                }
            }

            //如果已经有钥匙悬空
            if (flyKeys != null)
            {
                if (flyKeys.item.mHUDDisplay)
                {
                    flyKeys.item.mHUDDisplay.DespawnCollectCurrencyTips();
                }
                var posOne = flyKeys.item.gameItemInfo.CurrentGridItem.centerPos;
                var posTwo = SmoothFollow.Ins.mainCamera.transform.position;

                // Positions are floored with z fixed at -10, so the camera counts as on the key
                // when both share an integer cell; e.g. (3.7, 2.2) and (3.1, 2.9) both give (3, 2,
                // -10).
                Vector3 handlePosOne = new Vector3(Mathf.Floor(posOne.x),Mathf.Floor(posOne.y),-10);
                Vector3 handlePosTwo = new Vector3(Mathf.Floor(posTwo.x),Mathf.Floor(posTwo.y),-10);
                
                // Without a HUD no arrow can be shown, so the guard is released at once.
                if (!flyKeys.item.mHUDDisplay)
                {
                    isClickOnce = false;
                }
                else if (handlePosOne == handlePosTwo)
                {
                    flyKeys.item.mHUDDisplay.InitArrowTips(flyKeys.item.transform, flyKeys.item, 2, 3, 0, 0.5f,()=>
                    {
                        isClickOnce = false;
                    });
                }
                else
                {
                    // Pans the camera to the key first and shows the arrow only when the move
                    // completes.
                    SmoothFollow.Ins.MoveToDropArea(new Vector3(posOne.x, posOne.y, -10), 1, () =>
                    {
                        flyKeys.item.mHUDDisplay.InitArrowTips(flyKeys.item.transform, flyKeys.item, 2, 3, 0, 0.5f,()=>
                        {
                            isClickOnce = false;
                        });
                    });
                }
            }
            else
            {
                //没有悬空钥匙
                var collection = (MainDialog.Ins.Collection.parent).gameObject; 
                // Points the arrow at the parent of MainDialog's Collection node.
                TipsManager.Ins.InitArrowUI(collection.transform, 6, 3, false, 0, -150,()=>
                {
                    isClickOnce = false;
                });
            }
        }
        
    }

}
