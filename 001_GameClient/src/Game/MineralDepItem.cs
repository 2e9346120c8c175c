/*
 * Drives one mineral deposit through its cycle of locked, waiting for repair, under repair, mining
 * and reward, keeping the shared record in Client.Ins.MineralDep.MineralDepInfo[MineralID] in step
 * with what is drawn. Player clicks arrive at ClickMineralDep, which acts on the stored state: a
 * locked deposit points an arrow at a nearby obstacle, an unlocked one offers a repair, a
 * repairing one offers a speed-up, a mining one opens a chop tip that sends a worker, and a
 * rewarding one pays out items. Timed phases run through DisplayHUD tips and coroutines whose
 * completion callbacks move the state on, hand workers back and save local game data. Module
 * events for stop, finish, speed-ups and fast workers reach every deposit and are filtered by ID.
 * The _worker field, the three looping tweens and the global isCuting flag are shared between
 * these paths, and completion callbacks undo what the starting step set up.
 */
using System.Collections.Generic;
using DG.Tweening;
using GameClient;
using UI;
using UnityEngine;
using XUI;
using System;
using System.Collections;

namespace Game
{
    public class MineralDepItem : MonoBehaviour
    {
        /// <summary>
        /// Overwritten in Awake by a newly added component, so any inspector value is replaced;
        /// every timer, build, chop and reward tip for this deposit goes through it.
        /// </summary>
        [SerializeField] public DisplayHUD mHUDDisplay;
        [SerializeField] public GameObject buildBubble;
        /// <summary>
        /// Key into both MineralDepInfo and MineralDepData; every filtered event handler compares
        /// incoming IDs against it, and only IDs 0, 1 and 2 get a looping tween slot.
        /// </summary>
        [SerializeField] public int MineralID;                        //current mineralID
        [SerializeField] public GameObject LockMineral;               //can't cut state
        [SerializeField] public GameObject UnLockMineral;             //can cut state
        [SerializeField] public GameObject LevelStars;                //mineral star level
        [SerializeField] public GameObject Tips;                      //gold tips
        [SerializeField] public GameObject FXCollection;              //working particle from gold
        [SerializeField] public GameObject FXPoker;                   //working particle from human
        /// <summary>
        /// Indexed by star level: entries below the current level are filled fully and the entry at
        /// the level gets the partial chop progress, so at least three entries are needed.
        /// </summary>
        [SerializeField] public SpriteRenderer[] progressStar;        // mineral level stars
 
        protected GameObject FX_Working;                              //collection and human working fx
        public GameObject FastWorker;                                 //fast worker
        /// <summary>
        /// Frontier of the breadth-first search in BastLandPointTip; SpreadGrid replaces it with
        /// the next ring each round.
        /// </summary>
        private List<GridItem> SearchedGridList = new List<GridItem>();
        /// <summary>
        /// Every grid already checked in the current search, so a ring never revisits earlier
        /// rings; both lists are cleared at the start of each search.
        /// </summary>
        private List<GridItem> HistoryGrid = new List<GridItem>();

        /// <summary>
        /// Looping pulse tweens for deposits 0, 1 and 2, stored by RepairAndCutAction and killed
        /// and nulled by StopMineralAction; while any is non-null the click bounce in
        /// MineralClickAction is skipped.
        /// </summary>
        public Sequence tweMinA = null;
        public Sequence tweMinB = null;
        public Sequence tweMinC = null;

        /// <summary>
        /// Set while an arrow tip is showing so repeated clicks on a locked deposit don't stack
        /// arrows; the arrow's completion callback clears it.
        /// </summary>
        private bool playArrow = false;
        /// <summary>
        /// Worker sent by RepairTime for a repair; the finish, stop and fast-worker paths hand it
        /// back with WorkDone and null it. The chop worker from MiningDoing is never stored here.
        /// </summary>
        private Worker _worker;
        /// <summary>
        /// Temporary worker spawned by UseFastWorkMan; while non-null, further fast-worker events
        /// for this deposit are ignored.
        /// </summary>
        private Worker _fastWorkerTemp;

        private void Awake()
        {
            // Unity runs Awake before OnEnable, so the HUD exists before any module event handler
            // can use it.
            mHUDDisplay = gameObject.AddComponent<DisplayHUD>();
        }

        private void OnEnable()
        {
            // Module events are broadcast to every deposit; handlers filter by MineralID where
            // needed, and OnDisable removes the same six handlers so a disabled deposit reacts to
            // none of them.
            MineralDepMoudle.RepairFinishCallBackEvent?.Register(RepairFinishCallBackEvent);
            MineralDepMoudle.MineralDepRedTip?.Register(MineralDepRedTip);
            MineralDepMoudle.RepairMineralStopEvent?.Register(RepairMineralStopEvent);
            MineralDepMoudle.RepairMineralRemain15MinEvent?.Register(RepairMineralRemain15MinEvent);
            MineralDepMoudle.MineralRepairingSpeedEvent?.Register(MineralRepairingSpeedEvent);
            MineralDepMoudle.MineralFastWorkManEvent?.Register(FastWorkerRepairMineral);
        }

        private void OnDisable()
        {
            MineralDepMoudle.RepairFinishCallBackEvent?.Remove(RepairFinishCallBackEvent);
            MineralDepMoudle.MineralDepRedTip?.Remove(MineralDepRedTip);
            MineralDepMoudle.RepairMineralStopEvent?.Remove(RepairMineralStopEvent);
            MineralDepMoudle.RepairMineralRemain15MinEvent?.Remove(RepairMineralRemain15MinEvent);
            MineralDepMoudle.MineralRepairingSpeedEvent?.Remove(MineralRepairingSpeedEvent);
            MineralDepMoudle.MineralFastWorkManEvent?.Remove(FastWorkerRepairMineral);
        }

        /// <summary>
        /// Handles a speed-up broadcast: the deposit must be among the entries keyed 0 to Count-1,
        /// and only a deposit still in Repair restarts its timer with the reduced end time.
        /// </summary>
        public void MineralRepairingSpeedEvent(ClientEvent clientEvent, object[] args)
        {
            // Collects the MineralID of the entries keyed 0 to Count-1; a deposit whose ID is not
            // among them ignores the event.
            List<int> tempList = new List<int>();
            for (int i = 0; i < Client.Ins.MineralDep.MineralDepInfo.Count; i++)
            {
                tempList.Add(Client.Ins.MineralDep.MineralDepInfo[i].MineralID);
            }
            if(!tempList.Contains(MineralID)) return;
            // A restart with vipSpeed true only restarts the timer in RepairTime, so no second
            // worker is dispatched.
            if(Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralDepState == MineralDepState.Repair)
                RepairTime(false, true);
        }

        /// <summary>
        /// Rebuilds the visuals from saved data: both art objects are hidden first, then the state
        /// decides which one returns and whether a repair timer or a reward tip is restarted.
        /// </summary>
        public void BindData()
        {
            LockMineral.SetActive(false);
            UnLockMineral.SetActive(false);

            Client.Ins.MineralDep.MineralDepInfo.TryGetValue(MineralID, out var dataMode);
            // A saved repair whose cut time is nonzero and already at or before server time is
            // finished at once with isFromInit true, which skips the flying experience animation;
            // dataMode refers to the same record, so the switch below then sees Mining.
            if (dataMode.MineralCutTime != 0 && dataMode.MineralCutTime <= Utility.Ins.ServerTime)
            {
                RepairFinishCallBack(MineralID, true);
            }

            // Runs before the switch so star and tip visibility match the possibly just-changed
            // state.
            InitStarAndTipState();

            switch (dataMode.MineralDepState)
            {
                // Lock and UnLock both show the locked art; they differ only in the UnLock tip
                // shown by InitStarAndTipState.
                case MineralDepState.Lock:
                    LockMineral.SetActive(true);
                    Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralDepState = MineralDepState.Lock;
                    break;
                case MineralDepState.UnLock:
                    LockMineral.SetActive(true);
                    Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralDepState = MineralDepState.UnLock;
                    break;
                case MineralDepState.Repair:
                    LockMineral.SetActive(true);
                    // Restarts the countdown and, if no worker is out, sends one back to the
                    // deposit.
                    RepairTime(false);
                    break;
                case MineralDepState.Mining:
                    UnLockMineral.SetActive(true);
                    break;
                case MineralDepState.Reward:
                    UnLockMineral.SetActive(true);
                    // When RewardItemID still holds tokens, DisReward rebuilds the tip from them
                    // instead of rolling new rewards.
                    DisReward();
                    break;
            }

            // Stars are drawn for every state, even while LevelStars is hidden.
            LevelStarState(dataMode.MineralStarLevel);
        }

        /// <summary>
        /// Sets the stored state to Lock when given Lock and to UnLock for any other value, then
        /// refreshes star and tip visibility.
        /// </summary>
        public void IsCanLock(MineralDepState mineralDepState)
        {
            if (mineralDepState == MineralDepState.Lock)
            {
                Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralDepState = MineralDepState.Lock;
            }
            else
            {
                Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralDepState = MineralDepState.UnLock;
            }

            InitStarAndTipState();
        }

        /// <summary>
        /// Each guard returns without feedback: guiding mode, a chop or finish tip still pending
        /// for this deposit, or any deposit marked 1 in IsSelectMineral.
        /// </summary>
        public void ClickMineralDep()
        {
            if (Client.Ins.MineralDep.dontClickInGuiding)
            {
                return;
            }
            if(Client.Ins.MineralDep.dontClickInRepairComp[MineralID] == 1) return;

            if(Singleton<GameManager>.Ins.IsSelectMineral.Contains(1)) return;

            List<int> tempList = new List<int>();
            for (int i = 0; i < Client.Ins.MineralDep.MineralDepInfo.Count; i++)
            {
                tempList.Add(Client.Ins.MineralDep.MineralDepInfo[i].MineralID);
            }

            if (!tempList.Contains(MineralID)) return;

            // The bounce plays for every state, but not while one of this deposit's looping tweens
            // is running.
            InitStarAndTipState();
            MineralClickAction(Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralDepState);
            switch (Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralDepState)
            {
                case MineralDepState.Lock:
                    LevelStars.SetActive(false);
                    BastLandPointTip();
                    break;
                case MineralDepState.UnLock:
                    Tips.SetActive(false);
                    // Offers the repair confirmation; the state changes only when the player
                    // accepts in the build tip.
                    UpWaitRepair(true);
                    break;
                case MineralDepState.Repair:
                {
                    // Remaining time is the cut end minus 900 per VideoTimes count, and the
                    // speed-up dialog opens only when more than 30 remains. Example: end 5000 with
                    // VideoTimes 2 gives 3200; at server time 3100 the gap is 100 and the dialog
                    // shows, at 3180 it is 20 and the click does nothing.
                    long slowTime = Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralCutEndTime(MineralID);
                    slowTime = slowTime - 900 * Client.Ins.MineralDep.MineralDepInfo[MineralID].VideoTimes;
                    if (slowTime - Utility.Ins.ServerTime > 30)
                    {
                        MineralSpeedCampDialog.Show(slowTime, MineralID);
                    }
                    break;
                }
                case MineralDepState.Mining:
                    MiningDoing();
                    break;
                case MineralDepState.Reward:
                    GetRewards();
                    break;
            }
        }
        
        /// <summary>
        /// Returns 2500 minus the MaxGrid of the first data row for this deposit, so MaxGrid 40
        /// gives 2460; the value is passed as the second argument of every HUD tip this class
        /// opens. Needs at least one data row.
        /// </summary>
        public int GetMaxGrid()
        {
            List<MineralDepData> data;
            Client.Ins.MineralDep.MineralDepData.TryGetValue(MineralID, out data);
            return 2500 - data[0].MaxGrid;
        }

        //filled Progress
        private void LevelStarState(int stars)
        {
            //light already get star
            switch (stars)
            {
                // Stars 1 to 3 fill that many entries completely; 0 or any other value fills none
                // here.
                case 1:
                    FilledPro(1);
                    break;
                case 2:
                    FilledPro(2);
                    break;
                case 3:
                    FilledPro(3);
                    break;
                default:
                    break;
            }
            // At three stars the track is full and no partial star is drawn.
            if(stars >= 3) return;
            // fill level star
            float fillAmount = (float)Client.Ins.MineralDep.MineralDepInfo[MineralID].CutTimes / Client.Ins.MineralDep.MineralDepInfo[MineralID].GetAllCutCount(MineralID);
            // The next star, at index stars, gets CutTimes divided by the total cut count, cast to
            // float first so integer division doesn't round down to 0. Example: stars 1 with 2 of
            // 5 cuts done leaves star 0 full and sets star 1 to 0.4.
            MaterialPropertyBlock mpb = new MaterialPropertyBlock();
            // Reading the renderer's current block first keeps its other per-renderer properties,
            // and a property block changes only this renderer, not the shared material.
            progressStar[stars].GetPropertyBlock(mpb);
            mpb.SetFloat("_FillAmount", fillAmount);
            progressStar[stars].SetPropertyBlock(mpb);
        }

        /// <summary>
        /// Sets _FillAmount to 1 on the first count star renderers; count must not exceed the
        /// length of progressStar.
        /// </summary>
        private void FilledPro(int count)
        {
            for (int i = 0; i < count; i++)
            {
                MaterialPropertyBlock mpb = new MaterialPropertyBlock();
                progressStar[i].GetPropertyBlock(mpb);
                mpb.SetFloat("_FillAmount", 1);
                progressStar[i].SetPropertyBlock(mpb);
            }
        }

        /// <summary>
        /// LevelStars shows only for states whose enum value is 3 or more, and the gold tip only in
        /// UnLock, where a click starts a repair offer.
        /// </summary>
        private void InitStarAndTipState()  //检查红点
        {
            LevelStars.SetActive((int) Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralDepState >= 3);

            Tips.SetActive(Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralDepState == MineralDepState.UnLock);
        }

        /// <summary>
        /// Refreshes star and tip visibility on the red-tip broadcast; it does not check MineralID,
        /// so every enabled deposit refreshes.
        /// </summary>
        private void MineralDepRedTip(ClientEvent clientEvent, object[] args)
        {
            InitStarAndTipState();
        }

        /// <summary>
        /// Cancels this deposit's repair. It expects a repair worker in _worker, moves the worker
        /// back to the Cloud layer at order 20000 before returning it, then shows a tip with end
        /// time 0 whose completion puts the deposit back to UnLock with cut time, video count and
        /// remine time cleared and clicks allowed again.
        /// </summary>
        private void RepairMineralStopEvent(ClientEvent clientEvent, object[] args)
        {
            int mineralID = (int) args[0];
            if(mineralID != MineralID) return;
            // FX must be hidden while the state is still Repair, because SetFXWorkingState only
            // switches FXPoker in that state.
            SetFXWorkingState(false);
            StopMineralAction(mineralID);
            _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingLayerName = "Cloud";  //系统层
            _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = 20000;  //系统层
            _worker.WorkDone(_worker);
            _worker = null;

            mHUDDisplay.InitTimeLeftTips(this.gameObject.transform, GetMaxGrid(), 0, null, () =>
            {
                Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralDepState = MineralDepState.UnLock;
                Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralCutTime = 0;
                Client.Ins.MineralDep.MineralDepInfo[mineralID].VideoTimes = 0;
                Client.Ins.MineralDep.MineralDepInfo[mineralID].RemineTime = 0;
                InitStarAndTipState();
                Client.Ins.MineralDep.dontClickInRepairComp[mineralID] = 0;
            }, mineralID, true);
        }

        /// <summary>
        /// Each call adds one to VideoTimes, which moves the end 900 earlier. Example: end 5000
        /// with VideoTimes rising to 3 gives 2300. The finish event fires only when the result is
        /// at or before the current server time.
        /// </summary>
        private void RepairMineralRemain15MinEvent(ClientEvent clientEvent, object[] args)
        {
            int mineralID = (int) args[0];
            if(mineralID != MineralID) return;
            
            // The increment is stored before the end time is computed, so the reduction already
            // includes this call.
            Client.Ins.MineralDep.MineralDepInfo[mineralID].VideoTimes += 1;
            long endTime = Client.Ins.MineralDep.MineralDepInfo[mineralID].MineralCutEndTime(mineralID);
            endTime = endTime - 900 * Client.Ins.MineralDep.MineralDepInfo[mineralID].VideoTimes;
            if (endTime <= Utility.Ins.ServerTime)
            {
                // Finishing goes through the module event, which reaches RepairFinishCallBackEvent
                // on this same deposit and returns the worker there.
                MineralDepMoudle.RepairFinishCallBackEvent?.Trigger(new object[] {mineralID});
            }
            else
            {
                // Otherwise the time-left tip is shown again with the earlier end time.
                mHUDDisplay.InitTimeLeftTips(this.gameObject.transform, GetMaxGrid(), endTime, null, () =>
                {
                    // Finishes here as RepairTime's own tip does. Raising the finish event from
                    // inside this tip's completion would refill the same tip, which then despawns.
                    SetFXWorkingState(false);
                    StopMineralAction(mineralID);
                    RepairFinishCallBack(mineralID);
                    _worker.WorkDone(_worker);
                    _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingLayerName = "Cloud";
                    _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = 20000; //系统层
                    _worker = null;
                }, mineralID, false);
            }
            
            // Clicks on this deposit are re-enabled on both paths.
            Client.Ins.MineralDep.dontClickInRepairComp[mineralID] = 0;
        }

        /// <summary>
        /// FXCollection always follows isActive; FXPoker only follows it during Repair or for a
        /// fast worker, so a chop leaves the worker particles as they are.
        /// </summary>
        public void SetFXWorkingState(bool isActive, bool isFastWorker = false)
        {
            FXCollection.SetActive(isActive);
            //human working fx active
            if (Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralDepState == MineralDepState.Repair || isFastWorker)
            {
                FXPoker.SetActive(isActive);
            }
        }

        /// <summary>
        /// Plays a 0.3 long squash and stretch on the art that matches the state: to 1.1 by 0.9,
        /// then 0.95 by 1.05, then back to 1, each step 0.1 long. Locked art is used for Lock,
        /// UnLock and Repair, unlocked art otherwise.
        /// </summary>
        private void MineralClickAction(MineralDepState mineralDepState)
        {
            // Skipped while any looping work tween is alive, since both would drive the same
            // transform scale.
            if(tweMinA != null || tweMinB != null || tweMinC != null) return;

            GameObject obj = null;

            if(mineralDepState == MineralDepState.Lock || mineralDepState == MineralDepState.UnLock || mineralDepState == MineralDepState.Repair)
            {
                obj = LockMineral;
            }
            else
            {
                obj = UnLockMineral;
            }
            Sequence seq = DOTween.Sequence();
            seq.Append(obj.transform.DOScale(new Vector3(1.1f, 0.9f, 1f), 0.1f)).SetEase(Ease.Linear)
               .Insert(0.1f, obj.transform.DOScale(new Vector3(0.95f, 1.05f, 1f), 0.1f).SetEase(Ease.Linear))
               .Insert(0.2f, obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f).SetEase(Ease.Linear));
        }
        
        /// <summary>
        /// Stores the looping tween in the slot for deposit 0, 1 or 2; any other ID starts no loop
        /// at all.
        /// </summary>
        private void RepairAndCutAction(int mineralID, MineralDepState mineralDepState)
        {
            switch (mineralID)
            {
                case 0:
                    tweMinA = MineralAction(mineralDepState);
                    break;
                case 1:
                    tweMinB = MineralAction(mineralDepState);
                    break;
                case 2:
                    tweMinC = MineralAction(mineralDepState);
                    break;
            }
        }

        /// <summary>
        /// Builds an endless pulse: Repair uses the locked art, a 0.5 half cycle and a 1.1 by 0.9
        /// squash; any other state uses the unlocked art, 0.2 and 1.05 by 0.95. One loop lasts 0.1
        /// plus two half cycles, so 1.1 for Repair and 0.5 otherwise.
        /// </summary>
        private Sequence MineralAction(MineralDepState mineralDepState)
        {
            GameObject obj = mineralDepState == MineralDepState.Repair ? LockMineral : UnLockMineral;
            float circleTime = mineralDepState == MineralDepState.Repair ? 0.5f : 0.2f;
           // This separate tween eases the scale back to 1 during the first 0.1, before the
           // sequence's own steps start at 0.1.
           obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f);       //可能出现不能复原
           return DOTween.Sequence()
               .Insert(0.1f, obj.transform.DOScale(mineralDepState == MineralDepState.Repair ? new Vector3(1.1f, 0.9f, 1f) : new Vector3(1.05f, 0.95f, 1f), circleTime)).SetEase(Ease.Linear)
               .Insert(0.1f + circleTime, obj.transform.DOScale(new Vector3(1f, 1f, 1f), circleTime))
               .SetEase(Ease.Linear)
               .SetLoops(-1);
        }

        /// <summary>
        /// Kills and clears the tween slot for the ID, which also re-enables the click bounce, then
        /// forces both art objects back to scale 1 because a killed tween stops at whatever scale
        /// it had reached.
        /// </summary>
        private void StopMineralAction(int mineralID)
        {
            switch (mineralID)
            {
                case 0:
                    tweMinA?.Kill();
                    tweMinA = null;
                    break;
                case 1:
                    tweMinB?.Kill();
                    tweMinB = null;
                    break;
                case 2:
                    tweMinC?.Kill();
                    tweMinC = null;
                    break;
            }
            LockMineral.transform.localScale = new Vector3(1f, 1f, 1f);
            UnLockMineral.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        /// <summary>
        /// Finds the nearest obstacle to point at when a locked deposit is clicked: the search
        /// starts from the deposit's own map grids and grows one ring of neighbours at a time until
        /// CheckGrid finds a candidate or the frontier is empty. Nothing happens unless the
        /// deposit's map area is among the unlocked fog areas.
        /// </summary>
        private void BastLandPointTip()   //矿点解锁点击
        {
            SearchedGridList.Clear();
            HistoryGrid.Clear();
            List<MineralDepData> mineralData;
            Client.Ins.MineralDep.MineralDepData.TryGetValue(MineralID, out mineralData);
            
            if (!Client.Ins.MergeForest.allUnlockFogArea.Contains((GridArea)mineralData[0].MapID))
            {
                return;
            }
            
            // Seeds the first ring with the grids listed in the first data row.
            List<int> gridIDList = mineralData[0].MapGridID;
            for (int i = 0; i < gridIDList.Count; i++)
            {
                GridItem grid = Singleton<GameManager>.Ins.AllGridItems[gridIDList[i]];
                SearchedGridList.Add(grid);
            }
            GridItem retGrid = CheckGrid();
            // Example: if none of the seed grids qualifies, SpreadGrid swaps in their unvisited
            // neighbours and CheckGrid runs again; if a ring comes back empty the loop ends and
            // the error below is logged.
            while (retGrid == null && SearchedGridList.Count > 0)
            {
                SpreadGrid();                      
                retGrid = CheckGrid();    
            }
            if(retGrid != null)             
            {
                PosArrowGrid(retGrid);
            }
            else
            {
                Debug.LogError("未找到解锁方格");
            }
        }

        /// <summary>
        /// Returns the first grid in frontier order that is out of the fog, holds an item whose
        /// goods is an obstacle and is not marked blocked; null if the ring has none.
        /// </summary>
        private GridItem CheckGrid()
        {
            //对比这片区域和障碍序号得出障碍物的Index         
            foreach (var grid in SearchedGridList)
            {
                if(grid.gridInfo.IsFogLock) continue;
                if (grid.gridInfo.CurrentItem == null)
                    continue;
                if (grid.gridInfo.CurrentItem.goods.IsObstacle() && !grid.IsBlock)
                {
                    return grid;
                }
            }
            return null;
        }

        //传播，先把已经查找过的方格记录在历史表中，从目标方格寻找上下左右的方格，并筛选与历史表重复和不符合要求的
        //筛选后把剩余待寻找的方格列表替换掉方格列表
        private void SpreadGrid()      
        {    
            // The whole current ring goes into history before any neighbours are gathered, so a
            // grid never reappears in a later ring.
            foreach (var grid in SearchedGridList)
            {
                HistoryGrid.Add(grid);
            }

            List<GridItem> aroundGrids    = new List<GridItem>();  
            foreach (var currentGrid in SearchedGridList)
            {
                foreach (var index in currentGrid.aroundGrids)
                {
                    GridItem grid = Singleton<GameManager>.Ins.AllGridItems[index];
                    // Neighbours already seen or already gathered this round are skipped;
                    // fog-locked and non-grid cells are dropped but not recorded in history, so
                    // they can be examined again from another ring and dropped again.
                    if(HistoryGrid.Contains(grid)) continue;               
                    if(aroundGrids.Contains(grid)) continue;

                    if(grid.gridInfo.IsFogLock) continue;
                    if(!grid.gridInfo.IsGrid) continue;
                    aroundGrids.Add(grid);
                }
            }
            SearchedGridList = aroundGrids;      
        }

        /// <summary>
        /// Shows the arrow on the obstacle item's own HUD rather than on this deposit's, and only
        /// if no arrow from this deposit is still showing.
        /// </summary>
        private void PosArrowGrid(GridItem grid)
        {
            var centerPos = grid.centerPos;
            int index = grid.gridInfo.Index;
            
            if (!playArrow)
            {
                playArrow = true;
                grid.gridInfo.CurrentItem.mHUDDisplay.InitArrowTips(grid.gridInfo.CurrentItem.transform, grid.gridInfo.CurrentItem, 2, 3, 0, 1, () =>
                {
                    playArrow = false;
                });
            }
        }
    
        //Up waiting for repair 
        private void UpWaitRepair(bool isClick)
        {
            // Both build tip callbacks start the repair; only the first also counts toward
            // world-tree task 7.
            long cutTime = Client.Ins.MineralDep.MineralDepInfo[MineralID].GetNowCutTime(MineralID);
            mHUDDisplay.InitBuildTips(this.gameObject.transform, GetMaxGrid(), cutTime, () =>
            {
                RepairTime(isClick);
                AddWorldTreeTaskUseWorker();
            }, () =>
            {
                RepairTime(isClick);
            });
            // Called as soon as the tip is shown, so the guide step advances before the player
            // confirms.
            GuideNext();
        }

        //mineral state to be repair
        private void RepairTime(bool isClick, bool vipSpeed = false)
        {
            // The state is stored as Repair before any branch, so a later stop, finish or speed-up
            // event finds it. The end subtracts 900 per VideoTimes count: end 5000 with VideoTimes
            // 1 gives 4100.
            Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralDepState = MineralDepState.Repair;
            long time = Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralCutEndTime(MineralID);
            time = time - 900 * Client.Ins.MineralDep.MineralDepInfo[MineralID].VideoTimes;

            // During guide step 15, or for a speed-up restart with no worker out, only the
            // countdown is shown: no worker, FX or pulse.
            if ((Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 15) || (vipSpeed && _worker == null))
            {
                mHUDDisplay.InitTimeLeftTips(this.gameObject.transform, GetMaxGrid(), time, null, () =>
                {
                    RepairFinishCallBack(MineralID);
                }, MineralID, false,true);
            }
            else if (_worker == null)
            {
                // The first start of a repair sends a worker, lifts it to the Tips layer at order
                // 10 and shifts it one unit right and down so it stands beside the deposit.
                _worker = Client.Ins.Worker.UseWorker(this.gameObject.transform.position, false, 20000, this.gameObject.transform, true);
                _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingLayerName = "Tips";
                _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = 10;

                var workerPos = _worker.WorkerPrefab.transform.position;
                _worker.WorkerPrefab.transform.GetComponent<Transform>().position = new Vector3(workerPos.x + 1, workerPos.y - 1, workerPos.z);
                SetFXWorkingState(true);
                RepairAndCutAction(MineralID, MineralDepState.Repair);
                // The completion hides FX while the state is still Repair, then finishes the
                // repair and returns the worker; the last steps need _worker to be non-null when
                // the tip ends.
                mHUDDisplay.InitTimeLeftTips(this.gameObject.transform, GetMaxGrid(), time, null, () =>
                {
                    SetFXWorkingState(false);
                    StopMineralAction(MineralID);
                    RepairFinishCallBack(MineralID);
                    _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingLayerName = "Cloud";
                    _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = 20000; //系统层
                    _worker.WorkDone(_worker);
                    _worker = null;
                }, MineralID,false,true);
            }
            else
            {
                // A worker is already out, for example after a fast worker shortened the repair,
                // so only the tip is restarted with the same completion.
                mHUDDisplay.InitTimeLeftTips(this.gameObject.transform, GetMaxGrid(), time, null, () =>
                {
                    SetFXWorkingState(false);
                    StopMineralAction(MineralID);
                    RepairFinishCallBack(MineralID);
                    _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingLayerName = "Cloud";
                    _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = 20000; //系统层
                    _worker.WorkDone(_worker);
                    _worker = null;
                }, MineralID,false,true);
            }
            
            GuideNext();
        }

        //mHUDDisplay reppair finish event same as this below
        private void RepairFinishCallBack(int mineralID, bool isFromInit = false)
        {
            // Ignores other deposits. Otherwise clears every repair counter, moves to Mining and
            // raises ClearTimes capped at 4: 3 becomes 4, and 4 stays 4.
            if(mineralID != MineralID) return;

            TaskEvent.EventOnRepairMine?.Trigger();
            StopMineralAction(mineralID);
            Client.Ins.MineralDep.MineralDepInfo[mineralID].RemineTime = 0;
            Client.Ins.MineralDep.MineralDepInfo[mineralID].MineralCutTime = 0;
            Client.Ins.MineralDep.MineralDepInfo[mineralID].VideoTimes = 0;
            Client.Ins.MineralDep.MineralDepInfo[mineralID].MineralDepState = MineralDepState.Mining;
            Client.Ins.MineralDep.MineralDepInfo[mineralID].ClearTimes++;
            if (Client.Ins.MineralDep.MineralDepInfo[mineralID].ClearTimes >= 4)
            {
                Client.Ins.MineralDep.MineralDepInfo[mineralID].ClearTimes = 4;
            }

            int expeir = Client.Ins.MineralDep.MineralDepInfo[mineralID].GetFixExpeir(mineralID);
            // With isFromInit the experience is added without the flying animation.
            Client.Ins.Experience.AddExpFly(expeir,!isFromInit && transform != null, transform);

            InitStarAndTipState();
            // Swaps to the unlocked art so a chop can be started.
            LockMineral.SetActive(false);
            UnLockMineral.SetActive(true);
            
            GuideNext();

            // Saving comes last so every field changed above is persisted together.
            Client.Ins.SaveLocalGameData();
        }

        /// <summary>
        /// Finish broadcast: returns the repair worker at once, which requires one to be out, then
        /// shows a tip with end time 0 whose completion runs the shared finish and re-enables
        /// clicks.
        /// </summary>
        private void RepairFinishCallBackEvent(ClientEvent clientEvent, object[] args)
        {
            int mineralID = (int) args[0];
            if(mineralID != MineralID) return;
            SetFXWorkingState(false);
            StopMineralAction(mineralID);
            _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingLayerName = "Cloud";
            _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = 20000; //系统层
            _worker.WorkDone(_worker);
            _worker = null;
            mHUDDisplay.InitTimeLeftTips(this.gameObject.transform, GetMaxGrid(), 0, null, () =>
            {
                RepairFinishCallBack(mineralID);
                Client.Ins.MineralDep.dontClickInRepairComp[mineralID] = 0;
            }, mineralID,false,true);
        }
        
        //Cutting tree
        private void MiningDoing()
        {
            // isCuting lives on the shared MineralDepManager, so only one deposit can chop at a
            // time; it is set here and cleared only in WorkFinishCallBack.
            if (!Singleton<MineralDepManager>.Ins.isCuting)
            {
                Singleton<MineralDepManager>.Ins.isCuting = true;
                int allCount = Client.Ins.MineralDep.MineralDepInfo[MineralID].GetAllCutCount(MineralID);
                int cutTimes = Client.Ins.MineralDep.MineralDepInfo[MineralID].CutTimes;
                // NowCount is the chops left, and the tip's progress runs from
                // (NowCount-1)/allCount to NowCount/allCount. Example: 5 chops with 2 done gives
                // NowCount 3 and a bar from 0.4 to 0.6.
                int NowCount = allCount - cutTimes;
                mHUDDisplay.InitChopTips(this.gameObject.transform, GetMaxGrid(), allCount, NowCount,
                    Client.Ins.MineralDep.MineralDepInfo[MineralID].GetCutPowers(MineralID),
                    Client.Ins.MineralDep.MineralDepInfo[MineralID].CutNeedTime, (NowCount - 1f) / allCount, 
                    NowCount * 1f / allCount, this.transform, null, (_worker) =>
                    {
                         // The lambda's _worker parameter hides the field, so this worker is
                         // tracked only by the WorkerDone coroutine; clicks on the deposit stay
                         // blocked until that coroutine ends.
                         Client.Ins.MineralDep.dontClickInRepairComp[MineralID] = 1; 
                        _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingLayerName = "Tips";
                        _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = 10;
                        var workerPos = _worker.WorkerPrefab.transform.position;
                        _worker.WorkerPrefab.transform.GetComponent<Transform>().position = new Vector3(workerPos.x + 1, workerPos.y - 1, workerPos.z);
                        SetFXWorkingState(true);
                        // Passing Reward picks the unlocked art and the faster 0.2 pulse for the
                        // chop.
                        RepairAndCutAction(MineralID, MineralDepState.Reward);
                        StartCoroutine(WorkerDone(_worker));
                        AddWorldTreeTaskCutTree();
                        AddWorldTreeTaskUseWorker();
                    });
            }
        }

        /// <summary>
        /// Counts one step of world-tree task 2; AddWorldTreeTaskUseWorker counts task 7 the same
        /// way.
        /// </summary>
        private void AddWorldTreeTaskCutTree()
        {
            UnityEngine.Debug.Log("触发世界树砍伐任务");
            Client.Ins.WorldTree.TriggerCurrentTask(2, 1);
        }
        
        private void AddWorldTreeTaskUseWorker()
        {
            Client.Ins.WorldTree.TriggerCurrentTask(7, 1);
        }

        /// <summary>
        /// Waits CutNeedTime seconds of scaled game time, then moves the chop worker back to the
        /// Cloud layer at order 20000, returns it, finishes the chop and allows clicks again. Unity
        /// stops the coroutine if this object is deactivated first.
        /// </summary>
        private IEnumerator WorkerDone(Worker _worker)
        {
            yield return new WaitForSeconds(Client.Ins.MineralDep.MineralDepInfo[MineralID].CutNeedTime);
            _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingLayerName = "Cloud";
            _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = 20000;
            _worker.WorkDone(_worker);
            WorkFinishCallBack();
            Client.Ins.MineralDep.dontClickInRepairComp[MineralID] = 0;
        }

        //chop finish
        private void WorkFinishCallBack()
        {
            
            // The state is Mining here, so only FXCollection is switched off.
            SetFXWorkingState(false);
            StopMineralAction(MineralID);

            AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.StarDown);
            Singleton<MineralDepManager>.Ins.isCuting = false;
            // CutTimes is raised before LevelStarState and DisReward, so the partial star shows
            // the new count and IsLastCut sees this chop. Example: the fifth chop of five makes
            // IsLastCut true and adds the extra reward roll.
            Client.Ins.MineralDep.MineralDepInfo[MineralID].CutTimes++;
            LevelStarState(Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralStarLevel);
            int expeir = Client.Ins.MineralDep.MineralDepInfo[MineralID].GetCutExpeir(MineralID);
            Client.Ins.Experience.AddExpFly(expeir, this.transform != null, this.transform);
            DisReward();
            
            // Fires the use-mine task event once for each parameter of the running UseMine tasks
            // and once more with this deposit's ID.
            List<int> tempTaskList = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.UseMine);
            for (int i = 0; i < tempTaskList.Count; i++)
            {
                TaskEvent.EventOnUseMine.Trigger(tempTaskList[i]);
            }
            TaskEvent.EventOnUseMine.Trigger(MineralID);

            Client.Ins.SaveLocalGameData();
        }

        //Reward cutting finish
        private void DisReward()
        {
            // Builds the list of reward tokens behind the reward tip. A non-empty stored list is
            // copied without its zero entries, which are rewards already paid out; an empty list
            // means a fresh roll.
            ObservableList<int>
                gridItemsId = new ObservableList<int>(ObserveType.Main_MineralDep);

            if (Client.Ins.MineralDep.MineralDepInfo[MineralID].RewardItemID.Count > 0)
            {
                for (int i = 0; i < Client.Ins.MineralDep.MineralDepInfo[MineralID].RewardItemID.Count; i++)
                {
                    if (Client.Ins.MineralDep.MineralDepInfo[MineralID].RewardItemID[i] != 0)
                    {
                        gridItemsId.Add(Client.Ins.MineralDep.MineralDepInfo[MineralID].RewardItemID[i]);
                    }
                }
            }
            else
            {
                // A fresh roll moves the deposit to Reward before anything else.
                Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralDepState = MineralDepState.Reward;
                List<MineralDepData> tempList;
                Client.Ins.MineralDep.MineralDepData.TryGetValue(MineralID, out tempList);
                int MineralLevel = Client.Ins.MineralDep.MineralDepInfo[MineralID].NowMineralLevel(MineralID);

                List<int> TypeList = new List<int>();
                List<int> MineTokenIDList = new List<int>();
                List<int> MinInt = new List<int>();
                List<int> MaxInt = new List<int>();
                int ExtraReward = -1,ExtraMin = -1,ExtraMax = -1;

                // Every row at the current mineral level overwrites the lists, so the last
                // matching row wins; extra reward fields are only read when this is the last chop.
                for (int i = 0; i < tempList.Count; i++)
                {
                    if (tempList[i].MineralLevel == MineralLevel)
                    {
                        TypeList = tempList[i].Reward;
                        MaxInt = tempList[i].NumMax;
                        MinInt = tempList[i].NumMin;
                        if (IsLastCut())
                        {
                            ExtraReward = tempList[i].ExtraReward;
                            ExtraMin = tempList[i].ExtraMin;
                            ExtraMax = tempList[i].ExtraMax;
                        }
                    }
                }
    
                // With no matching reward row the method logs and returns before storing anything
                // or opening a tip; the extra-reward check below returns the same way.
                if(TypeList.Count<=0)
                {
                    Debug.LogError("获取普通奖励库出错！");
                    return;
                }
                // Until guide 17 has started or ended, deposit 0 gets the single fixed token
                // 810101 instead of a random roll; other deposits roll normally.
                if (!Client.Ins.Guide.Guide17.IsActive && !Client.Ins.Guide.Guide17.IsEnd)
                {
                    if (MineralID == 0) gridItemsId.Add(810101);
                    else for (int i = 0; i < TypeList.Count; i++)
                    {
                        // Next's upper bound is exclusive, so adding 1 makes NumMax reachable: min
                        // 2 and max 4 give 2, 3 or 4 as the count handed to GetChopRewards.
                        int Num = new System.Random().Next(MinInt[i], MaxInt[i]+1);
                        foreach (var Token in Client.Ins.Reward.GetChopRewards(Num, TypeList[i]))
                        {  
                            gridItemsId.Add(Token);
                        }
                    }
                }
                else for (int i = 0; i < TypeList.Count; i++)
                {
                    int Num = new System.Random().Next(MinInt[i], MaxInt[i]+1);
                    foreach (var Token in Client.Ins.Reward.GetChopRewards(Num, TypeList[i]))
                    {  
                        gridItemsId.Add(Token);
                    }
                }
                if (IsLastCut())
                {
                    if(ExtraReward < 0)
                    {
                        Debug.LogError("获取额外奖励库出错！");
                        return;
                    }
                    int Num = new System.Random().Next(ExtraMin, ExtraMax+1);
                    foreach (var Token in Client.Ins.Reward.GetChopRewards(Num, ExtraReward))
                    {  
                        gridItemsId.Add(Token);
                    }
                }
            }

            // Clearing the old list before the swap loses nothing, because its non-zero tokens
            // were already copied into gridItemsId.
            Client.Ins.MineralDep.MineralDepInfo[MineralID].RewardItemID.Clear();
            Client.Ins.MineralDep.MineralDepInfo[MineralID].RewardItemID = gridItemsId;
            // The tip shows one randomly chosen token, and clicking it goes back to
            // ClickMineralDep, which in Reward state calls GetRewards.
            int id = Utility.GetRandomElementFromArray(gridItemsId);
            mHUDDisplay.InitRewardTips(this.gameObject.transform, GetMaxGrid(), id, 0, ClickMineralDep);
        }

        //get chop reward
        private void GetRewards()
        {
            // Pays out as many rewards as there are empty grids; zero entries are rewards already
            // handed out and are not counted.
            int[] rewardArrays = Client.Ins.MineralDep.MineralDepInfo[MineralID].RewardItemID.ToArray();     //砍伐矿奖励掉落ID序列
            int count = 0;
            for (int i = 0; i < rewardArrays.Length; i++)
            {
                if (rewardArrays[i] != 0)
                {
                    count++;
                }
            }

            int hasEmptyGridCount = Singleton<GameManager>.Ins.EmptyGrids.Count;               //现有的空方格数量

            // With no empty grid the tip turns to its warning colour, a message is shown and
            // nothing is paid.
            if (hasEmptyGridCount <= 0)  // 3.当前并没有空方格 ， 
            {
                if (mHUDDisplay.rewardTips != null)
                {
                    mHUDDisplay.rewardTips.SetTipColor(true);
                }
                CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
            }
            else if (hasEmptyGridCount < count) // 1.当前空方格数量小于奖励掉落数
            {
                if (mHUDDisplay.rewardTips != null)
                {
                    mHUDDisplay.rewardTips.SetTipColor(true);
                }
                CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
                
                int currentIndex = 0;
                // Each pass takes the first remaining non-zero token, spawns its item and zeroes
                // it both in the local copy and in the stored list. Example: 5 rewards and 2 empty
                // grids spawns the first two, leaves count at 3 and rebuilds the tip from the
                // three left.
                for (int i = 0; i < hasEmptyGridCount; i++)
                {
                    // A non-zero entry always exists here because fewer passes run than there are
                    // rewards left.
                    for (int j = 0; j < rewardArrays.Length; j++)
                    {
                        if (rewardArrays[j] != 0)
                        {
                            currentIndex = j;
                            break;
                        }
                    }
                    
                    int currentId = rewardArrays[currentIndex];     //当前掉落ID  
                    // Tokens are mapped by TokenChangeType before the item data lookup, and each
                    // new item starts at this deposit's position.
                    currentId = Client.Ins.MergeForest.TokenChangeType(currentId);
                    MergeForestItemData itemData = Client.Ins.MergeForest.GetItemDataFromIdMap(currentId);
                    Singleton<GameManager>.Ins.CreateNewItem(itemData.itemType, itemData.level,
                        Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(itemData.itemType, itemData.level), this.transform.position, true);
                    Client.Ins.MineralDep.MineralDepInfo[MineralID].RewardItemID[currentIndex] = 0;
                    rewardArrays[currentIndex] = 0;
                    count--;
                }

                // DisReward sees a non-empty stored list and rebuilds the tip from the remaining
                // tokens without rolling again.
                DisReward();
            }
            else if (hasEmptyGridCount >= count) 
            {
                for (int i = 0; i < rewardArrays.Length; i++)
                {
                    int currentId = rewardArrays[i];     //当前掉落ID  
                    if (currentId != 0)
                    {
                        currentId = Client.Ins.MergeForest.TokenChangeType(currentId);
                        MergeForestItemData itemData = Client.Ins.MergeForest.GetItemDataFromIdMap(currentId);

                        Singleton<GameManager>.Ins.CreateNewItem(itemData.itemType, itemData.level,
                            Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(itemData.itemType,
                                itemData.level), this.transform.position, true);
                        
                        Client.Ins.MineralDep.MineralDepInfo[MineralID].RewardItemID[i] = 0;
                    }
                }

                // Everything was paid, so the finish below runs.
                count = 0;
                
                // The first full payout from deposit 0 before guide 17 queues guide 16 in the
                // dialog queue.
                if (!Client.Ins.Guide.Guide17.IsActive && !Client.Ins.Guide.Guide17.IsEnd)
                {
                    if (MineralID == 0)
                    {
                        Client.Ins.DialogQueue.Enqueue(() =>
                        {
                            Client.Ins.Guide.JudgeIsGuiding(16);
                        }, DialogType.Guide);
                    }
                }
            }

            // Also reached when no grid is empty but no unpaid rewards remain.
            if (count <= 0)
            {
                OverGetReward();
            }
        }

        //get reward done after animation
        private void OverGetReward()
        {
            // Ends a payout: the reward tip goes away, and after the last chop the deposit goes
            // back to UnLock with CutTimes reset and one more star, capped at 3; otherwise it
            // returns to Mining for the next chop. Example: star level 2 becomes 3 and
            // LevelStarState fills all three stars.
            mHUDDisplay.DespawnRewardTips();
            if (IsLastCut())
            {
                Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralDepState = MineralDepState.UnLock;
                Client.Ins.MineralDep.MineralDepInfo[MineralID].CutTimes = 0;
                
                Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralStarLevel += 1;
                if (Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralStarLevel >= 3)
                {
                    Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralStarLevel = 3;
                }

                LevelStarState(Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralStarLevel);
                InitStarAndTipState();
                LockMineral.SetActive(true);
                UnLockMineral.SetActive(false);
            }
            else
            {
                Client.Ins.MineralDep.MineralDepInfo[MineralID].MineralDepState = MineralDepState.Mining;
            }
            // The empty list makes the next DisReward roll fresh rewards.
            Client.Ins.MineralDep.MineralDepInfo[MineralID].RewardItemID.Clear();
        }

        /// <summary>
        /// True once CutTimes reaches the total cut count or passes it: 5 of 5 and 6 of 5 both
        /// count as the last cut.
        /// </summary>
        private bool IsLastCut()
        {
            int allCount = Client.Ins.MineralDep.MineralDepInfo[MineralID].GetAllCutCount(MineralID);
            int cutTimes = Client.Ins.MineralDep.MineralDepInfo[MineralID].CutTimes;
            int NowCount = allCount - cutTimes;
            if (NowCount <= 0) return true;
            return false;
        }

        /// <summary>
        /// Only acts during guide big step 15: closes the black mask and any UI tip, then advances
        /// and rechecks guide 16.
        /// </summary>
        private void GuideNext()
        {
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 15)
            {
                if (BlackTipMask.Ins)
                {
                    BlackTipMask.Ins.CloseDialog();
                }

                if (TipsManager.Ins)
                {
                    TipsManager.Ins.DespawnUITip();
                }

                Client.Ins.Guide.Guide16.UpStep();
                Client.Ins.Guide.Guide16.CheckGuide();
            }
        }

        /// <summary>
        /// Applies a fast worker dropped on this deposit. args[0] is the deposit ID and args[1] the
        /// goods; only a FastWorkMan with time left is used, and only one at a time. The cut end
        /// time, without the VideoTimes reduction, is compared with the worker's time to choose a
        /// partial or full repair.
        /// </summary>
        public void FastWorkerRepairMineral(ClientEvent clientEvent, object[] args)
        {
            int mineralID = (int) args[0];
            if (mineralID != MineralID)
                return;
            long workerTime = 0;
            BaseGoods worker = (BaseGoods) args[1];
            if (worker is FastWorkMan)
            {
                FastWorkMan fastworkman = worker as FastWorkMan;
                workerTime = fastworkman.GetAllTimes();
            }

            if (workerTime == 0) { return; }
            if (_fastWorkerTemp != null) { return; }
            // The build tip is removed for any event that passes the guards, before the state is
            // checked.
            mHUDDisplay.DespawnBuildTips();
            long temp = Client.Ins.MineralDep.MineralDepInfo[mineralID].MineralCutEndTime(mineralID);
            switch (Client.Ins.MineralDep.MineralDepInfo[mineralID].MineralDepState)
            {
                case MineralDepState.UnLock:
                    // Partial help before a repair has started: after the fast worker leaves,
                    // RemineTime drops by the worker's time, the cut time is cleared and the
                    // deposit stays UnLock with its tip shown again.
                    if (workerTime < temp - Utility.Ins.ServerTime)
                    {
                        SetFXWorkingState(true, true);
                        RepairAndCutAction(mineralID, MineralDepState.Repair);
                        Tips.SetActive(false);
                        UseFastWorkMan(worker.item.gameItemInfo.UID, (temp - Utility.Ins.ServerTime), 2, worker.item, () =>
                        {
                            SetFXWorkingState(false, true);
                            StopMineralAction(mineralID);
                            Tips.SetActive(true);
                            Client.Ins.MineralDep.MineralDepInfo.TryGetValue(mineralID, out var mineralDep);
                            if (mineralDep != null)
                            {
                                mineralDep.RemineTime -= workerTime;
                            }

                            Client.Ins.MineralDep.MineralDepInfo[mineralID].MineralCutTime = 0;
                            // Clearing this entry lifts the IsSelectMineral guard that blocks
                            // every ClickMineralDep call.
                            Singleton<GameManager>.Ins.IsSelectMineral[mineralID] = 0;
                            // The worker's HP tip is refreshed with its remaining AllTimes divided
                            // by 3600, after ReduceTime has taken its share.
                            var time = (float)worker.item.goods.goodsInfo.AllTimes / 3600;
                            worker.item.mHUDDisplay.InitFastHPTips(worker.item.transform, worker.item._spriteRenderer.sortingOrder, time); 
                        });
                    }
                    else
                    {
                        // The worker's time covers the rest, so its completion runs the normal
                        // repair finish and returns a repair worker if one is out.
                        SetFXWorkingState(true, true);
                        RepairAndCutAction(mineralID, MineralDepState.Repair);
                        Tips.SetActive(false);
                        UseFastWorkMan(worker.item.gameItemInfo.UID, (temp - Utility.Ins.ServerTime), 2, worker.item, () =>
                        {
                            SetFXWorkingState(false, true);
                            StopMineralAction(mineralID);
                            Tips.SetActive(true);
                            RepairFinishCallBack(mineralID);
                            Singleton<GameManager>.Ins.IsSelectMineral[mineralID] = 0;
                            var time = (float)worker.item.goods.goodsInfo.AllTimes / 3600;
                            worker.item.mHUDDisplay.InitFastHPTips(worker.item.transform, worker.item._spriteRenderer.sortingOrder, time); 
                            if (_worker == null)
                            {
                                return;
                            }

                            _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingLayerName = "Cloud";
                            _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = 20000; //系统层
                            _worker.WorkDone(_worker);
                            _worker = null;
                        });
                    }

                    break;
                case MineralDepState.Repair:
                    // During a repair with too little worker time, the cut time is reduced and
                    // RepairTime restarts the countdown; the fast worker's own animation uses a 0
                    // delay.
                    if (workerTime < temp - Utility.Ins.ServerTime)
                    {
                        Client.Ins.MineralDep.MineralDepInfo.TryGetValue(mineralID, out var mineralInfo);
                        mineralInfo.MineralCutTime -= workerTime;
                        RepairTime(false);
                        UseFastWorkMan(worker.item.gameItemInfo.UID, (temp - Utility.Ins.ServerTime), 0, worker.item, () =>
                        {
                            Singleton<GameManager>.Ins.IsSelectMineral[mineralID] = 0; 
                            var time = (float)worker.item.goods.goodsInfo.AllTimes / 3600;
                            worker.item.mHUDDisplay.InitFastHPTips(worker.item.transform, worker.item._spriteRenderer.sortingOrder, time);
                        });
                    }
                    else
                    {
                        // Enough time to finish: the regular repair worker and its countdown are
                        // removed first so the fast worker's completion is the only finish.
                        if (_worker != null)
                        {
                            _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingLayerName = "Cloud";
                            _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder =
                                20000;
                            _worker.WorkDone(_worker);
                            _worker = null;
                        }
                        mHUDDisplay.DespawnTimeLeftTips();
                        SetFXWorkingState(true, true);
                        UseFastWorkMan(worker.item.gameItemInfo.UID, (temp - Utility.Ins.ServerTime), 2,
                            worker.item, () =>
                            {
                                SetFXWorkingState(false, true);
                                StopMineralAction(mineralID);
                                RepairFinishCallBack(mineralID);
                                Singleton<GameManager>.Ins.IsSelectMineral[mineralID] = 0;
                                var time =
                                    (float)worker.item.goods.goodsInfo.AllTimes / 3600;
                                worker.item.mHUDDisplay.InitFastHPTips(worker.item.transform,
                                    worker.item._spriteRenderer.sortingOrder, time);
                                if (_worker == null)
                                {
                                    return;
                                }

                                _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>()
                                    .sortingLayerName = "Cloud";
                                _worker.WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>()
                                    .sortingOrder = 20000; //系统层
                                _worker.WorkDone(_worker);
                                _worker = null;
                            });
                    }

                    break;
            }
        }

        /// <summary>
        /// Only an ItemHuman is used; for anything else nothing happens and cb is never called. The
        /// item is hidden, its old grid marked as fast building, and a temporary worker stands one
        /// unit right and down from the deposit until intervaltime has passed.
        /// </summary>
        private void UseFastWorkMan(int uid, long time, float intervaltime = 2f, Item worker = null,
            System.Action cb = null)
        {
            var fasterWorker = worker as ItemHuman;
            if (fasterWorker != null)
            {
                fasterWorker.oldGridItem.IsFastBuilding = true;
                fasterWorker._spriteRenderer.gameObject.SetActive(false);
                fasterWorker.HumanSpineRenderer.gameObject.SetActive(false);
                fasterWorker.Spine.gameObject.SetActive(false);
                fasterWorker.goods.GetComponent<FastWorkMan>().FX_FastWorker.SetActive(false);
                fasterWorker.SetSelectedImg(false);
                fasterWorker.mHUDDisplay.DespawnFastHPTips();
                fasterWorker.mHUDDisplay.DespawnFastWorkerTips();
                var curPos = this.transform.position;
                Vector3 workerPosition = new Vector3(curPos.x + 1, curPos.y - 1, curPos.z);
                _fastWorkerTemp = Client.Ins.Worker.EmployFastWorker(workerPosition, this.transform,
                    fasterWorker._spriteRenderer.sortingOrder);
                MoveAnimation(() =>
                {
                    // After the delay the temporary worker goes away and the item's AllTimes is
                    // charged through ReduceTime, the leftover going into TargetLeftTime.
                    _fastWorkerTemp?.FastWorkDone();
                    _fastWorkerTemp = null;
                    worker.goods.goodsInfo.IsBuilding = true;
                    worker.goods.goodsInfo.TargetLeftTime = ReduceTime(time, worker);
                    fasterWorker._spriteRenderer.gameObject.SetActive(false);
                    fasterWorker.HumanSpineRenderer.gameObject.SetActive(true);
                    // A worker with no time left is removed from the build maps and replaced by a
                    // new item made from data 160101 at its position, then its grid and own data
                    // are cleared and it is despawned.
                    if (worker.goods.goodsInfo.AllTimes <= 0)
                    {
                        Client.Ins.Build.RemoveFormMaps(worker.gameItemInfo.UID);
                        var fw = Client.Ins.MergeForest.GetItemDataFromIdMap(160101);
                        Singleton<GameManager>.Ins.CreateNewItem(fw.itemType, fw.level
                            , Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(fw.itemType, fw.level, worker.gameItemInfo.CurrentGridItem),
                            worker.gameObject.transform.position);


                        fasterWorker.Spine.gameObject.SetActive(true);
                        fasterWorker.goods.GetComponent<FastWorkMan>().FX_FastWorker.SetActive(true);
                        worker.gameItemInfo.CurrentGridItem.ClearData();
                        worker.ClearSelfData();
                        worker.DespawnItem();
                    }
                    else
                    {
                        // Otherwise it returns to its old grid with its spine and FX visible
                        // again.
                        worker.goods.goodsInfo.IsBuilding = false;
                        fasterWorker.Spine.gameObject.SetActive(true);
                        fasterWorker.goods.GetComponent<FastWorkMan>().FX_FastWorker.SetActive(true);
                        fasterWorker.BackToOldPos();
                        fasterWorker.ChangeSortingLayer();
                    }
                    // cb runs after either outcome.
                    cb?.Invoke();
                }, intervaltime);
            }
        }

        /// <summary>
        /// Runs callBack after intervaltime seconds through a coroutine on this component; if the
        /// object is deactivated first, the callback never runs.
        /// </summary>
        private void MoveAnimation(System.Action callBack, float intervaltime)
        {
            StartCoroutine(StartWork(callBack, intervaltime));
        }

        IEnumerator StartWork(System.Action action, float time)
        {
            yield return new WaitForSeconds(time);
            action?.Invoke();
        }

        /// <summary>
        /// Charges time against the worker's AllTimes and returns what the worker could not cover.
        /// Example: time 500 with AllTimes 300 sets AllTimes to 0 and returns 200; time 200 with
        /// AllTimes 300 leaves 100 and returns 0. Equal values take the second branch and leave 0,
        /// which makes the caller remove the worker.
        /// </summary>
        private long ReduceTime(long time, Item worker)
        {
            if (time <= 0) { return 0; }
            if (time > worker.goods.goodsInfo.AllTimes)
            {
                long leftTime = time - worker.goods.goodsInfo.AllTimes;
                worker.goods.goodsInfo.AllTimes = 0;
                return leftTime;
            }
            else
            {
                worker.goods.goodsInfo.AllTimes -= time;
                return 0;
            }
        }
    }
}
