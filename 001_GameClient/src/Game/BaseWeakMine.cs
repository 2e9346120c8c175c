/*
 * Drives a buildable mine on the merge board through three states: idle, building and finished.
 * Init marks it buildable when its item data has a positive build time. A click then offers a
 * normal or a fast build, and each one sets goodsInfo.NextFinishTime and shows a countdown. Update
 * checks server time about once a second, and when the deadline passes WorkFinishCallBack releases
 * the worker, removes this item and spawns a level-1 TreeMine. The building, finished, stars and
 * chop-count fields go to and from JSON, and a load event redraws the countdown for a mine that
 * was mid-build.
 */
using System.Collections.Generic;
using FX;
using GameClient;
using UI;
using UnityEngine;
using XPlugin.Data.Json;
using Random = UnityEngine.Random;

namespace Game
{
    /// <summary>
    /// 弱小的可建造矿石
    /// </summary>
    public class BaseWeakMine : BaseGoods, IBuildable
    {
        protected const int ID = 81001;
        /// <summary>
        /// Star tier, 1 by default and when missing on load; it picks the formula for the extra
        /// build time in OnClick.
        /// </summary>
        protected int stars = 1;
        protected bool isBuilding = false; //是否建造
        protected bool isBuildFinish = false; //是否建造完成
        protected float timer = 0; //建造计时器
        protected Worker _worker; //采集时的工人
        /// <summary>
        /// Saved chop count; together with stars it lengthens the build time.
        /// </summary>
        protected int totalChopTimes = 0; //总开采次数
        
        /// <summary>
        /// Extra build time added to the table's buildTime; it is recomputed on each build offer
        /// and is not saved.
        /// </summary>
        private int AdditionTime = 0;
        
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init(Item item)
        {
            base.Init(item);
            // Buildability comes from the item table rather than saved data, so every Init
            // recomputes it.
            if (Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID).buildTime > 0)
            {
                isBuildable = true;
            }
            // Paired with the Remove in OnDisable, so a disabled mine no longer reacts to load
            // refreshes.
            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Register(RefreshState);
        }
        
        
        protected override void OnDisable()
        {
            MergeForestGameModule.EventRefreshChopTipsOnLoad?.Remove(RefreshState);
        }

        /// <summary>
        /// 刷新状态
        /// </summary>
        private void RefreshState(ClientEvent clientEvent, object[] args)
        {
            if (isBuilding)
            {
                // _worker is not saved, so a build restored from a load takes a worker again
                // before the countdown is redrawn from the saved finish time.
                _worker = Client.Ins.Worker.UseWorker();
                item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime,
                    this, () => { item.mHUDDisplay.DespawnTimeLeftTips(); }, -1, false, true);
            }
        }

        public override void OnClick()
        {
            // Locked goods ignore the click before base.OnClick runs.
            if (goodsInfo.IsLock||isAreaLock)
            {
                return;
            }

            base.OnClick();
            Singleton<GameManager>.Ins.ChopShowGoods = this;
            //是否建筑彻底完成
            if (isBuildFinish) return;
            //剩余多少时间完成建造
            var leftBuildTime = goodsInfo.NextFinishTime - Singleton<Utility>.Ins.ServerTime;

            //正在建造状态
            if (isBuilding)
            {
                // A running build already has its countdown, so clicks do nothing until Update
                // finishes it.
                return;
            }

            //开始建造状态
            if (isBuildable)
            {
                // The build prompt only appears when a worker is free; otherwise the click only
                // logs.
                if (Client.Ins.Worker.CanUseWorker())
                {
                    var data=Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
                    // Extra time grows with totalChopTimes at a rate set by stars: 120 per chop at
                    // 1 star, 300 per chop above 3 at 2 stars, and 600 per chop above 7 otherwise.
                    // For example, 2 stars and 5 chops give (5 - 3) * 300 = 600 added to
                    // buildTime.
                    if (stars == 1)
                    {
                        AdditionTime = totalChopTimes * 120;
                    }
                    else if(stars == 2)
                    {
                        AdditionTime = (totalChopTimes -3) * 300;
                    }
                    else
                    {
                        AdditionTime = (totalChopTimes -7) * 600;
                    }
                    var Time = data.buildTime + AdditionTime;
                    // The VIP module adjusts the total in place, so both prompt callbacks capture
                    // the adjusted value.
                    Client.Ins.VIP.CalcVIPBuildTime(ref Time);
                    item.mHUDDisplay.InitBuildTips(item.transform, item._spriteRenderer.sortingOrder, Time,
                        () => { NormalWorker(data, Time); }, () => { FastWorker(data, Time); });
                }
                else
                {
                    Debug.Log("工人都在忙");
                }
            }
        }

        /// <summary>
        /// Normal path: takes a worker at once, removes the prompt and starts the countdown with
        /// the full time.
        /// </summary>
        private void NormalWorker(MergeForestItemData data, int Time)
        {
            //消耗工人
            _worker = Client.Ins.Worker.UseWorker();
            //关闭建造提示
            item.mHUDDisplay.DespawnBuildTips();
            WorkerWork(data, Time);
        }
        
        private void FastWorker(MergeForestItemData data, int Time)
        {
            // Only Item11 items take the fast path; for any other item the prompt stays open and
            // nothing happens.
            var item11 = item as Item11;
            if (item11 != null)
            {
                item.mHUDDisplay.DespawnBuildTips();
                var finishTime = 0L;
                var workermanUID = Client.Ins.Build.GetOneWorkerManUID(data.buildTime);
                // A UID of -1 is treated as no usable fast worker; the prompt is already gone, so
                // the player sees only the tip.
                if (workermanUID == -1)
                {
                    CommonTip.Show(LocalizedUtil.T("CommonTip_FastWorkerNoTime"));
                    return;
                }
                var oneFastWorkMan = Client.Ins.Build.GetFastWorkMan(workermanUID);
                //下一次的完成时间<现在时间
                if (goodsInfo.NextFinishTime < Singleton<Utility>.Ins.ServerTime)
                {
                    // A finish time in the past means no build is running, so the fast worker gets
                    // the full Time and its GetAllTimes is subtracted from the new deadline. With
                    // server time 1000, Time 600 and 200 from GetAllTimes, the build ends at 1400.
                    finishTime = Singleton<Utility>.Ins.ServerTime + Time - oneFastWorkMan.GetAllTimes();
                    Client.Ins.Build.UseFastWorkMan(workermanUID, item11.gameItemInfo.CurrentGridItem, Time, 2f);
                }
                else
                {
                    // A build already running keeps its deadline less GetAllTimes, and the fast
                    // worker is given only the time still left.
                    finishTime =
                        goodsInfo.NextFinishTime - oneFastWorkMan.GetAllTimes();
                    Client.Ins.Build.UseFastWorkMan(workermanUID, item11.gameItemInfo.CurrentGridItem,
                        goodsInfo.NextFinishTime - Singleton<Utility>.Ins.ServerTime, 2f);
                }

                // The deadline never lands in the past: in the example above, 900 from GetAllTimes
                // would give 700, which becomes server time + 2.
                if (finishTime < Singleton<Utility>.Ins.ServerTime)
                {
                    finishTime = Singleton<Utility>.Ins.ServerTime + 2;
                }

                // Build turns on the building flag and installs the deadline, so Update finishes
                // this build the same way as a normal one.
                Build(finishTime, Singleton<Utility>.Ins.ServerTime + data.buildTime, IsBuilding());
            }
        }

        /// <summary>
        /// Only turns on the building flag that Update checks.
        /// </summary>
        private void WorkForFastWorker(bool IsBuilding)
        {
            isBuilding = true;
        }
        /// <summary>
        /// Finished builds are grey, and so are non-buildable mines. Buildable mines that are not
        /// finished use the light material with neutral property overrides.
        /// </summary>
        public override void SetColor(Item item)
        {
            if (isBuildable)
            {
                if (isBuildFinish)
                {
                    item._spriteRenderer.material = item.grayMaterial;
                    return;
                }
                item._spriteRenderer.material = item.lightMaterial;
                
                
                
                // A MaterialPropertyBlock overrides shader values on this renderer alone; reading
                // the current block first keeps any other values already set on it.
                MaterialPropertyBlock prop = new MaterialPropertyBlock();
                item._spriteRenderer.GetPropertyBlock(prop);
                
                prop.SetFloat("_RInt", 1);
                prop.SetFloat("_GInt", 1);
                prop.SetFloat("_BInt", 1);
                prop.SetFloat("_AlphaInt", 1);
                
                prop.SetFloat("_Brightness", 1);
                prop.SetFloat("_Saturation", 0);
                prop.SetFloat("_Flash", 0);
                
                item._spriteRenderer.SetPropertyBlock(prop);
            }
            else
            {
                item._spriteRenderer.material = item.grayMaterial;
            }
        }
        /// <summary>
        /// Derived from server time and NextFinishTime rather than from the isBuilding flag, so it
        /// turns false once the deadline passes, even before Update clears the flag; a deadline of
        /// 0 also gives false.
        /// </summary>
        public bool IsBuilding()
        {
            if (isBuildable)
            {
                // 返回是否正在建造
                return Singleton<Utility>.Ins.ServerTime <= goodsInfo.NextFinishTime;
            }
            else
            {
                return false;
            }
        }

        public bool IsBuildFinished()
        {
            return isBuildFinish;
        }

        public bool IsBuildable()
        {
            return isBuildable;
        }

        public override void HiddenTips()
        {
            // Tips are only despawned when a HUD is attached.
            if (item.mHUDDisplay != null)
            {
                item.mHUDDisplay.DespawnChopTips();
                item.mHUDDisplay.DespawnBuildTips();
            }
        }
        /// <summary>
        /// Starts a normal build. The deadline is server time plus the given time, and the
        /// countdown's completion callback is empty because Update detects the end.
        /// </summary>
        private void WorkerWork(MergeForestItemData data, int Time)
        {
            //正在建造
            isBuilding = true;
            //从现在的时间+建造总时间=建造完成时间
            goodsInfo.NextFinishTime = Singleton<Utility>.Ins.ServerTime + Time;

            item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime,
                this, () => { }, -1, false, true);
        }
        
        public void Build(long nextTime,long BuildTime,bool IsBuilding)
        {
            // A finished buildable mine ignores further builds; otherwise the flag is set before
            // the deadline, so the next Update tick checks the new deadline.
            if (isBuildable && isBuildFinish) return;
            WorkForFastWorker(IsBuilding);
            goodsInfo.NextFinishTime=nextTime;
            
            item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, nextTime,
                this, () => { }, -1, false, true);
        }
        public override long ReduceFinishTime()
        {
            // Ends the build at once. Setting the deadline to now and timer to 1 makes the next
            // building Update tick pass both checks and call WorkFinishCallBack without waiting a
            // full second.
            timer = 1f;
            item.mHUDDisplay.DespawnBuildTips();
            goodsInfo.NextFinishTime = Singleton<Utility>.Ins.ServerTime;
            return goodsInfo.NextFinishTime;
        }
        public override long ReduceBuildTimeOfMonth()
        {
            return base.ReduceBuildTimeOfMonth();
        }
        
        /// <summary>
        /// 停止工作
        /// </summary>
        private void StopWork()
        {
            // Cancels a build: clears the flag and the deadline (0 makes IsBuilding false),
            // removes the countdown and releases the worker taken for it.
            isBuilding = false;
            goodsInfo.NextFinishTime = 0;
            item.mHUDDisplay.DespawnTimeLeftTips();
            _worker.WorkDone(_worker);
        }
        /// <summary>
        /// 完成工作
        /// </summary>
        protected virtual void WorkFinishCallBack()
        {
            // The null check covers the fast path, which takes no regular worker.
            _worker?.WorkDone(_worker);
            isBuildFinish = true;
            isBuilding = false;
            item.mHUDDisplay.DespawnBuildTips();
            // The mine clears its own grid and data and despawns before a level-1 TreeMine is
            // created at a grid GameManager picks from targetGrid, at the old position.
            item.ClearGridData();
            item.ClearSelfData();
            item.DespawnItem();
            Singleton<GameManager>.Ins.CreateNewItem(MergeForestItemType.TreeMine, 1,
                Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(MergeForestItemType.TreeMine, 1, targetGrid),
                item.transform.position);
        }

        /// <summary>
        /// 每帧计时
        /// </summary>
        public override void Update()
        {
            if (isBuilding)
            {
                // Frame time is accumulated so that the deadline check runs about once a second
                // rather than every frame.
                timer += Time.deltaTime;
                if (timer >= 1f)
                {
                    timer = 0;
                    if (Singleton<Utility>.Ins.ServerTime >= goodsInfo.NextFinishTime)
                    {
                        isBuilding = false;
                        WorkFinishCallBack();
                    }
                }
            }
        }
        
        /// <summary>
        /// 保存数据
        /// </summary>
        public override void SaveData(JObject eachItem)
        {
            // Only these four fields are written. The deadline lives in goodsInfo, and
            // RefreshState takes the worker again after a load.
            eachItem["isBuilding"] = isBuilding;
            eachItem["isBuildFinish"] = isBuildFinish;
            eachItem["stars"] = stars;
            eachItem["totalChopTimes"] = totalChopTimes;
        }

       
        /// <summary>
        /// 载入数据
        /// </summary>
        public override void LoadData(JObject eachItem)
        {
            isBuilding = eachItem["isBuilding"].OptBool();
            isBuildFinish = eachItem["isBuildFinish"].OptBool();
            stars = eachItem["stars"].OptInt(1);
            totalChopTimes = eachItem["totalChopTimes"].OptInt();
        }
    }
}
