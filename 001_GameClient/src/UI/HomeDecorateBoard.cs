/*
 * Runs the home decoration screen. On show it takes a temporary copy of the home state and enters
 * decorate mode. It then builds the wall/ceiling/ground item lists once, and builds the furniture
 * lists for the current room, grouped by second label. First tab 0 shows furniture. Every other
 * first tab is cast to TrimClassify and shows that trim category. New-item counts gathered while
 * building drive the tab badges and are cleared when a page is first shown. Room-change events
 * turn the save button on and record the active tab. Saving commits through HomeManager, takes a
 * new temporary copy and fires task events. Closing either discards the copy or opens the exit
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using Game;
using GameClient;
using DG.Tweening;
using cfg;

namespace UI
{
    /// <summary>
    /// 家具界面
    /// </summary>
    public class HomeDecorateBoard : SingleUiBehaviour<HomeDecorateBoard>
    {
        #region 组件
        public GameObject OSAContent;             //OSAContent
        public GameObject Btn_Save;               //保存按钮
        public GameObject Btn_Close;              //关闭按钮
        public GameObject HandGuide;              //指引手
        public CanvasGroup content;               //内容超链接

        //房间参数部分
        public GameObject RoomLeftArrow;          //向左箭头图标
        public GameObject RoomLeftArrow_Gray;     //向左箭头置灰图标
        public GameObject RoomRightArrow;         //向右箭头图标
        public GameObject RoomRightArrow_Gray;    //向右箭头置灰图标
        public Text Txt_RoomName;                 //房间名字
        /// <summary>
        /// Set in InitChangeRoomArrow to the RoomID of the last unlocked room met while enumerating
        /// RoomInfoDict, or left at 0 if no room is unlocked. The right arrow and
        /// OnBtnRightRoomClick only move to IDs below or equal to it.
        /// </summary>
        private int maxRoomID;

        //保存按钮
        public GameObject obj_Save;               //保存装饰按钮
        public GameObject obj_SaveGray;           //保存装饰置灰按钮
        /// <summary>
        /// First-tab indexes that were active when a room change was reported since the last save.
        /// OnHaveSave adds each index once, and CheckSaveTask reads the list and then clears it.
        /// </summary>
        public List<int> ChangeSaveBtnGreenList;  //保存按钮变绿改变的内容

        //背景图片横移动画
        public RectTransform Trans_DecorateBG;
        /// <summary>
        /// The panel's anchored Y, read in OnUIShow. Pull-down moves the panel to 500 below this
        /// value, and pull-up returns it here.
        /// </summary>
        private float DecorateBGOriginPosY;
        private Sequence anim_BGMove = null;
        /// <summary>
        /// True while the panel is at its original position. OnUIShow sets it to true, and the pull
        /// methods flip it before they start their tween.
        /// </summary>
        private bool isDecorateBGUp;

        //大页签部分
        private int curFirstTabIndex = -1;
        /// <summary>
        /// Index 0 is furniture. Entries 1 and up must line up with the TrimClassify values used as
        /// keys in the trim dictionaries, because RefreshNewTag looks up every index from 1 to
        /// Length-1.
        /// </summary>
        public HomeDecorateFirstTab[] FirstTabArr;

        //二级分页签
        private int curSecondLabelIndex = -1;
        public HomeDecorateSecondLabel[] SecondLabelArr;

        //材质球
        public Material MaterialDefault;
        public Material MaterialGray;

        //墙面上的固定装饰栏位是否解锁
        public bool IsTrimPutPosUnlock;

        //文字颜色
        public Color txtColorNormal;
        public Color txtColorRare;
        public Color txtColorVIP;
        public Color txtColorGray;

        //缩放 文字颜色
        public Color txtSizeColorNormal;
        public Color txtSizeColorOverflow;
        public Color txtSizeColorGray;
        #endregion
        public static void Show()
        {
            UIMod<ModMenu>.Ins.Cover("UI/HomeDecorateBoard");
        }

        #region OSA部分
        //家具滑动框
        public GameObject objScrollDecorate;
        public GameObject objSecondLabel;
        public OSA.SimpleScroller OSA_DecorateScroller;
        /// <summary>
        /// Keyed by second-label index from 0 to SecondLabelArr.Length-1. InitDecorateOSAData
        /// rebuilds it for each room, and each list stays sorted by InsertSort.
        /// </summary>
        public Dictionary<int, List<DecorateCellInfo>> OSA_DecorateDataDict;
        //记录每一个页签需要显示固定装饰位
        private Dictionary<int, DecoratePosInfo> EveryPageDecoratePosInfo;
        //记录每一个二级页签可展示的解锁家具数目
        private Dictionary<int, int> NewDecotateNum;
        //记录当前所有家具的总数目
        private int CurrentDecorateNewTagNum;

        /// <summary>
        /// Shown instead of the furniture list when the current room has no decoration position.
        /// </summary>
        public Text txt_DecorateLock;

        //墙纸、地板滑动框
        public GameObject objScrollTrim;
        public OSA.SimpleScroller OSA_TrimScroller;
        /// <summary>
        /// Keyed by TrimClassify values from 1 to Ceiling. It is built only once, in OnUIShow, so
        /// it does not change when the room changes.
        /// </summary>
        public Dictionary<int, List<TrimCellInfo>> OSA_TrimDataDict;
        /// <summary>
        /// Number of owned trims still flagged as new, per category. SetScrollTrimData sets a
        /// category to zero the first time that category is shown.
        /// </summary>
        private Dictionary<int, int> NewTrimNum;
        //记录当前各种墙纸、地板的数目
        private Dictionary<int, int> CurrentTrimNewTagNum;
        #endregion
        public override void OnUIShow(params object[] args)
        {
            // InitTrimOSAData must run before InitRoomData. InitRoomData calls ChooseFirstTab,
            // which calls RefreshNewTag, and RefreshNewTag reads NewTrimNum and
            // CurrentTrimNewTagNum.
            base.OnUIShow(args);
            Client.Ins.Home.CreateTemp();
            HomeManager.Ins.EnterDecorateState();
            AudioManager.Ins.ShowDialogAudioClip();
            DecorateBGOriginPosY = Trans_DecorateBG.anchoredPosition.y;
            isDecorateBGUp = true;

            // The indexes are given before any click can reach ChooseFirstTab or
            // ChooseSecondLabel.
            for (int i = 0; i < FirstTabArr.Length; i++)
            {
                FirstTabArr[i].tabIndex = i;
            }
            for (int i = 0; i < SecondLabelArr.Length; i++)
            {
                SecondLabelArr[i].labelIndex = i;
            }

            InitChangeRoomArrow();

            InitTrimOSAData();
            InitRoomData();

            SetBtnSaveState(false);
            // OnUIClose removes this handler. Until the first save, the save button stays gray.
            HomeModel.EventOnRoomChange.Register(OnHaveSave);
            ChangeSaveBtnGreenList = new List<int>();

            // While guide 9 is active the trim list cannot be dragged or scrolled. Nothing in this
            // class turns these settings back on.
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.Guide9.IsActive)
            {
                OSA_TrimScroller.Parameters.DragEnabled = false;
                OSA_TrimScroller.Parameters.ScrollEnabled = false;
            }
        }
        public override void OnUIClose()
        {
            // Removes the room-change handler registered in OnUIShow and refreshes the decorate
            // button on the main home board.
            base.OnUIClose();
            HomeMainBoard.Ins.RefreshDecorateBtn();
            HomeModel.EventOnRoomChange.Remove(OnHaveSave);
            AudioManager.Ins.CloseDialogAudioClip();
        }
        /// <summary>
        /// 选择了第几个大页签
        /// </summary>
        public void ChooseFirstTab(int targetIndex, bool forceRefresh = false)
        {
            // A repeat click on the current tab does nothing unless forceRefresh is true.
            // InitRoomData passes true so that a room change always rebuilds the page.
            if (!forceRefresh && curFirstTabIndex == targetIndex)
            {
                return;
            }
            curFirstTabIndex = targetIndex;
            //当前页刷新
            for (int i = 0; i < FirstTabArr.Length; i++)
            {
                FirstTabArr[i].SetChooseState(i == curFirstTabIndex);
            }
            RefreshNewTag();
            if (targetIndex == 0)
            {
                // curSecondLabelIndex stays at -1 only until a label has been chosen. After that,
                // the same label is reused across rooms until InitRoomData picks a new one.
                if (curSecondLabelIndex >= 0)
                {
                    Client.Ins.Home.InitDecorateItemNewTag(GetDecorateBagInfoFromOSA(OSA_DecorateDataDict[curSecondLabelIndex]));
                }
                HomeManager.Ins.SetDecorateBtnDecorateState(true);
                HomeManager.Ins.ExitAllWallDecorateState();
                objScrollDecorate.SetActive(true);
                objSecondLabel.SetActive(true);
                objScrollTrim.SetActive(false);
            }
            else
            {
                // The tab index becomes the TrimClassify key. The owned trims of that category are
                // passed on before SetScrollTrimData clears the category's new count.
                Client.Ins.Home.InitTrimItemNewTag(GetTrimBagInfoFromOSA(OSA_TrimDataDict[curFirstTabIndex]));
                HomeManager.Ins.SetDecorateBtnDecorateState(false);
                HomeManager.Ins.EnterWallDecorateState((TrimClassify)curFirstTabIndex);
                IsTrimPutPosUnlock = HomeManager.Ins.CanPutTrim((TrimClassify)curFirstTabIndex);
                objScrollDecorate.SetActive(false);
                objSecondLabel.SetActive(false);
                objScrollTrim.SetActive(true);
                SetScrollTrimData();
            }
        }
        /// <summary>
        /// 点击了家具界面上的固定装饰栏位
        /// </summary>
        /// <param name="PosInfo"></param>
        public void ClickDecoratePos(DecoratePosInfo PosInfo)
        {
            //切换到对应的二级页签，刷新函数会自动把第一个装饰隐藏，点击固定位意味着一定已经解锁
            ChooseSecondLabel(Client.Ins.Home.GetDecorateItemData(PosInfo.DecorateItemID).SecondLabel);
            //必定是固定装饰位改变,点击东西的时候上拉界面
            OnBtnPullUpClick(true);
        }

        /// <summary>
        /// RoomDecorate专用，通过鼠标改变选中的装饰物页签
        /// </summary>
        /// <param name="index"></param>
        public void ChooseSecondLabel(int targetIndex, bool forceRefresh = false)
        {
            Debug.Log("选中第" + targetIndex.ToString() + "个二级页签");
            //刷新UI
            if (!forceRefresh && curSecondLabelIndex == targetIndex)
            {
                return;
            }
            // targetIndex is used as a key into OSA_DecorateDataDict, so it must be below
            // SecondLabelArr.Length. The label's owned items are passed to InitDecorateItemNewTag
            // before SetScrollDecorateData clears the label's new count.
            curSecondLabelIndex = targetIndex;
            for (int i = 0; i < SecondLabelArr.Length; i++)
            {
                SecondLabelArr[i].SetChooseState(i == curSecondLabelIndex);
            }
            RefreshNewTag();
            Client.Ins.Home.InitDecorateItemNewTag(GetDecorateBagInfoFromOSA(OSA_DecorateDataDict[curSecondLabelIndex]));
            SetScrollDecorateData();
        }
        /// <summary>
        /// 刷新新标记
        /// </summary>
        public void RefreshNewTag()
        {
            // The furniture badge reflects the sum over all labels. For example, counts {0:2, 1:0,
            // 3:1} give a total of 3, so tab 0 shows its badge. Each trim tab copies its category
            // count into the running total used by RemoveOneTrimTag.
            CurrentDecorateNewTagNum = 0;
            foreach (var kv in NewDecotateNum)
            {
                CurrentDecorateNewTagNum += kv.Value;
            }
            FirstTabArr[0].SetNewTagState(CurrentDecorateNewTagNum > 0);
            for (int i = 1; i < FirstTabArr.Length; i++)
            {
                CurrentTrimNewTagNum[i] = NewTrimNum[i];
                FirstTabArr[i].SetNewTagState(CurrentTrimNewTagNum[i] > 0);
            }
        }
        private void NextGuiding(int step)
        {
            // Advances guide 9 by one step only during big step 8 and only when its current step
            // equals the given step. Save passes 9 and 30, and close passes 10 and 31.
            if (Client.Ins.Guide.IsGuiding
                && Client.Ins.Guide.NowGuidingBigStep == 8
                && Client.Ins.Guide.Guide9.Step == step)
            {
                Client.Ins.Guide.Guide9.UpStep(1);
                Client.Ins.Guide.Guide9.CheckGuide();
            }
        }
        /// <summary>
        /// 购买或者使用家具后减少一个Tag总数(家具)
        /// </summary>
        public void RemoveOneDecorateTag()
        {
            // Only the running total changes here. The next RefreshNewTag rebuilds the total from
            // NewDecotateNum and overwrites this value.
            CurrentDecorateNewTagNum--;
            FirstTabArr[0].SetNewTagState(CurrentDecorateNewTagNum > 0);
        }
        /// <summary>
        /// 购买或者使用家具后减少一个Tag总数(墙纸/地板)
        /// </summary>
        public void RemoveOneTrimTag()
        {
            // Must be called only while a trim tab is chosen. CurrentTrimNewTagNum has no key 0,
            // so calling this on the furniture tab makes the lookup throw.
            CurrentTrimNewTagNum[curFirstTabIndex]--;
            FirstTabArr[curFirstTabIndex].SetNewTagState(CurrentTrimNewTagNum[curFirstTabIndex] > 0);
        }
        /// <summary>
        /// 初始化改版房间参数
        /// </summary>
        public void InitChangeRoomArrow()
        {
            foreach (var kv in Client.Ins.Home.Vo.RoomInfoDict)
            {
                if (kv.Value.IsUnlock)
                {
                    maxRoomID = kv.Value.RoomID;
                }
            }
            RefreshChangeRoomArrow();
        }
        /// <summary>
        /// 刷新房间参数
        /// </summary>
        public void RefreshChangeRoomArrow()
        {
            //播放的时候已经在正确的房间了
            #region 刷新箭头图标
            if (HomeManager.Ins.currentRoomID > 1)
            {
                // The left arrow is active for any room above 1, so 1 is the lowest room reachable
                // with the arrows.
                RoomLeftArrow.SetActive(true);
                RoomLeftArrow_Gray.SetActive(false);
            }
            else
            {
                RoomLeftArrow.SetActive(false);
                RoomLeftArrow_Gray.SetActive(true);
            }

            // With maxRoomID at 0 (no room unlocked), the right arrow is always gray.
            if (HomeManager.Ins.currentRoomID < maxRoomID)
            {
                RoomRightArrow.SetActive(true);
                RoomRightArrow_Gray.SetActive(false);
            }
            else
            {
                RoomRightArrow.SetActive(false);
                RoomRightArrow_Gray.SetActive(true);
            }
            #endregion

            #region 刷新房间名字
            // The localization key is built from the room ID; for example, room 2 gives "Room_2".
            Txt_RoomName.text = LocalizedUtil.T("Room_" + HomeManager.Ins.currentRoomID.ToString());
            #endregion

        }
        public void OnBtnLeftRoomClick()
        {
            // Moves one room at a time. InitRoomData then rebuilds the furniture data and resets
            // the page to furniture with the lowest available label.
            if (HomeManager.Ins.currentRoomID > 1)
            {
                HomeManager.Ins.ChangeDecorateRoom(HomeManager.Ins.currentRoomID - 1);
                RefreshChangeRoomArrow();
                InitRoomData();
            }
        }
        public void OnBtnRightRoomClick()
        {
            if (HomeManager.Ins.currentRoomID < maxRoomID)
            {
                HomeManager.Ins.ChangeDecorateRoom(HomeManager.Ins.currentRoomID + 1);
                RefreshChangeRoomArrow();
                InitRoomData();
            }
        }
        /// <summary>
        /// 初始化家具界面数据
        /// </summary>
        public void InitRoomData()
        {
            // Every label is hidden first. Only the labels whose default item belongs to a
            // decoration position in this room are shown again.
            var RoomInfo = Client.Ins.Home.GetRoomInfo(HomeManager.Ins.currentRoomID);

            for (int i = 0; i < SecondLabelArr.Length; i++)
            {
                SecondLabelArr[i].gameObject.SetActive(false);
            }

            EveryPageDecoratePosInfo = new Dictionary<int, DecoratePosInfo>();

            //找出最小的Label，目的是为了右面界面刷新的时候是最开始的位置
            int NeedLabelIndex = 9999;
            //根据这次选择的房间刷新各个二级页签显示
            foreach (var kv in RoomInfo.DecoratePosInfoDict)
            {
                // Each position's label is taken from its default item. Two positions in one room
                // that share a label make the Dictionary.Add below throw.
                DecoratePosData posData = Client.Ins.Home.GetDecoratePosData(kv.Key);
                DecorateItemData itemData = Client.Ins.Home.GetDecorateItemData(posData.DefaultItem);
                //记录该页签包含的装饰栏位
                EveryPageDecoratePosInfo.Add(itemData.SecondLabel, kv.Value);
                //打开页签显示
                SecondLabelArr[itemData.SecondLabel].gameObject.SetActive(true);
                // NeedLabelIndex starts at 9999. For example, positions with labels 3 and 1 leave
                // it at 1. A room with no positions keeps 9999, which sends control to the
                // locked-text branch.
                if (NeedLabelIndex > itemData.SecondLabel)
                {
                    NeedLabelIndex = itemData.SecondLabel;
                }
            }
            // Must run before ChooseFirstTab(0, true), because that call reads
            // OSA_DecorateDataDict for the current label.
            InitDecorateOSAData();
            //刷新界面显示
            ChooseFirstTab(0, true);
            //如果不是最大Label，也就是说至少有一个家具可以被摆放
            if (NeedLabelIndex < SecondLabelArr.Length)
            {
                ChooseSecondLabel(NeedLabelIndex, true);

                txt_DecorateLock.gameObject.SetActive(false);
            }
            //这个房间啥也摆不了
            else
            {
                txt_DecorateLock.gameObject.SetActive(true);
                OSA_DecorateScroller.SetDatas(new List<DecorateItemInfo>());
            }
        }

        #region 家具界面OSA逻辑
        /// <summary>
        /// 为OSA准备数据
        /// </summary>
        public void InitDecorateOSAData()
        {
            // Each item is checked against its SupplyPos list. The first position that lies in the
            // current room decides how the item is shown, and the break that follows adds each
            // item at most once. Owned items become normal cells and are counted if new. Non-VIP
            // items at or below the player level become unowned cells. Non-VIP items unlocking
            // exactly at the next level are only counted. VIP items appear only when owned.
            OSA_DecorateDataDict = new Dictionary<int, List<DecorateCellInfo>>();
            NewDecotateNum = new Dictionary<int, int>();
            //未解锁页面定位框元素
            Dictionary<int, int> needBuyPosDict = new Dictionary<int, int>();
            for (int i = 0; i < SecondLabelArr.Length; i++)
            {
                OSA_DecorateDataDict.Add(i, new List<DecorateCellInfo>());
                NewDecotateNum.Add(i, 0);
                needBuyPosDict.Add(i, 0);
            }
            //初始化旧数据
            Client.Ins.Home.InitDecorateItemNewTag();
            foreach (var kv in Client.Ins.Home.Config.DecorateItemDataDict)
            {
                foreach (int PosID in kv.Value.SupplyPos)
                {
                    //首先这个装饰物得是这个房间能放得东西
                    if (Client.Ins.Home.Config.DecoratePosID2RoomID[PosID] == HomeManager.Ins.currentRoomID)
                    {
                        //获取是否已经解锁
                        var BagInfo = Client.Ins.Home.GetDecorateItemBagInfo(kv.Value.ID, false);
                        //已经解锁，可以正常展示
                        if (BagInfo != null)
                        {
                            // InsertSort keeps the list ordered as each cell arrives, so the
                            // scroller never has to sort afterwards.
                            InsertSort(OSA_DecorateDataDict[kv.Value.SecondLabel], new DecorateCellInfo(BagInfo));
                            if (BagInfo.NewTag)
                            {
                                NewDecotateNum[kv.Value.SecondLabel]++;
                            }
                        }
                        //等级已达到但尚未获得，同样展示
                        else if (kv.Value.UnlockLevel <= Client.Ins.Home.Vo.Level && kv.Value.IsVIP == 0)
                        {
                            InsertSort(OSA_DecorateDataDict[kv.Value.SecondLabel], new DecorateCellInfo(kv.Value));
                        }
                        //正好下一级可以解锁，展示解锁框
                        else if (kv.Value.UnlockLevel == Client.Ins.Home.Vo.Level + 1
                            && kv.Value.IsVIP == 0)
                        {
                            // These items get no cell of their own. For example, at level 5, two
                            // non-VIP items of label 2 that unlock at level 6 produce one lock
                            // cell holding the count 2.
                            needBuyPosDict[kv.Value.SecondLabel]++;
                        }
                        break;
                    }
                }
            }
            //按次序插入解锁框
            foreach (var kv in needBuyPosDict)
            {
                if (kv.Value > 0)
                {
                    InsertSort(OSA_DecorateDataDict[kv.Key], new DecorateCellInfo(kv.Value));
                }
            }
        }
        /// <summary>
        /// 初始化墙纸地板滚动条数据
        /// </summary>
        public void InitTrimOSAData()
        {
            // One list, one new count and one pending-lock count are created for each TrimClassify
            // value from 1 to Ceiling. Wall, Ceiling and Ground must fall within that range. The
            // same owned, unowned and next-level rules as for furniture apply to each trim. A trim
            // whose WallType covers several surfaces is added to several categories.
            OSA_TrimDataDict = new Dictionary<int, List<TrimCellInfo>>();
            NewTrimNum = new Dictionary<int, int>();
            CurrentTrimNewTagNum = new Dictionary<int, int>();
            Dictionary<int, int> needBuyPosDict = new Dictionary<int, int>();

            for (int classify = 1; classify <= (int)TrimClassify.Ceiling; classify++)
            {
                OSA_TrimDataDict.Add(classify, new List<TrimCellInfo>());
                NewTrimNum.Add(classify, 0);
                CurrentTrimNewTagNum.Add(classify, 0);
                needBuyPosDict.Add(classify, 0);
            }
            //初始化旧数据
            Client.Ins.Home.InitTrimItemNewTag();
            //取出TrimData表
            foreach (var kv in Client.Ins.Home.Config.TrimDataDict)
            {
                //已经解锁，可以正常展示
                var BagInfo = Client.Ins.Home.GetTrimBagInfo(kv.Value.ID, false);
                if (BagInfo != null)
                {
                    // A trim listed for both WallLeft and WallRight still goes into Wall only
                    // once.
                    if (kv.Value.WallType.Contains((int)TrimUseType.WallLeft) || kv.Value.WallType.Contains((int)TrimUseType.WallRight))
                    {
                        InsertSort(OSA_TrimDataDict[(int)TrimClassify.Wall], new TrimCellInfo(BagInfo, kv.Value));
                        if (BagInfo.NewTag)
                        {
                            NewTrimNum[(int)TrimClassify.Wall]++;
                        }
                    }
                    if (kv.Value.WallType.Contains((int)TrimUseType.Ceiling))
                    {
                        InsertSort(OSA_TrimDataDict[(int)TrimClassify.Ceiling], new TrimCellInfo(BagInfo, kv.Value));
                        if (BagInfo.NewTag)
                        {
                            NewTrimNum[(int)TrimClassify.Ceiling]++;
                        }
                    }
                    if (kv.Value.WallType.Contains((int)TrimUseType.Ground))
                    {
                        InsertSort(OSA_TrimDataDict[(int)TrimClassify.Ground], new TrimCellInfo(BagInfo, kv.Value));
                        if (BagInfo.NewTag)
                        {
                            NewTrimNum[(int)TrimClassify.Ground]++;
                        }
                    }
                }
                //等级已达到但尚未获得，同样展示
                else if (kv.Value.UnlockLevel <= Client.Ins.Home.Vo.Level && kv.Value.IsVIP == 0)
                {
                    if (kv.Value.WallType.Contains((int)TrimUseType.WallLeft) || kv.Value.WallType.Contains((int)TrimUseType.WallRight))
                    {
                        InsertSort(OSA_TrimDataDict[(int)TrimClassify.Wall], new TrimCellInfo(kv.Value));
                    }
                    if (kv.Value.WallType.Contains((int)TrimUseType.Ceiling))
                    {
                        InsertSort(OSA_TrimDataDict[(int)TrimClassify.Ceiling], new TrimCellInfo(kv.Value));
                    }
                    if (kv.Value.WallType.Contains((int)TrimUseType.Ground))
                    {
                        InsertSort(OSA_TrimDataDict[(int)TrimClassify.Ground], new TrimCellInfo(kv.Value));
                    }
                }
                //正好下一级可以解锁，展示解锁框
                else if (kv.Value.UnlockLevel == Client.Ins.Home.Vo.Level + 1
                        && kv.Value.IsVIP == 0)
                {
                    if (kv.Value.WallType.Contains((int)TrimUseType.WallLeft) || kv.Value.WallType.Contains((int)TrimUseType.WallRight))
                    {
                        needBuyPosDict[(int)TrimClassify.Wall]++;
                    }
                    if (kv.Value.WallType.Contains((int)TrimUseType.Ceiling))
                    {
                        needBuyPosDict[(int)TrimClassify.Ceiling]++;
                    }
                    if (kv.Value.WallType.Contains((int)TrimUseType.Ground))
                    {
                        needBuyPosDict[(int)TrimClassify.Ground]++;
                    }
                }
            }
            //按次序插入解锁框
            foreach (var kv in needBuyPosDict)
            {
                if (kv.Value > 0)
                {
                    InsertSort(OSA_TrimDataDict[kv.Key], new TrimCellInfo(kv.Value));
                }
            }
        }
        /// <summary>
        /// 往一个已经排好序的List里按照顺序加入新装饰物
        /// </summary>
        /// <param name="list"></param>
        /// <param name="item"></param>
        public void InsertSort(List<DecorateCellInfo> list, DecorateCellInfo item)
        {
            // Appends the item, then swaps it backwards while it is smaller than the one before
            // it. It stops at the first predecessor that is not larger, so the result is sorted
            // only if the list was sorted already. For example, adding 2 to [1,3,5] gives
            // [1,3,5,2], then [1,3,2,5], then [1,2,3,5]. Equal items stay behind the existing
            // ones.
            list.Add(item);
            for (int i = list.Count - 1; i > 0; i--)
            {
                if (list[i] < list[i - 1])
                {
                    var tempItem = list[i - 1];
                    list[i - 1] = list[i];
                    list[i] = tempItem;
                }
                else
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Same backward insertion as the furniture overload, using the &lt; operator of
        /// TrimCellInfo.
        /// </summary>
        public void InsertSort(List<TrimCellInfo> list, TrimCellInfo item)
        {
            list.Add(item);
            for (int i = list.Count - 1; i > 0; i--)
            {
                if (list[i] < list[i - 1])
                {
                    var tempItem = list[i - 1];
                    list[i - 1] = list[i];
                    list[i] = tempItem;
                }
                else
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Badges are cleared the first time a label is viewed. The count is set to zero, and
        /// RemoveNewDecorateTag is called for every owned cell still flagged, so a later visit
        /// skips the loop.
        /// </summary>
        public void SetScrollDecorateData()
        {
            OSA_DecorateScroller.SetDatas(OSA_DecorateDataDict[curSecondLabelIndex]);
            if (NewDecotateNum[curSecondLabelIndex] > 0)
            {
                NewDecotateNum[curSecondLabelIndex] = 0;
                foreach (var cell in OSA_DecorateDataDict[curSecondLabelIndex])
                {
                    //有数据的
                    if (cell.CellType == DecorateCellType.Common)
                    {
                        if (cell.ItemBagInfo.NewTag)
                        {
                            Client.Ins.Home.RemoveNewDecorateTag(cell.ItemBagInfo.DecorateItemID);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Works like SetScrollDecorateData, but keyed by the current trim category and limited to
        /// HaveGet cells.
        /// </summary>
        public void SetScrollTrimData()
        {
            OSA_TrimScroller.SetDatas(OSA_TrimDataDict[curFirstTabIndex]);
            if (NewTrimNum[curFirstTabIndex] > 0)
            {
                NewTrimNum[curFirstTabIndex] = 0;
                foreach (var cell in OSA_TrimDataDict[curFirstTabIndex])
                {
                    //有数据的
                    if (cell.CellType == TrimCellType.HaveGet)
                    {
                        if (cell.ItemBagInfo.NewTag)
                        {
                            Client.Ins.Home.RemoveNewDecorateTag(cell.ItemBagInfo.TrimID);
                        }
                    }
                }
            }
        }
        public void RefreshScrollDecorate()
        {
            // Redraws the visible cells from the existing lists without rebuilding any data.
            OSA_DecorateScroller.Refresh(false);
        }
        public void RefreshScrollTrim()
        {
            OSA_TrimScroller.Refresh(false);
        }
        /// <summary>
        /// 获取装饰栏位楼层信息
        /// </summary>
        /// <returns></returns>
        public DecoratePosInfo GetCurPageDecoratePosInfo()
        {
            // Returns null, and logs an error, when the current label has no fixed position in
            // this room.
            if (EveryPageDecoratePosInfo.ContainsKey(curSecondLabelIndex))
            {
                return EveryPageDecoratePosInfo[curSecondLabelIndex];
            }
            Debug.LogError("当前页没有固定装饰位:" + curSecondLabelIndex.ToString());
            return null;
        }
        /// <summary>
        /// 获取当前墙面编辑类型
        /// </summary>
        /// <returns></returns>
        public TrimClassify GetCurEditTrimType()
        {
            // Only meaningful while a trim tab is chosen. On the furniture tab this returns the
            // value cast from 0.
            return (TrimClassify)curFirstTabIndex;
        }
        #endregion
        /// <summary>
        /// 从OSA存储的数据中剥离出墙纸地板数据
        /// </summary>
        /// <param name="decorateCells"></param>
        /// <returns></returns>
        public List<TrimBagInfo> GetTrimBagInfoFromOSA(List<TrimCellInfo> decorateCells)
        {
            // Keeps only owned cells, in list order. Unowned cells and lock cells are skipped.
            List<TrimBagInfo> result = new List<TrimBagInfo>();
            foreach (var cell in decorateCells)
            {
                //已经解锁的东西
                if (cell.CellType == TrimCellType.HaveGet)
                {
                    result.Add(cell.ItemBagInfo);
                }
            }
            return result;
        }
        /// <summary>
        /// 从OSA存储的数据中剥离出家具数据
        /// </summary>
        /// <param name="decorateCells"></param>
        /// <returns></returns>
        public List<DecorateItemBagInfo> GetDecorateBagInfoFromOSA(List<DecorateCellInfo> decorateCells)
        {
            List<DecorateItemBagInfo> result = new List<DecorateItemBagInfo>();
            foreach (var cell in decorateCells)
            {
                //已经解锁的东西
                if (cell.CellType == DecorateCellType.Common)
                {
                    result.Add(cell.ItemBagInfo);
                }
            }
            return result;
        }
        /// <summary>
        /// 点击保存按钮
        /// </summary>
        public void OnBtnSaveClick()
        {
            // The callback runs after HomeManager has saved. A fresh temporary copy is taken so
            // that later edits can be dropped back to the state just saved. The button turns gray,
            // task events fire, and the guide advances if it waits at step 9 or 30.
            HomeManager.Ins.SaveRoomsChange(() =>
            {
                //保存后创建新的临时文件，保证可以一直换回+保存
                Client.Ins.Home.CreateTemp();
                SetBtnSaveState(false);
                CheckSaveTask();
                NextGuiding(9);
                NextGuiding(30);
            });
        }

        /// <summary>
        /// 检查任务
        /// </summary>
        public void CheckSaveTask()
        {
            // Tab 0, 1 and 2 each fire their own event with -1 and then -2. Any other index fires
            // nothing extra. EventDecorateManor fires once per recorded entry, so the list {0, 3}
            // fires it twice. The list is cleared so that the next save counts only new changes.
            foreach (var tabIdx in ChangeSaveBtnGreenList)
            {
                switch (tabIdx)
                {
                    case 0:
                        Debug.LogError("装饰固定装饰物");
                        {
                            TaskEvent.EventDecorativeRegular.Trigger(-1);
                            TaskEvent.EventDecorativeRegular.Trigger(-2);
                        }
                        break;
                    case 1:
                        Debug.LogError("装饰墙面装饰物");
                        {
                            TaskEvent.EventDecorativeWall.Trigger(-1);
                            TaskEvent.EventDecorativeWall.Trigger(-2);
                        }
                        break;
                    case 2:
                        Debug.LogError("装饰地面装饰物");
                        {
                            TaskEvent.EventDecorativeFloor.Trigger(-1);
                            TaskEvent.EventDecorativeFloor.Trigger(-2);
                        }
                        break;
                    default:
                        break;
                }
                TaskEvent.EventDecorateManor.Trigger(-1);
            }
            ChangeSaveBtnGreenList.Clear();
        }

        /// <summary>
        /// 点击保存置灰按钮，弹出提示
        /// </summary>
        public void OnBtnSaveGrayClick()
        {
            CommonTip.Show(LocalizedUtil.T("HomeDecorate_NoSave"), false);
        }
        /// <summary>
        /// 点击了关闭按钮
        /// </summary>
        public void OnBtnCloseClick()
        {
            // Open tips and dialogs are closed first, so none are left behind when the board
            // closes or the exit dialog appears.
            if (BlackTipMask.Ins)
            {
                BlackTipMask.Ins.CloseDialog();
            }
            if (TipsManager.Ins)
            {
                TipsManager.Ins.DespawnUITip();
            }
            //如果没有修改
            if (HomeManager.Ins.changeRooms.Count == 0)
            {
                // No room was changed, so the temporary copy is dropped and the screen leaves
                // decorate mode directly. Otherwise HomeDecorateExitDialog handles the exit. The
                // guide check below runs in both cases.
                Client.Ins.Home.GiveUpTemp();
                ModMenu.Ins.Back(true);
                HomeManager.Ins.ExitDecorateState();
                HomeMainBoard.Ins.DelayCheckDialogQueue();
            }
            else
            {
                HomeDecorateExitDialog.Show();
            }
            NextGuiding(10);
            NextGuiding(31);
        }
        #region 上下互动
        public void OnBtnPullDownClick()
        {
            // Ignored when the panel is already down or still moving. It slides the panel 500
            // units down over 0.5 seconds.
            if(!isDecorateBGUp)
            {
                return;
            }
            //移动过程中不接受输入
            if (anim_BGMove != null && anim_BGMove.IsPlaying())
            {
                Debug.Log("上拉的时候不能下拉");
                return;
            }
            isDecorateBGUp = false;
            anim_BGMove.Kill();
            anim_BGMove = DOTween.Sequence();
            anim_BGMove.Append(Trans_DecorateBG.DOAnchorPosY(DecorateBGOriginPosY - 500f, 0.5f));
        }
        public void OnBtnPullUpClick(bool forcePull = false)
        {
            if (isDecorateBGUp)
            {
                return;
            }
            //移动过程中不接受输入
            if (!forcePull && anim_BGMove != null && anim_BGMove.IsPlaying())
            {
                Debug.Log("下拉的时候不能上拉");
                return;
            }
            isDecorateBGUp = true;
            anim_BGMove.Kill();
            anim_BGMove = DOTween.Sequence();
            anim_BGMove.Append(Trans_DecorateBG.DOAnchorPosY(DecorateBGOriginPosY, 0.5f));
        }
        #endregion
        #region 设置保存按钮的状态
        public void OnHaveSave(ClientEvent clientEvent = null, object[] args = null)
        {
            // Called on each room-change event. The Contains check records each tab index only
            // once, however many changes happen before a save.
            SetBtnSaveState(true);
            if (!ChangeSaveBtnGreenList.Contains(curFirstTabIndex))
            {
                ChangeSaveBtnGreenList.Add(curFirstTabIndex);
            }
        }
        public void SetBtnSaveState(bool haveSave)
        {
            obj_Save.SetActive(haveSave);
            obj_SaveGray.SetActive(!haveSave);
        }
        #endregion
        #region 预览状态下调用的函数
        public void UseTrim(int trimID)
        {
            // During guide big step 8, a trim is created only at small steps 6 and 25, with fixed
            // extra arguments, and is stored as curTrim. At any other small step no trim is
            // created, but the board still enters trim state. Outside the guide the created trim
            // is not stored here.
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8)
            {
                if (Client.Ins.Guide.NowGuidingSmallStep(8) == 6)
                {
                    HomeManager.Ins.curTrim = HomeManager.Ins.CreateEditorTrim(trimID, (TrimClassify)curFirstTabIndex, 5, 10);
                }
                else if (Client.Ins.Guide.NowGuidingSmallStep(8) == 25)
                {
                    HomeManager.Ins.curTrim = HomeManager.Ins.CreateEditorTrim(trimID, (TrimClassify)curFirstTabIndex, 3, 8);
                }
            }
            else
            {
                HomeManager.Ins.CreateEditorTrim(trimID, (TrimClassify)curFirstTabIndex);
            }
            EnterTrimState();
        }
        public void EnterTrimState()
        {
            // Hides the board content while a trim is being placed. ExitTrimState reverses this.
            content.gameObject.SetActive(false);
            HomeManager.Ins.SetTrimBtnDecorateState(false, (TrimClassify)curFirstTabIndex);
        }
        public void ExitTrimState()
        {
            // Shows the content again and redraws the trim list so that it reflects the placement
            // just made.
            content.gameObject.SetActive(true);
            HomeManager.Ins.SetTrimBtnDecorateState(true, (TrimClassify)curFirstTabIndex);
            RefreshScrollTrim();
        }
        #endregion
    }
}
