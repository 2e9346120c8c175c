/*
 * Runs the star-design decorating screen. On show it numbers its tab and label components and
 * turns every style filter on. It then builds sorted item lists per category from the activity's
 * decoration and trim bags, and fills the style and target preference panels. First tab 0 shows
 * decorations for the current second label; any other first tab index is cast to TrimClassify and
 * shows the trim list stored under that key. Both lists pass through the style bitmask before
 * reaching their scrollers. Wall and floor placement counts live here and are checked against the
 * activity limits, and each change also updates the target-preference counters. Submit and reset
 * stay gray until a room-change event arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using OSA;
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.DataHelpers;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using DG.Tweening;
using FX;
using GameClient;
using Game;
using XUI;

namespace UI
{
    public class HomeStarDecorateBoard : SingleUiBehaviour<HomeStarDecorateBoard>
    {
        /// <summary>
        /// Backing field for Ins. It is set in OnUIShow and cleared on close only if the getter
        /// still returns this board.
        /// </summary>
        private static HomeStarDecorateBoard _ins;
        public GameObject OSAContent;
        public GameObject Btn_Save;
        public GameObject Btn_Close;
        public CanvasGroup content;
        public GameObject obj_Submit;
        public GameObject obj_SubmitGray;
        public GameObject obj_Reset;
        public GameObject obj_ResetGray;

        //页签
        [Header("页签")]
        private int curFirstTabIndex = -1;
        /// <summary>
        /// Both indices start at -1 so the first ChooseFirstTab or ChooseSecondLabel call is never
        /// skipped by the same-index check.
        /// </summary>
        private int curSecondLabelIndex = -1;

        public RectTransform Trans_DecorateBG;
        /// <summary>
        /// Captured in OnShow before any tween. Pull-down moves the panel to this value minus 500,
        /// and pull-up returns it here.
        /// </summary>
        private float DecorateBGOriginPosY;
        private Sequence anim_BGMove;
        private bool isDecorateBGUp;

        public HomeStarDecorateFirstTab[] FirstTabArr;
        public HomeStarDecorateSecondLabel[] SecondLabelArr;


        //颜色
        public Color txtColorNormal;
        public Color txtColorRare;
        public Color txtColorVIP;

        public Color txtSizeColorNormal;
        public Color txtSizeColorOverflow;
        //风格选择
        public Sprite[] SpriteStyle;
        public GameObject obj_Style;
        public GameObject obj_StyleChoose;
        public StarStyleChoose[] StyleChooseItem;
        private bool isStyleChooseOpen;
        /// <summary>
        /// One bit per StyleChooseItem index; a set bit means that style is shown.
        /// </summary>
        private int styleChooseBit = 0;
        /// <summary>
        /// Equals 63, the six low bits set. When styleChooseBit equals this, the unfiltered lists
        /// go straight to the scrollers.
        /// </summary>
        public const int AllStyleBit = (1 << 6) - 1;
        public int StyleChooseBit { get { return styleChooseBit; } }

        //装饰
        public GameObject objScrollDecorate;
        public GameObject objSecondLabel;
        public SimpleScroller OSA_DecorateScroller;

        /// <summary>
        /// Keyed 0 to SecondLabelArr.Length - 1, one list per label. Each list is kept in ascending
        /// order by InsertSort.
        /// </summary>
        public Dictionary<int, List<StarDecorateCellInfo>> OSA_DecorateDataDict;

        //装饰位开关UI 
        protected Dictionary<int, DecoratePosInfo> EveryPageDecoratePosInfo;


        //墙砖地砖
        public GameObject objScrollTrim;
        public SimpleScroller OSA_TrimScroller;

        /// <summary>
        /// Keyed 1 to 3 and read with curFirstTabIndex as the key, so any first tab other than 0
        /// must be one of those values.
        /// </summary>
        public Dictionary<int, List<StarTrimCellInfo>> OSA_TrimDataDict;

        public Text[] txtTrimLimitWall;
        public Text[] txtTrimLimitFloor;
        /// <summary>
        /// Zeroed by InitTrimOSAData and moved only by ChangeTrimUseNum.
        /// </summary>
        protected int trimPutNumWall;
        protected int trimPutNumFloor;

        //偏好
        [Header("偏好")]
        public RectTransform Trans_Preference;
        public GameObject BtnPullRight;
        private Sequence anim_PreferenceMove;
        private bool isPreferenceBGIn;

        public GameObject StylePreference_ObjLine;
        public GameObject StylePreference_ObjLine2;
        public GameObject StylePreference_ObjLine3;
        public GameObject StylePreference_ObjNegative;
        public GameObject StylePreference_ObjPositive;
        public StarStylePreference[] StylePreference_ItemPositive;
        public StarStylePreference[] StylePreference_ItemNegative;

        public RectTransform TargetPreference_Root;
        public GameObject TargetPreference_ItemPrefab;
        private List<StarTargetPreference> TargetPreference_Item;

        //模块
        protected IHomeStarDesignModule module { get { return Client.Ins.HomeDesign; } }

        #region static
        /// <summary>
        /// When HomeCallForIdeasBoard.Ins is set, it takes priority over _ins. Every call through
        /// Ins, including those made from this class, then reaches that board.
        /// </summary>
        public static HomeStarDecorateBoard Ins
        {
            get { if (HomeCallForIdeasBoard.Ins != null) return HomeCallForIdeasBoard.Ins; return _ins; }
            protected set { _ins = value; }
        }

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Cover("UI/HomeStarDesign/HomeStarDecorateBoard");
        }
        #endregion


        #region Init
        public override void OnUIShow(params object[] args)
        {
            // Set before OnShow, so components that call back through Ins during initialization
            // find a board.
            Ins = this;
            OnShow();
        }

        protected virtual void OnShow()
        {
            Singleton<EffectManager>.Ins.GetHomeStarDesignSceneTrans();
            HomeStarDesignManager.Ins.EnterDecorateState();
            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
            // Read before anything moves the panel, so pull-up can restore this height.
            DecorateBGOriginPosY = Trans_DecorateBG.anchoredPosition.y;
            isDecorateBGUp = true;
            isPreferenceBGIn = true;


            // Indices come from array order and overwrite any inspector value. The click handlers
            // send these indices back to ChooseFirstTab and ChooseSecondLabel.
            for (int i = 0; i < FirstTabArr.Length; i++)
            {
                FirstTabArr[i].tabIndex = i;
            }
            for (int i = 0; i < SecondLabelArr.Length; i++)
            {
                SecondLabelArr[i].labelIndex = i;
            }

            // The style mask must be full before InitRoomData fills the decoration scroller,
            // because SetScrollDecorateData filters by it.
            SetStyleChooseUIOpen(true);
            ChooseAllStyle();

            InitTrimOSAData();
            // InitRoomData ends by selecting tab 0 and the lowest used label, which fills the
            // decoration scroller.
            InitRoomData();
            InitPreference();

            SetBtnSaveState(false);
            // Any room change from here on enables submit and reset. OnClose removes the handler.
            HomeModel.EventOnRoomChange.Register(OnHaveSave);
        }

        public override void OnUIClose()
        {
            // The comparison goes through the getter, so while a call-for-ideas board instance
            // exists, _ins is left as it is.
            if (Ins == this)
            {
                Ins = null;
            }
            base.OnUIClose();
            OnClose();
        }

        protected void OnClose()
        {
            HomeModel.EventOnRoomChange.Remove(OnHaveSave);
            Singleton<AudioManager>.Ins.CloseDialogAudioClip();
        }
        #endregion

        #region Select Tab
        public void ChooseFirstTab(int targetIndex, bool forceRefresh = false)
        {
            // forceRefresh bypasses this, so InitRoomData can re-apply tab 0 even when it is
            // already current.
            if ((!forceRefresh) && (curFirstTabIndex == targetIndex)) return;

            curFirstTabIndex = targetIndex;

            for (int i = 0; i < FirstTabArr.Length; i++)
            {
                FirstTabArr[i].SetChooseState(i == curFirstTabIndex);
            }

            // Tab 0 is decoration mode. Any other index is passed to the manager as a TrimClassify
            // and also selects the trim list.
            if (targetIndex == 0)
            {
                HomeStarDesignManager.Ins.SetDecorateBtnDecorateState(true);
                HomeStarDesignManager.Ins.ExitAllWallDecorateState();
                objScrollDecorate.SetActive(true);
                objSecondLabel.SetActive(true);
                objScrollTrim.SetActive(false);
                // With forceRefresh the fill is skipped, because InitRoomData immediately calls
                // ChooseSecondLabel, which fills the scroller.
                if (!forceRefresh) SetScrollDecorateData();
            }
            else
            {
                HomeStarDesignManager.Ins.SetDecorateBtnDecorateState(false);
                HomeStarDesignManager.Ins.EnterWallDecorateState((TrimClassify)curFirstTabIndex);
                objScrollDecorate.SetActive(false);
                objSecondLabel.SetActive(false);
                objScrollTrim.SetActive(true);
                SetScrollTrimData();
            }
        }

        public void ClickDecoratePos(DecoratePosInfo PosInfo)
        {
            // Jumps to the label of the clicked position's current item. The pull-up uses
            // forcePull, so it can cut off a pull-down that is still playing.
            ChooseSecondLabel(Client.Ins.Home.GetDecorateItemData(PosInfo.DecorateItemID).SecondLabel);
            OnBtnPullUpClick(true);
        }

        public void ChooseSecondLabel(int targetIndex, bool forceRefresh = false)
        {
            Debug.Log("选中第" + targetIndex.ToString() + "个二级页签");
            // The scroller is refilled only when the label actually changes or forceRefresh is
            // set.
            if ((!forceRefresh) && (curSecondLabelIndex == targetIndex)) return;

            curSecondLabelIndex = targetIndex;

            for (int i = 0; i < SecondLabelArr.Length; i++)
            {
                SecondLabelArr[i].SetChooseState(i == curSecondLabelIndex);
            }
            SetScrollDecorateData();
        }
        #endregion

        #region Init Data
        /// <summary>
        /// Rebuilds the label-to-position map and the decoration lists for the current room. It
        /// shows only labels that own a position and selects the lowest of them.
        /// </summary>
        public virtual void InitRoomData()
        {
            RoomInfo room = module.CurActivityRoomInfo;
            for (int i = 0; i < SecondLabelArr.Length; i++)
            {
                SecondLabelArr[i].gameObject.SetActive(false);
            }
            EveryPageDecoratePosInfo = new Dictionary<int, DecoratePosInfo>();
            // Sentinel value. If the room has no positions it stays above any label index, and the
            // else branch below shows an empty list.
            int minSecondLabel = 9999;
            foreach (var pair in room.DecoratePosInfoDict)
            {
                DecoratePosData PosData = Client.Ins.Home.GetDecoratePosData(pair.Key);
                DecorateItemData ItemData = Client.Ins.Home.GetDecorateItemData(PosData.DefaultItem);

                // Dictionary.Add throws if two positions' default items share a second label, so
                // each label may own at most one position.
                EveryPageDecoratePosInfo.Add(ItemData.SecondLabel, pair.Value);

                // The item's SecondLabel must be a valid SecondLabelArr index.
                SecondLabelArr[ItemData.SecondLabel].gameObject.SetActive(true);

                if (minSecondLabel > ItemData.SecondLabel)
                {
                    minSecondLabel = ItemData.SecondLabel;
                }
            }
            // The decoration lists must exist before ChooseFirstTab and ChooseSecondLabel read
            // them.
            InitDecorateOSAData();
            ChooseFirstTab(0, true);
            if (minSecondLabel < SecondLabelArr.Length)
            {
                ChooseSecondLabel(minSecondLabel, true);
            }
            else
            {
                OSA_DecorateScroller.SetDatas(new List<DecorateItemInfo>());
            }
        }

        /// <summary>
        /// Fills one list per label with bag items that can supply at least one position from the
        /// manager's supply set.
        /// </summary>
        public virtual void InitDecorateOSAData()
        {
            OSA_DecorateDataDict = new Dictionary<int, List<StarDecorateCellInfo>>();
            for (int i = 0; i < SecondLabelArr.Length; i++)
            {
                OSA_DecorateDataDict.Add(i, new List<StarDecorateCellInfo>());
            }

            //不能重复添加
            var supplyPos = HomeStarDesignManager.Ins.GetSupplyDecoratePos();
            foreach (var item in module.ActivityDecorateBag)
            {
                DecorateItemData ItemData = Client.Ins.Home.GetDecorateItemData(item.Value.DecorateItemID);

                foreach (var pos in ItemData.SupplyPos)
                {
                    if (supplyPos.Contains(pos))
                    {
                        // ItemData.SecondLabel must be below SecondLabelArr.Length, or the
                        // dictionary lookup throws.
                        InsertSort(OSA_DecorateDataDict[ItemData.SecondLabel], new StarDecorateCellInfo(item.Value));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sorts trim bag items into lists keyed 1 to 3 by their WallType values, and zeroes both
        /// placement counters.
        /// </summary>
        public virtual void InitTrimOSAData()
        {
            OSA_TrimDataDict = new Dictionary<int, List<StarTrimCellInfo>>();
            for (int i = 1; i <= 3; i++)
            {
                OSA_TrimDataDict.Add(i, new List<StarTrimCellInfo>());
            }

            trimPutNumWall = 0;
            trimPutNumFloor = 0;
            foreach (var item in module.ActivityTrimBag)
            {
                TrimData trimData = Client.Ins.Home.GetTrimData(item.Value.TrimID);
                // A trim can land in several lists. WallType 1 or 2 goes to Wall, 3 goes to key 3,
                // and 0 goes to Floor. For example, {0,1} gives one Wall cell and one Floor cell,
                // and {1,2} gives a single Wall cell.
                if ((trimData.WallType.Contains(1)) || (trimData.WallType.Contains(2)))
                {
                    // The TrimClassify casts here must land on keys 1 to 3, or the lookup throws.
                    InsertSort(OSA_TrimDataDict[(int)TrimClassify.Wall], new StarTrimCellInfo(item.Value, trimData));
                }
                if (trimData.WallType.Contains(3))
                {
                    InsertSort(OSA_TrimDataDict[3], new StarTrimCellInfo(item.Value, trimData));
                }
                if (trimData.WallType.Contains(0))
                {
                    InsertSort(OSA_TrimDataDict[(int)TrimClassify.Floor], new StarTrimCellInfo(item.Value, trimData));
                }
            }
            // Refreshes the limit texts with the counters just zeroed.
            RefreshTrimLimit();
        }

        //排序
        public void InsertSort(List<StarDecorateCellInfo> list, StarDecorateCellInfo item)
        {
            // Insertion step for a list that is already ascending. It appends the item, then swaps
            // it toward the front while it is smaller than its neighbour, and stops at the first
            // neighbour that is not larger. Equal items keep their arrival order. Example: [2,5,7]
            // plus 4 becomes [2,5,7,4], then [2,5,4,7], then [2,4,5,7], and the loop stops because
            // 4 < 2 is false.
            list.Add(item);
            for (int i = list.Count - 1; i > 0; i--)
            {
                if (list[i] < list[i - 1])
                {
                    var t = list[i - 1];
                    list[i - 1] = list[i];
                    list[i] = t;
                }
                else
                {
                    break;
                }
            }
        }

        public void InsertSort(List<StarTrimCellInfo> list, StarTrimCellInfo item)
        {
            // Same insertion step as the decoration overload, ordered by the trim cell's <
            // operator.
            list.Add(item);
            for (int i = list.Count - 1; i > 0; i--)
            {
                if (list[i] < list[i - 1])
                {
                    var t = list[i - 1];
                    list[i - 1] = list[i];
                    list[i] = t;
                }
                else
                {
                    break;
                }
            }
        }

        public void SetScrollDecorateData()
        {
            // The unfiltered case hands over the stored list itself. The filtered case builds a
            // fresh list of items sharing at least one bit with the mask. Example: mask 0b000101
            // keeps an item with styleBit 0b000100 and drops 0b000010; a mask of 0 yields an empty
            // list. curSecondLabelIndex must be a key, so calling this while it is -1 throws.
            if (styleChooseBit == AllStyleBit)
            {
                OSA_DecorateScroller.SetDatas(OSA_DecorateDataDict[curSecondLabelIndex]);
            }
            else
            {
                List<StarDecorateCellInfo> targetDecorateInfo = new List<StarDecorateCellInfo>();
                foreach (var item in OSA_DecorateDataDict[curSecondLabelIndex])
                {
                    if ((item.styleBit & styleChooseBit) != 0)
                    {
                        targetDecorateInfo.Add(item);
                    }
                }
                OSA_DecorateScroller.SetDatas(targetDecorateInfo);
            }
        }

        public void SetScrollTrimData()
        {
            // Same filtering as the decoration list, but the list is chosen by curFirstTabIndex,
            // which must be 1 to 3.
            if (styleChooseBit == AllStyleBit)
            {
                OSA_TrimScroller.SetDatas(OSA_TrimDataDict[curFirstTabIndex]);
            }
            else
            {
                List<StarTrimCellInfo> targetDecorateInfo = new List<StarTrimCellInfo>();
                foreach (var item in OSA_TrimDataDict[curFirstTabIndex])
                {
                    if ((item.styleBit & styleChooseBit) != 0)
                    {
                        targetDecorateInfo.Add(item);
                    }
                }
                OSA_TrimScroller.SetDatas(targetDecorateInfo);
            }
        }

        public void RefreshScrollDecorate()
        {
            // Redraws the scroller's existing data without changing the list.
            OSA_DecorateScroller.Refresh();
        }

        public void RefreshScrollTrim()
        {
            OSA_TrimScroller.Refresh();
        }

        /// <summary>
        /// Keeps only cells whose type is TRIMBAG and returns their bag infos in input order. An
        /// empty input gives an empty list.
        /// </summary>
        public List<TrimBagInfo> GetTrimBagInfoFromOSA(List<TrimCellInfo> decorateCells)
        {
            List<TrimBagInfo> DecorateBagInfoList = new List<TrimBagInfo>();
            foreach (var item in decorateCells)
            {
                if (item.CellType == TrimType.TRIMBAG)
                {
                    DecorateBagInfoList.Add(item.ItemBagInfo);
                }
            }
            return DecorateBagInfoList;
        }

        //Dict取值
        public DecoratePosInfo GetCurPageDecoratePosInfo()
        {
            // Returns null after logging an error when the label owns no position, so callers must
            // handle null.
            if (EveryPageDecoratePosInfo.ContainsKey(curSecondLabelIndex))
            {
                return EveryPageDecoratePosInfo[curSecondLabelIndex];
            }
            Debug.LogError("当前页没有固定装饰位:" + curSecondLabelIndex.ToString());
            return null;
        }

        public DecoratePosInfo GetDecoratePosInfoBySecondLabelIndex(int index)
        {
            if (EveryPageDecoratePosInfo.ContainsKey(index))
            {
                return EveryPageDecoratePosInfo[index];
            }
            Debug.LogError("当前页没有固定装饰位:" + index.ToString());
            return null;
        }

        public TrimClassify GetCurEditTrimType()
        {
            // Gives the cast of 0 while in decoration mode.
            return (TrimClassify)curFirstTabIndex;
        }
        #endregion

        #region OnBtnClick
        public virtual void OnBtnSubmitClick()
        {
            Debug.Log("提交设计");
            // The score is recalculated before the zero check. A total of 0 only shows a tip and
            // sends nothing.
            HomeStarDesignManager.Ins.CalculateScore();
            if (HomeStarDesignManager.Ins.ScoreTotal == 0)
            {
                CommonTip.Show(LocalizedUtil.T("HomeStar_NoChanges_SubmitTip"), false);
            }
            else
            {
                Client.Ins.HomeStarDesign.SubmitScore(HomeStarDesignManager.Ins.ScoreTotal, (data) =>
                {
                    Debug.Log(data);
                    bool isBest = data["best"].OptBool(true);
                    int toRank = data["upRank"].OptInt();
                    int curRank = data["curRank"].OptInt();
                    int lastOwner = data["times"].OptInt();

                    // After the server replies, decorate state ends, the task event fires and the
                    // menu steps back before the result board opens.
                    HomeStarDesignManager.Ins.ExitDecorateState();
                    TaskEvent.EventCompleteStarDesign.Trigger();
                    UIMod<ModMenu>.Ins.Back();
                    CalculateScoreBoard.Show(isBest, toRank, curRank, lastOwner);
                });
            }
        }

        public void OnBtnSubmitGrayClick()
        {
            CommonTip.Show(LocalizedUtil.T("HomeStar_NoChanges_SubmitTip"), false);
        }

        public void OnBtnResetClick()
        {
            HomeSDResetDialog.Show();
        }

        /// <summary>
        /// Re-runs the OnShow setup except the event registration and preference creation. Target
        /// preference items are kept and only their counts are cleared.
        /// </summary>
        public void ResetUI()
        {
            SetStyleChooseUIOpen(true);
            ChooseAllStyle();

            InitTrimOSAData();
            InitRoomData();

            ResetTargetPreferenceItem();

            SetBtnSaveState(false);
        }

        public void OnBtnResetGrayClick()
        {
            CommonTip.Show(LocalizedUtil.T("HomeStar_NoChanges_ResetTip"), false);
        }

        public void OnBtnCloseClick()
        {
            HomeSDExitDialog.Show();
        }

        public void OnBtnPullDownClick()
        {
            // Acts only while the panel is up and no panel tween is playing. It hides the style
            // panel and slides 500 units down over 0.5 s.
            if (!isDecorateBGUp) return;
            if ((anim_BGMove != null) && (anim_BGMove.IsPlaying()))
            {
                Debug.Log("上拉的时候不能下拉");
                return;
            }
            isDecorateBGUp = false;
            obj_Style.SetActive(false);
            anim_BGMove.Kill();
            anim_BGMove = DOTween.Sequence();

            anim_BGMove.Append(Trans_DecorateBG.DOAnchorPosY(DecorateBGOriginPosY - 500, 0.5f));
        }

        public void OnBtnPullUpClick(bool forcePull = false)
        {
            // forcePull skips the playing check, and the Kill below stops an unfinished pull-down
            // before the upward tween starts.
            if (isDecorateBGUp) return;
            if ((!forcePull) && (anim_BGMove != null) && (anim_BGMove.IsPlaying()))
            {
                Debug.Log("下拉的时候不能上拉");
                return;
            }

            isDecorateBGUp = true;
            obj_Style.SetActive(true);
            anim_BGMove.Kill();
            anim_BGMove = DOTween.Sequence();

            anim_BGMove.Append(Trans_DecorateBG.DOAnchorPosY(DecorateBGOriginPosY, 0.5f));
        }

        public void OnBtnPullLeftClick()
        {
            // Slides the preference panel left by its own width over 0.6 s. The pull-right button
            // appears only after the slide completes.
            if (!isPreferenceBGIn) return;
            if ((anim_PreferenceMove != null) && (anim_PreferenceMove.IsPlaying()))
            {
                Debug.Log("右拉的时候不能左拉");
                return;
            }

            isPreferenceBGIn = false;
            anim_PreferenceMove.Kill();
            anim_PreferenceMove = DOTween.Sequence();

            anim_PreferenceMove.Append(Trans_Preference.DOAnchorPosX(-Trans_Preference.rect.width, 0.6f)).OnComplete(() =>
            {
                BtnPullRight.SetActive(true);
            });
        }

        public void OnBtnPullRightClick()
        {
            if (isPreferenceBGIn) return;
            if ((anim_PreferenceMove != null) && (anim_PreferenceMove.IsPlaying()))
            {
                Debug.Log("左拉的时候不能右拉");
                return;
            }

            // The button hides at once, so it cannot be pressed again while the panel slides back
            // to x 0.
            BtnPullRight.SetActive(false);
            isPreferenceBGIn = true;
            anim_PreferenceMove.Kill();
            anim_PreferenceMove = DOTween.Sequence();

            anim_PreferenceMove.Append(Trans_Preference.DOAnchorPosX(0f, 0.6f));
        }
        #endregion

        #region Save

        /// <summary>
        /// The event arguments are ignored, so any room change counts as an unsaved edit.
        /// </summary>
        public void OnHaveSave(ClientEvent clientEvent = null, object[] args = null)
        {
            SetBtnSaveState(true);
        }

        public void SetBtnSaveState(bool haveSave)
        {
            // Exactly one object of each submit and reset pair is active.
            obj_Submit.SetActive(haveSave);
            obj_Reset.SetActive(haveSave);
            obj_SubmitGray.SetActive(!haveSave);
            obj_ResetGray.SetActive(!haveSave);
        }
        #endregion

        #region 墙砖地砖数量
        public void UseTrim(int trimID)
        {
            // At guide step 12 the call-for-ideas manager places the trim and the guide advances.
            // Trim state is not entered and the board content stays visible.
            if (Client.Ins.Guide.Guide28.IsStayGuide(12))
            {
                HomeCallForIdeasManager.Ins.AutoCreateEditorTrim(trimID);
                Client.Ins.Guide.Guide28.NextGuide();
            }
            else
            {
                HomeStarDesignManager.Ins.CreateEditorTrim(trimID, (TrimClassify)curFirstTabIndex);
                EnterTrimState();
            }
        }

        public void EnterTrimState()
        {
            // Hides the board content while a trim is placed in the scene. ExitTrimState shows it
            // again and refreshes the list and limit texts.
            content.gameObject.SetActive(false);
            HomeStarDesignManager.Ins.SetTrimBtnDecorateState(false, (TrimClassify)curFirstTabIndex);
        }

        public void ExitTrimState()
        {
            content.gameObject.SetActive(true);
            HomeStarDesignManager.Ins.SetTrimBtnDecorateState(true, (TrimClassify)curFirstTabIndex);
            RefreshScrollTrim();
            RefreshTrimLimit();
        }

        public void RefreshTrimLimit()
        {
            StarDesignData design = module.GetCurActivityData();
            foreach (var txt in txtTrimLimitWall)
            {
                // Shows placed over maximum; for example, 3 walls placed with a limit of 10 gives
                // "(3/10)".
                txt.text = string.Format("({0}/{1})", trimPutNumWall, design.MaxTrimWallNum);
            }
            foreach (var txt in txtTrimLimitFloor)
            {
                txt.text = string.Format("({0}/{1})", trimPutNumFloor, design.MaxTrimFloorNum);
            }
        }

        public virtual void ChangeTrimUseNum(int trimID, int deltaNum)
        {
            // The counter is chosen by the current tab, not the trim. On tab 3 neither counter
            // moves, but the preference still updates.
            if (curFirstTabIndex == (int)TrimClassify.Wall)
            {
                trimPutNumWall += deltaNum;
            }
            else if (curFirstTabIndex == (int)TrimClassify.Floor)
            {
                trimPutNumFloor += deltaNum;
            }

            // Only the sign matters here: a positive delta adds 1 to each matching target item and
            // any other delta removes 1. A delta of 2 thus adds 2 to the wall count but only 1 to
            // the target count.
            if (deltaNum > 0)
            {
                Ins.CheckTargetPreferenceUse(trimID);
            }
            else
            {
                Ins.CheckTargetPreferenceRemove(trimID);
            }
        }

        public bool CanPutTrimWithLimit()
        {
            StarDesignData design = module.GetCurActivityData();
            if (curFirstTabIndex == (int)TrimClassify.Wall)
            {
                // A strict comparison, so placement is refused once the count reaches the maximum.
                // Tabs other than Wall and Floor give false.
                return trimPutNumWall < design.MaxTrimWallNum;
            }
            else if (curFirstTabIndex == (int)TrimClassify.Floor)
            {
                return trimPutNumFloor < design.MaxTrimFloorNum;
            }

            return false;
        }

        public bool CanPutTrimWithLimit(int trimID)
        {
            StarDesignData design = module.GetCurActivityData();
            TrimClassify trimType;
            // The type comes from the trim data rather than the tab. A WallType containing 0
            // counts as floor even if it also lists wall types.
            if (Client.Ins.Home.GetTrimData(trimID).WallType.Contains(0))
            {
                trimType = TrimClassify.Floor;
            }
            else
            {
                trimType = TrimClassify.Wall;
            }

            if (trimType == TrimClassify.Wall)
            {
                return trimPutNumWall < design.MaxTrimWallNum;
            }
            else if (trimType == TrimClassify.Floor)
            {
                return trimPutNumFloor < design.MaxTrimFloorNum;
            }

            return false;
        }
        #endregion

        #region 风格选择
        public void OnBtnStyleSwitchClick()
        {
            SetStyleChooseUIOpen(!isStyleChooseOpen);
        }

        public void SetStyleChooseUIOpen(bool isOpen)
        {
            // At guide step 2 the call only advances the guide and leaves the panel unchanged.
            // This includes the calls made from OnShow and ResetUI.
            if (Client.Ins.Guide.Guide28.IsStayGuide(2))
            {
                Client.Ins.Guide.Guide28.NextGuide();
                return;
            }
            isStyleChooseOpen = isOpen;
            obj_StyleChoose.SetActive(isStyleChooseOpen);
        }

        public void OnBtnAllStyleClick()
        {
            // Restores the full mask and refills whichever list the current tab shows.
            ChooseAllStyle();
            if (curFirstTabIndex == 0)
            {
                SetScrollDecorateData();
            }
            else
            {
                SetScrollTrimData();
            }
        }

        private void ChooseAllStyle()
        {
            foreach (var item in StyleChooseItem)
            {
                item.SetChooseState(true);
            }
            styleChooseBit = AllStyleBit;
        }

        public void OnBtnOneStyleClick(int index)
        {
            // Reads the item's current choose state and mirrors it into bit index. Example:
            // deselecting index 3 from 63 gives 63 & ~8 = 55.
            if (StyleChooseItem[index].IsChoose)
            {
                styleChooseBit |= (1 << index);
            }
            else
            {
                styleChooseBit &= (~(1 << index));
            }
            if (curFirstTabIndex == 0)
            {
                SetScrollDecorateData();
            }
            else
            {
                SetScrollTrimData();
            }
        }
        #endregion

        #region 偏好

        /// <summary>
        /// Splits StylePreference by sign into style indices. Positive values go to the positive
        /// slots as they are, and negative values go to the negative slots as magnitudes; zeros are
        /// skipped. Example: [2,0,-1] gives Init(0,2,true) and Init(2,1,false). Unused slots are
        /// hidden, and entries beyond the slot count are not shown.
        /// </summary>
        public void InitPreference()
        {
            StarDesignData design = module.GetCurActivityData();
            List<int> positiveList = new List<int>();
            List<int> negativeList = new List<int>();

            for (int i = 0; i < design.StylePreference.Count; i++)
            {
                if (design.StylePreference[i] > 0)
                {
                    positiveList.Add(i);
                }
                else if (design.StylePreference[i] < 0)
                {
                    negativeList.Add(i);
                }
            }
            for (int i = 0; i < StylePreference_ItemPositive.Length; i++)
            {
                if (i < positiveList.Count)
                {
                    StylePreference_ItemPositive[i].gameObject.SetActive(true);
                    StylePreference_ItemPositive[i].Init(positiveList[i], design.StylePreference[positiveList[i]], true);
                }
                else
                {
                    StylePreference_ItemPositive[i].gameObject.SetActive(false);
                }
            }
            // With no negative styles the divider and the negative group are hidden. Otherwise
            // Line3 replaces Line2 when either side has exactly three entries.
            if (negativeList.Count == 0)
            {
                StylePreference_ObjLine.SetActive(false);
                StylePreference_ObjNegative.SetActive(false);
            }
            else
            {
                StylePreference_ObjLine.SetActive(true);
                StylePreference_ObjNegative.SetActive(true);
                if ((positiveList.Count == 3) || (negativeList.Count == 3))
                {
                    StylePreference_ObjLine2.SetActive(false);
                    StylePreference_ObjLine3.SetActive(true);
                }
                else
                {
                    StylePreference_ObjLine2.SetActive(true);
                    StylePreference_ObjLine3.SetActive(false);
                }
                for (int i = 0; i < StylePreference_ItemNegative.Length; i++)
                {
                    if (i < negativeList.Count)
                    {
                        StylePreference_ItemNegative[i].gameObject.SetActive(true);
                        StylePreference_ItemNegative[i].Init(negativeList[i], -design.StylePreference[negativeList[i]], false);
                    }
                    else
                    {
                        StylePreference_ItemNegative[i].gameObject.SetActive(false);
                    }
                }
            }

            // A new item is instantiated for each target on every call. TargetPreference is read
            // at the same index, so it must be at least as long as TargetItems. A zero value is
            // passed as 0 with the negative flag.
            TargetPreference_Item = new List<StarTargetPreference>();
            for (int i = 0; i < design.TargetItems.Count; i++)
            {
                var targetPreference = Instantiate(TargetPreference_ItemPrefab, TargetPreference_Root).GetComponent<StarTargetPreference>();
                var num = design.TargetPreference[i];
                if (num > 0)
                {
                    targetPreference.Init(design.TargetItems[i], num, true);
                }
                else
                {
                    targetPreference.Init(design.TargetItems[i], -num, false);
                }

                TargetPreference_Item.Add(targetPreference);
            }
        }

        public void CheckTargetPreferenceUse(int id)
        {
            // Every item with a matching ID changes, so duplicate IDs each get counted.
            foreach (var item in TargetPreference_Item)
            {
                if (item.ID == id)
                {
                    item.ChangeUseNum(1);
                }
            }
        }

        public void CheckTargetPreferenceRemove(int id)
        {
            foreach (var item in TargetPreference_Item)
            {
                if (item.ID == id)
                {
                    item.ChangeUseNum(-1);
                }
            }
        }

        private void ResetTargetPreferenceItem()
        {
            // Only the counts are cleared; the instantiated items stay under the root.
            foreach (var item in TargetPreference_Item)
            {
                item.ResetUseNum();
            }
        }

        #endregion
    }
}
