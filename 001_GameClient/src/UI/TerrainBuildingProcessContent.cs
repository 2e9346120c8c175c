/*
 * Drives the processing panel of a building dialog: a left list of qualifying buildings, a bottom
 * strip of ground items that can be fed in, queue slots, a countdown and a tray of finished goods.
 * Init builds the building list and the ground-item table once; selecting a building re-reads its
 * end time and redraws its slots. AddMaterial moves one ground item into the selected building's
 * ProcessInfos entry and despawns it. Update counts down to endTime every frame and re-reads time,
 * slots and tray when it passes, and OnBtnCollect credits the tray to the bag and clears the
 * shared CollectID list.
 */
using DG.Tweening;
using FX;
using Game;
using GameClient;
using Com.TheFallenGames.OSA.Core;
using OSA;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class TerrainBuildingProcessContent : MonoBehaviour
    {
        //建筑列表
        public Transform trLeftContent;
        public ScrollRect leftScroll;
        public Sprite[] BuildSprites;
        //地面物品
        public Transform trBottomContent;
        public Transform trLeft;
        public Transform trRight;

        //内容
        public Transform trProcessContent;

        //可添加的道具
        public SimpleScroller materialScroller;
        //完成道具
        public Transform trItems;
        //加工收集物品
        public Transform trCollectItems;

        //加工时间
        public Text txtTime;

        //加工图片
        public Image imgProcessingIcon;
        /// <summary>
        /// Checked by the SelectBuildingID setter, which returns without any change while it is
        /// true.
        /// </summary>
        private bool _isMoveing = false;

        public GameObject ObjGuideBtn4;
        public GameObject ObjGuideBtn5;


        #region 动效

        [Header("动效")] public GameObject EffectFather;
        public GameObject obj_EffectFlyItem;
        public Transform EffTarget;

        /// <summary>
        /// Pulse on EffTarget; each arriving fly effect kills and restarts it, so only one pulse
        /// runs at a time.
        /// </summary>
        public Sequence TargetAnim;

        public Animation AMachining;
        public GameObject ObjAnim;

        #endregion

        /// <summary>
        /// 有效建筑列表
        /// </summary>
        private List<int> activeBuilding = new List<int>();

        /// <summary>
        /// Building IDs start at 1; ID n maps to left-list child n - 1 and to entry n - 1 of the
        /// scroll tables.
        /// </summary>
        private int _selectBuildingID = 1;

        public int SelectBuildingID
        {
            get { return _selectBuildingID; }
            set
            {
                if (_isMoveing)
                {
                    return;
                }
                int count = activeBuilding.Count;
                for (int i = 0; i < trLeftContent.childCount; i++)
                {
                    // Marks only the child at index value - 1 as selected and clears the rest.
                    trLeftContent.GetChild(i).GetComponent<TerrainBuildingProcessBuildItem>().Select = i == value - 1;
                }
                _selectBuildingID = value;
                
                _isMoveing = true;
                // count picks the table by how many buildings qualify and value - 1 picks the
                // entry, so value runs from 1 to count; e.g. three buildings and ID 2 give 1.8f.
                var targetY = scrollValueData[count][value - 1];
                // With exactly two buildings the entry is a local Y for the content transform (ID
                // 2 gives -291) and is tweened directly; other counts tween the scroll rect's
                // vertical normalized position.
                if (count != 2)
                {
                    DOTween.To(() => leftScroll.verticalNormalizedPosition, x => leftScroll.verticalNormalizedPosition = x, targetY, 0.5f).SetEase(Ease.InOutQuint);
                }
                else
                {
                    trLeftContent.DOLocalMoveY(targetY,0.5f).SetEase(Ease.InOutQuint);
                }
                
                _isMoveing = false;
                
                // Re-reads the new building's end time, redraws its slots and runs one Update pass
                // so the timer and machining animation match at once instead of on the next frame.
                RefreshTimeData();
                RefreshAllProcess();
                Update();
            }
        }
        

        /// <summary>
        /// VIP levels that unlock the fourth and fifth queue slots; CheckProcessCanUse and the lock
        /// labels in RefreshProcess both read them.
        /// </summary>
        private int unlock4 = 5;
        private int unlock5 = 7;

        private int vipLevel {
            get
            { return (int)(Client.Ins.Player.Me.VipLevel.Level); }
        }

        /// <summary>
        /// 加工数据，建筑ID-物品IDs
        /// </summary>
        private Dictionary<int, List<Item>> _currentItemData = new Dictionary<int, List<Item>>();

        /// <summary>
        /// Scroll targets keyed by the number of qualifying buildings; each array has one entry per
        /// building in list order.
        /// </summary>
        private Dictionary<int, float[]> scrollValueData = new Dictionary<int, float[]>()
        {
            
            {1,new float[]{1}},
            {2,new float[]{-574, -291}},
            {3,new float[]{31.6f,1.8f,-27.5f}},
            {4,new float[]{1.94f,0.98f,0,-0.91f }}
        };

        /// <summary>
        /// 已收集的物品
        /// </summary>
        private Dictionary<int, int> _collectItems = new Dictionary<int, int>();

        /// <summary>
        /// Null when the selected building has no ProcessInfos entry; Update treats that as idle.
        /// </summary>
        TerrainBuildingProcessInfo curInfo
        {
            get
            {
                if (!Client.Ins.TerrainBuilding.ProcessInfos.ContainsKey(SelectBuildingID))
                    return null;

                return Client.Ins.TerrainBuilding.ProcessInfos[SelectBuildingID];
            }
        }

        /// <summary>
        /// 剩余加工时间 <0无法可加工
        /// </summary>
        private long endTime = 0;

        /// <summary>
        /// Set at the end of Init; makes Init run once and lets OnEnable refresh only after the
        /// first Init.
        /// </summary>
        bool isInited = false;

        /// <summary>
        /// Unlike Init, it does not rebuild the building list or the ground-item table; it only
        /// updates time, bag counts, the collect tray and the slots.
        /// </summary>
        public void Refresh()
        {
            RefreshTimeData();

            RefreshItems();//地面掉落资源

            RefreshAllCollectItems();

            RefreshAllProcess();//加工中加工的内容
        }

        void OnEnable()
        {
            if (isInited)
                RefreshItems();
        }

        public void Init()
        {
            if (isInited)
                return;

            RefreshTimeData();

            InitLeft();
            InitBottom();
            RefreshItems();

            RefreshAllCollectItems();//加工完成的物品

            RefreshAllProcess();//加工中加工的内容

            isInited = true;
        }

        /// <summary>
        /// key is a ground-item ID from _currentItemData; returns false with nothing changed when
        /// no such item is left or the queue is full.
        /// </summary>
        public bool AddMaterial(int key)
        {
            if (!_currentItemData.ContainsKey(key))
                return false;

            //判断是否可加工
            if (!CheckProcessCanUse())
                return false;

            //保存加工信息
            var infoDict = Client.Ins.TerrainBuilding.ProcessInfos;
            TerrainBuildingProcessInfo info;
            // The first material for a building creates its entry and stamps StartProcessTime with
            // the current time; later ones are appended to the same ProcessID list.
            if (!infoDict.ContainsKey(SelectBuildingID))
            {
                //第一次添加加工数据
                info = new TerrainBuildingProcessInfo();
                info.BuildingID = SelectBuildingID;
                info.ProcessID = new List<int>();

                info.StartProcessTime = DateTimeExt.ToTimeStamp(DateTime.Now);

                infoDict.Add(SelectBuildingID, info);
            }
            else
            {
                info = infoDict[SelectBuildingID];
            }

            // Appended at the end, so ProcessID[0] stays the item shown in the processing icon.
            info.ProcessID.Add(key);

            RefreshAllProcess();

            //Destroy
            List<Item> items = _currentItemData[key];
            // Consumes one ground item of this ID: clears its grid and own data, despawns it and
            // drops it from the list, removing the key once none remain.
            Item item = items[0];
            item.ClearGridData();
            item.ClearSelfData();
            item.DespawnItem();

            items.RemoveAt(0);

            if (items.Count == 0)
            {
                _currentItemData.Remove(key);
            }

            // Rebuilds the bottom strip as (item ID, remaining count) pairs, e.g. two items of ID
            // 5 left give (5, 2).
            List<Vector2Int> dates = new List<Vector2Int>();
            foreach (var pair in _currentItemData)
            {
                dates.Add(new Vector2Int(pair.Key, pair.Value.Count));
            }
            //刷新底部
            materialScroller.SetDatas(dates);

            //刷新加工时间+提示
            RefreshTimeData();

            Client.Ins.Guide.Guide29.NextGuide((int)Guide29.EGuideProcess.FourthClickProcessButton);
            return true;
        }

        /// <summary>
        /// A building with no entry yet can take a material. Otherwise the limit is 3, plus one at
        /// VIP unlock4 (5) and one more at unlock5 (7); e.g. VIP 6 allows 4, so a fifth material is
        /// refused.
        /// </summary>
        bool CheckProcessCanUse()
        {
            var infoDict = Client.Ins.TerrainBuilding.ProcessInfos;
            if (!infoDict.ContainsKey(SelectBuildingID))
                return true;

            int maxItemCount = 3;

            if (vipLevel >= unlock4)
            {
                maxItemCount++;
            }

            if (vipLevel >= unlock5)
            {
                maxItemCount++;
            }

            var info = infoDict[SelectBuildingID];

            return info.ProcessID.Count < maxItemCount;
        }

        /// <summary>
        /// 初始化左侧建筑列表
        /// </summary>
        void InitLeft()
        {
            // Shows one list cell per building with at least three stars and state HaveNPC,
            // records its ID in activeBuilding and takes its sprite from BuildSprites[id - 1].
            ObservableDictionary<int, TerrainBuildingInfo> dict = Client.Ins.TerrainBuilding.TerrainBuildingInfoDict;
            //关闭所有
            for (int i = 0; i < trLeftContent.childCount; i++)
                trLeftContent.GetChild(i).gameObject.SetActive(false);

            int activeCount = 0;

            foreach (var pair in dict)
            {
                if (pair.Value.Star >= 3 && pair.Value.BuildingState == TerrainBuildingState.HaveNPC)
                {
                    int id = pair.Key;
                    activeBuilding.Add(id);
                    // activeCount advances for every dictionary entry, not only qualifying ones,
                    // so the cell used is the building's position in the dictionary's enumeration.
                    var child = trLeftContent.GetChild(activeCount);
                    child.gameObject.SetActive(true);
                    child.GetComponent<TerrainBuildingProcessBuildItem>().UpdateCell(id, BuildSprites[id - 1]);
                }
                //同一个界面走完要保持这个数值，否则出现BUG
                activeCount++;
            }
            // Starts on the building the dialog was opened for; this goes through the setter, so
            // it also scrolls and refreshes, and it needs activeBuilding filled above.
            SelectBuildingID = TerrainBuildingProcessingDialog.Ins.enterBuildingID;
        }

        /// <summary>
        /// 初始化底部
        /// </summary>
        void InitBottom()
        {
            // Pushes the grouped ground items to the bottom scroller as (item ID, count) pairs.
            System.Action SetDate = () =>
            {
                List<Vector2Int> dates = new List<Vector2Int>();
                foreach (var pair in _currentItemData)
                {
                    dates.Add(new Vector2Int(pair.Key, pair.Value.Count));
                }
                //刷新底部
                materialScroller.SetDatas(dates);
            };

            // Starts from empty each time so items are not grouped twice.
            trBottomContent.DestroyAllChildren();

            _currentItemData.Clear();

            ObjAnim.SetActive(false);

            // While the processing guide is active the strip cannot be dragged and holds only one
            // item of ID 830101 spawned for the guide; when the spawn succeeds the ground scan
            // below is skipped.
            if (Client.Ins.Guide.Guide29.IsStayGuide())
            {
                materialScroller.Parameters.DragEnabled = false;
                var item = GameManager.Ins.SpawnItemForGMConsole(830101);
                if (item != null)
                {
                    Debug.LogError("产生对象失败");
                    // Enables its colliders, marks it as in the grid and puts it back at its
                    // stored old position.
                    item.gridCollider.enabled = true;
                    item.gridBoxCollider.enabled = true;
                    item.isInGrid = true;
                    item.transform.position = item.gameItemInfo.OldPosition;
                    if (_currentItemData.ContainsKey(830101))
                    {
                        _currentItemData[830101].Add(item);
                    }
                    else
                    {
                        _currentItemData.Add(830101, new List<Item>() { item });
                    }

                    SetDate();
                    return;
                }

            }
            //遍历地面数据
            foreach (var pair in Client.Ins.MergeForest.GameItemInfoDict)
            {
                GameItemInfo info = pair.Value;
                // Only grid cells holding goods count; the goods must be non-buildable or already
                // built, have an entry in ProcessDatas and sit in a cell that is not blocked.
                if (info.CurrentGridItem != null && info.CurrentGridItem.gridInfo.CurrentItem != null &&
                    info.CurrentGridItem.gridInfo.CurrentItem.goods != null)
                {
                    var goods = info.CurrentGridItem.gridInfo.CurrentItem.goods;
                    if (!goods.isBuildable || goods.goodsInfo.IsBuildFinish)
                    {
                        if (Client.Ins.TerrainBuilding.ProcessDatas.ContainsKey(info.ID) &&
                                   !info.CurrentGridItem.IsBlock)
                        {
                            var item = info.CurrentGridItem.gridInfo.CurrentItem;

                            // Items are grouped by ID, so several of the same kind become one
                            // bottom entry with a count.
                            if (_currentItemData.ContainsKey(info.ID))
                            {
                                _currentItemData[info.ID].Add(item);
                            }
                            else
                            {
                                _currentItemData.Add(info.ID, new List<Item>() { item });
                            }
                        }
                    }
                }
            }
            
            SetDate();

        }

        /// <summary>
        /// 刷新底部道具列表
        /// </summary>
        void RefreshItems()
        {
            //增加道具 -地面下方的道具购买

            int num = 18;

            // Child i shows bag item ID 18 + i, e.g. the third child shows ID 20.
            for (int i = 0; i < trItems.childCount; i++)
            {
                var item = trItems.GetChild(i);
                RefreshItem(item, num + i);
            }
        }

        /// <summary>
        /// 刷新加工收集
        /// </summary>
        void RefreshAllCollectItems()
        {
            // CollectID holds one entry per finished unit; counting turns e.g. [7, 7, 9] into 7
            // with 2 and 9 with 1.
            _collectItems.Clear();
            foreach (int info in Client.Ins.TerrainBuilding.CollectID)
            {
                if (_collectItems.ContainsKey(info))
                {
                    _collectItems[info]++;
                }
                else
                {
                    _collectItems.Add(info, 1);
                }
            }

            //先关闭
            for (int i = 0; i < trCollectItems.childCount; i++)
            {
                trCollectItems.GetChild(i).gameObject.SetActive(false);
            }
            // Cells fill from index 0 in dictionary order, so the active cells are the first ones;
            // FlyAnim relies on this.
            int index = 0;
            foreach (var pair in _collectItems)
            {
                var cell = trCollectItems.GetChild(index);
                cell.gameObject.SetActive(true);
                RefreshCollectItem(cell, pair.Key, pair.Value);

                index++;
            }

        }

        /// <summary>
        /// 刷新加工
        /// </summary>
        void RefreshAllProcess()
        {
            // A missing entry leaves processInfo null, which hides the icon and shows every
            // unlocked slot as empty.
            TerrainBuildingProcessInfo processInfo = null;
            Client.Ins.TerrainBuilding.ProcessInfos.TryGetValue(SelectBuildingID, out processInfo);

            //左侧造船厂的图标
            if (processInfo != null && processInfo.ProcessID.Count > 0)
            {
                imgProcessingIcon.gameObject.SetActive(true);
                imgProcessingIcon.sprite = Utility.Ins.GetSpriteByID(processInfo.ProcessID[0]);
                imgProcessingIcon.rectTransform.sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(imgProcessingIcon.sprite, 100 * Vector2.one);

            }
            else
            {
                imgProcessingIcon.gameObject.SetActive(false);
            }

            // Each queue slot child gets its index; RefreshProcess maps slot i to ProcessID[i +
            // 1].
            for (int i = 0; i < trProcessContent.childCount; i++)
            {
                var child = trProcessContent.GetChild(i);
                RefreshProcess(child, i, processInfo);
            }
        }

        /// <summary>
        /// Runs every frame and is also called directly by the SelectBuildingID setter.
        /// </summary>
        void Update()
        {
            // Busy state: a selected building with a positive end time plays the machining
            // animation, shows ObjAnim and counts the time down.
            if (curInfo != null && endTime > 0)
            {
                if (!AMachining.isPlaying)
                {
                    AMachining.enabled = true;
                    AMachining.Play();
                }

                if (!ObjAnim.activeSelf)
                {
                    ObjAnim.SetActive(true);
                }

                long nowTimeStamp = DateTimeExt.ToTimeStamp(DateTime.Now);
                
                long delayTimeMilSeconds = endTime - nowTimeStamp;
                
                txtTime.text = endTime >= 0 ? SUtility.Kit_Num_Total_Hours_Min_Sec_Auto(delayTimeMilSeconds,false) : "";
                
                // Once the time is reached, endTime is re-read from the module and the slots and
                // collect tray are redrawn; a non-positive result sends later frames to the idle
                // branch.
                if (nowTimeStamp >= endTime)
                {
                    RefreshTimeData();

                    RefreshAllProcess();
                    RefreshAllCollectItems();
                }
            }
            else
            {
                if (AMachining.isPlaying)
                {
                    // Resets the machining clip to its first frame: play, rewind to 0, sample that
                    // pose, then disable the state so it stays posed instead of running.
                    AnimationState animationState = AMachining["Machining"];
                    AMachining.Play("Machining");
                    animationState.time = 0.0f;
                    AMachining.Sample();
                    animationState.enabled = false;
                }
                if (ObjAnim.activeSelf)
                {
                    ObjAnim.SetActive(false);
                }
                
                txtTime.text = "";
            }
        }

        /// <summary>
        /// Also fires EventProcess so other listeners see the new time.
        /// </summary>
        void RefreshTimeData()
        {
            endTime = Client.Ins.TerrainBuilding.RefreshTimeData(SelectBuildingID);
            TerrainBuildingModule.EventProcess.Trigger();
        }

        /// <summary>
        /// Child 1 is the icon, fitted within 60 by 60, and child 2 the amount, cast to int and
        /// shown after an X.
        /// </summary>
        void RefreshItem(Transform item, int id)
        {
            var icon = item.GetChild(1).GetComponent<Image>();
            var num = item.GetChild(2).GetComponent<Text>();
            icon.sprite = TerrainBuildingProcessingDialog.Ins.GetItemSprite(id);
            icon.rectTransform.sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(icon.sprite, 60 * Vector2.one);
            var itemData = Client.Ins.Bag.AcquireItemInfo(id);
            num.text = "X" + ((int)itemData.Amount).ToString();
        }

        void RefreshCollectItem(Transform item, int id, int value)
        {
            var icon = item.GetChild(0).GetComponent<Image>();
            var num = item.GetChild(1).GetComponent<Text>();
            icon.sprite = TerrainBuildingProcessingDialog.Ins.GetItemSprite(id);
            icon.rectTransform.sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(icon.sprite, 60 * Vector2.one);
            num.text = $"x{value}";
        }
        /// <summary>
        /// Child 1 is the item view, 2 the empty view and 3 the lock; all are hidden first, then at
        /// most one is shown.
        /// </summary>
        void RefreshProcess(Transform item, int index, TerrainBuildingProcessInfo info)
        {
            Transform trItem = item.GetChild(1);
            Transform trEmpty = item.GetChild(2);
            Transform trLock = item.GetChild(3);

            trItem.gameObject.SetActive(false);
            trEmpty.gameObject.SetActive(false);
            trLock.gameObject.SetActive(false);

            var text = trLock.GetChild(1).GetComponent<Text>();
            // Slots 0 and 1 are never locked; slot 2 locks below VIP unlock4 and slot 3 below
            // unlock5. The label is set for every slot but only shows on locked ones.
            text.text = (index == 2) ? $"VIP{unlock4}" : $"VIP{unlock5}";

            //0,1默认开启
            if (index == 2)
            {
                trLock.gameObject.SetActive(vipLevel < unlock4);
            }
            if (index == 3)
            {
                trLock.gameObject.SetActive(vipLevel < unlock5);
            }

            if (trLock.gameObject.activeSelf)
                return;


            if (info == null)
            {
                trEmpty.gameObject.SetActive(true);
                return;
            }

            // Slot index shows ProcessID[index + 1], since entry 0 is in the icon: with three
            // entries, slots 0 and 1 show entries 1 and 2 and the rest stay empty.
            if (index < info.ProcessID.Count - 1)
            {
                //有物品
                trItem.gameObject.SetActive(true);
                var icon = trItem.GetChild(1).GetComponent<Image>();
                icon.sprite = Utility.Ins.GetSpriteByID(info.ProcessID[index + 1]);
                icon.rectTransform.sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(icon.sprite, 82 * Vector2.one);
            }
            else
            {
                trEmpty.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// During guide step FifthClickFriendlyButton the process finishes at once through
        /// FinishProcess with 0 and the guide advances; otherwise the speed-up dialog opens only
        /// while endTime is positive.
        /// </summary>
        public void BtnUpSpeed()
        {
            if (Client.Ins.Guide.Guide29.IsStayGuide((int)Guide29.EGuideProcess.FifthClickFriendlyButton))
            {
                Client.Ins.TerrainBuilding.FinishProcess(SelectBuildingID,0);
                Client.Ins.Guide.Guide29.NextGuide((int)Guide29.EGuideProcess.FifthClickFriendlyButton);
                return;
            }
            if (endTime > 0)
            {
                ProcessSpeedCampDialog.Show(endTime, SelectBuildingID);
            }
        }

        public void OnBtnCollect()
        {
            //刷新加工收集区域
            if (_collectItems.Count == 0) return;
            
            // FlyAnim runs first because it reads the active collect cells, which the refresh
            // below hides.
            FlyAnim();
            // Adds each collected ID's count to the bag, then clears both the local tally and the
            // shared CollectID list so nothing is credited twice.
            foreach(var info in _collectItems)
            {
                Client.Ins.Bag.AcquireItemInfo(info.Key).ChangeAmount(info.Value);
            }
            _collectItems.Clear();
            Client.Ins.TerrainBuilding.CollectID.Clear();

            RefreshItems();
            RefreshAllCollectItems();

            if (TerrainBuildingManager.Ins != null)
            {
                // Refreshes produce state for building IDs 1 to 3 when the manager exists.
                for (int i = 1; i < 4; i++)
                {
                    TerrainBuildingManager.Ins.RefreshBuildProduceState(i);
                }
            }
            TerrainBuildingProcessingDialog.Ins.OrderContent.Refresh();

            if (Client.Ins.Guide.Guide29.IsStayGuide())
            {
                Client.Ins.Guide.Guide29.NextGuide();
            }
        }

        public void OnScrollChanged(Vector2 value)
        {
        }

        public void FlyAnim()
        {
            // Counts the active cells; since they are filled from index 0, the first num children
            // are the ones holding goods.
            int num = 0;
            for (int i = 0; i < trCollectItems.childCount; i++)
            {
                if (trCollectItems.GetChild(i).gameObject.activeSelf)
                {
                    num++;
                }
            }

            for (int i = 0; i < num; i++)
            {
                GameObject eff = Instantiate(obj_EffectFlyItem, EffectFather.transform);
                eff.SetActive(true);
                eff.transform.position = trCollectItems.GetChild(i).position;

                //图标设置
                eff.GetComponent<EffOrderMaterialFly>()
                    .CopyImage(trCollectItems.GetChild(i).GetChild(0).GetComponent<Image>());

                // Each icon rises 2 units to p1, then follows a quadratic Bezier to EffTarget
                // whose control point is the midpoint lifted 2 units.
                Vector3 p1 = eff.transform.position + new Vector3(0, 2, 0);
                Vector3 p3 = EffTarget.position;
                Vector3 p2 = Vector3.Lerp(p1, p3, 0.5f) + new Vector3(0, 2, 0);

                Vector3[] paths = new Vector3[30];
                // 30 samples at t = 1/30 up to 1, so the path starts just past p1 and ends on the
                // target.
                for (int index = 0; index < paths.Length; index++)
                {
                    float t = (index + 1) / (float)paths.Length;
                    paths[index] = EffectManager3D.BezierMath2(p1, p2, p3, t);
                }

                // Later cells fly longer: for num = 3 the durations are 0.2, 0.4 and 0.6 seconds
                // for i = 0, 1 and 2.
                float time = 0.6f + (num - 1) * 0.1f - 0.2f * (num - i);

                // During the 0.3-second rise the icon squashes to (0.82, 1.2) and returns to 1 by
                // 0.4 seconds, then the path runs.
                DOTween.Sequence()
                    .Append(eff.transform.DOMove(p1, 0.3f))
                    .Insert(0,
                        eff.transform.DOScale(new Vector3(0.82f, 1.2f, 1), 0.2f))
                    .Insert(0.2f,
                        eff.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f))

                    .Append(eff.transform.DOPath(paths, time))
                    .OnComplete(() =>
                    {
                        // Kills any running pulse before starting a new one so arrivals do not
                        // stack scales.
                        Destroy(eff);
                        TargetAnim.Kill();
                        TargetAnim = DOTween.Sequence();
                        TargetAnim.Append(EffTarget.DOScale(1.1f, 0.1f));
                        TargetAnim.Append(EffTarget.DOScale(1f, 0.1f));
                    });
            }
        }

    }
}
