/*
 * Runs the home decoration sell board, where owned decorations and trims are sorted, split into
 * pages of ten per tab, and picked for sale for exchange points. OnUIShow resets paging state,
 * rebuilds OSA_SellDataDict from the home bags and opens the requested tab, which hands that tab's
 * pages to the MidScroller. Other code adds picked items through AddToSellList and
 * RefreshSellDiscribe; ClickOnConfirmSell then pays out, rebuilds the data and plays a coin flight
 * that counts the total up. Page-button clicks go into a queue that Update drains one smooth
 * scroll at a time, with a mask blocking input until the queue is empty.
 */
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using FX;
using GameClient;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Security;
using AntiCheatValue = XPlugin.Security.AntiCheatValue;
using XUI;

namespace UI
{
    /// <summary>
    /// Single-instance UI board; Show opens it through ModMenu.Cover and passes the tab index that
    /// OnUIShow reads back from its first argument.
    /// </summary>
    public class HomeDecorateSellBoard : SingleUiBehaviour<HomeDecorateSellBoard>
    {
        /// <summary>
        /// Tabs the board opens on (Show); the guide opens it on the All tab.
        /// </summary>
        public static class SellDecorateType
        {
            public const int All = (int)SellType.All;
            public const int Decorate = (int)SellType.Decorate;
            public const int Wall = (int)SellType.Wall;
            public const int Table = (int)SellType.Table;
            public const int Floor = (int)SellType.Floor;
            /// <summary>
            /// Guide steps open the board on the same tab as All.
            /// </summary>
            public const int Guide = All;
        }

        /// <summary>
        /// Stays -1 until OnTabClick picks a tab; SetScrollData reads it as a key into
        /// OSA_SellDataDict.
        /// </summary>
        public int curTabIndex = -1;

        //置换
        public Transform MainContent;    //内容
        public Image Black;              //遮罩背景
        /// <summary>
        /// Items picked for the next sale; ClickOnConfirmSell pays each one for its ChooseNum and
        /// then empties the list.
        /// </summary>
        public List<DecorateSellInfo> NeedSellList = new List<DecorateSellInfo>();
        public GameObject SellContent;
        public GameObject btnConfirm;
        public GameObject btnClose;
        /// <summary>
        /// Running price of the pending sale, changed by RefreshSellDiscribe and set back to 0 only
        /// after a confirmed sale.
        /// </summary>
        private int sellPriceNum = 0;
        public Transform LeftTab;
        //装饰列表
        public GameObject DecorateScroll;
        public MidScroller OSA_DecorateScroll;
        //材质和颜色
        [Header("材质和颜色")]
        public Material MaterialDefault;
        public Material MaterialGray;
        public Color ItemTextColor_Normal;
        public Color ItemTextColor_Rare;
        public Color ItemTextColor_VIP;
        public Color ItemTextColor_Gray;
        //置换点
        public Text MyDecoratePoint;//我的兑换点组件
        /// <summary>
        /// Value shown in MyDecoratePoint, which can lag behind the home's stored points while the
        /// count-up tween runs.
        /// </summary>
        private AntiCheatValue.cint totalExchangePoint;//总兑换积分
        public GameObject FlyAnimTarget;//飞行动画的目标
        /// <summary>
        /// Count-up tween kept so a new sale can kill the old one before starting another.
        /// </summary>
        private TweenerCore<int, int, NoOptions> animNumScroll;
        public Text SellNum;
        //兑换点飞行特效
        public GameObject FlyAnimObject;
        public GameObject EffectFather;

        // 页签
        [Header("页签")]
        public Image ImgPageLeft; // 上一页
        public Image ImgPageLeft10; // 左10页
        public Text TxtPageLeft10;
        public Text TxtPageNum;
        public Image ImgPageRight; // 下一页
        public Image ImgPageRight10; // 右10页
        public Text TxtPageRight10;
        public Color PageGrayButtonColor;
        public Color PageGrayTextColor;
        public Color PageLightButtonColor;
        public Color PageLightTextColor;

        // 置换点
        [Header("置换点")]
        public RectTransform DecoratePointRect;

        private DateTime lastClickTime;
        /// <summary>
        /// Scroll duration in seconds for the last queued page change, taken from the gap between
        /// clicks and capped at maxSwitchPictureTime.
        /// </summary>
        private float clickSpeed;
        public static readonly float maxSwitchPictureTime = 1f;
        /// <summary>
        /// Pending page jumps, played one at a time by RefreshPictureActOperate.
        /// </summary>
        private Queue<ScrollOperate> pictureChangeOperate;
        /// <summary>
        /// True while a smooth scroll runs, so no other queued jump starts.
        /// </summary>
        private bool isChangingPage;

        // 加载遮罩
        public GameObject ObjScrollMask;
        /// <summary>
        /// Tab index to the pages of that tab; each inner list is one page of up to ten items.
        /// </summary>
        public Dictionary<int, List<List<DecorateSellInfo>>> OSA_SellDataDict;

        public static void Show(int index = 0)
        {
            XUI.UIMod<ModMenu>.Ins.Cover(new[] { "UI/HomeDecorateSellBoard" }, false, new object[] { index });
        }
        
        /// <summary>
        /// Paging state is reset before OnTabClick because that call resets the scroller and
        /// refreshes the page buttons. The cast of agrs[0] needs the int that Show always passes.
        /// </summary>
        public override void OnUIShow(params object[] agrs)
        {
            base.OnUIShow();
            RefreshSellExchangePoint();
            RefreshTotalExchangePoint();
            EffectFather.SetActive(true);
            
            clickSpeed = 1;
            lastClickTime = System.DateTime.Now;
            pictureChangeOperate = new Queue<ScrollOperate> { };
            isChangingPage = false;
            ObjScrollMask.SetActive(false);

            InitSellData();
            // Opens the tab the caller asked for and shows its first page.
            OnTabClick((int)agrs[0]);

            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
        }
        private void Update()
        {
            // Drains at most one queued page jump per frame, and only when no scroll is running.
            RefreshPictureActOperate();
        }

        private void RefreshSellExchangePoint()
        {
            // Rebuilds the points area's layout at once instead of waiting for the next layout
            // pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(DecoratePointRect);
            SellNum.text = sellPriceNum.ToString();
        }

        /// <summary>
        /// Rebuilt from the home bags each time it is called, so all earlier page data is dropped.
        /// </summary>
        public void InitSellData()
        {
            List<DecorateSellInfo> sellInfos = new List<DecorateSellInfo>();
            OSA_SellDataDict = new Dictionary<int, List<List<DecorateSellInfo>>>();

            // Five tab keys, 0 to 4, which the (int)sellType lookups below depend on.
            for (int i = 0; i < 5; i++)
            {
                // k,v [0,所有物品列表][1，家具列表][2，墙纸列表][3，地毯列表][4，摆件列表]
                OSA_SellDataDict.Add(i, new List<List<DecorateSellInfo>>());
            }

            foreach (var item in Client.Ins.Home.Vo.DecorateItemBagInfoDict)
            {
                DecorateSellInfo tempInfo = new DecorateSellInfo(item.Value);
                tempInfo.sellType = SellType.Decorate;
                // Each insert keeps sellInfos sorted, so pages are filled in sorted order.
                InsertSort(sellInfos, tempInfo);
            }

            foreach (var item in Client.Ins.Home.Vo.TrimBagInfoDict)
            {
                TrimData tempTrimData = Client.Ins.Home.GetTrimData(item.Value.TrimID);
                DecorateSellInfo tempTrimInfo = new DecorateSellInfo(item.Value);

                // These checks run in order and each later match overwrites the earlier one. A
                // trim whose WallType holds both 1 and 0 ends up as Floor, and 3 beats 1 or 2.
                if (tempTrimData.WallType.Contains(1) || tempTrimData.WallType.Contains(2))
                {
                    tempTrimInfo.sellType = SellType.Wall;
                }

                if (tempTrimData.WallType.Contains(3))
                {
                    tempTrimInfo.sellType = SellType.Table;
                }

                if (tempTrimData.WallType.Contains(0))
                {
                    tempTrimInfo.sellType = SellType.Floor;
                }

                InsertSort(sellInfos, tempTrimInfo);
            }

            foreach (var item in sellInfos)
            {
                // An item lands on its own tab and also on tab 0. Items whose type is already 0
                // skip the second add so they do not show twice there.
                AddItemDataToOSAList(item, OSA_SellDataDict[(int)item.sellType]);
                if ((int)item.sellType!= 0)
                    AddItemDataToOSAList(item, OSA_SellDataDict[0]);
            }
        }

        /// <summary>
        /// One pass of insertion sort using DecorateSellInfo's &lt; operator. The new item is
        /// appended and swapped left while it is smaller than its neighbour. With [2,5,7] and 4,
        /// the 4 swaps past 7, stops at 5 and gives [2,4,5,7]. The scan stops at the first
        /// neighbour that is not larger, so equal items keep their insertion order and the list
        /// must already be sorted.
        /// </summary>
        public void InsertSort(List<DecorateSellInfo> list,DecorateSellInfo item)
        {
            list.Add(item);
            for (int i = list.Count - 1; i > 0; i--)
            {
                if (list[i] < list[i - 1])
                {
                    var temp = list[i - 1];
                    list[i - 1] = list[i];
                    list[i] = temp;
                }
                else
                {
                    break;
                }
            }
        }

        // 每10个物品分为一组
        public void AddItemDataToOSAList(DecorateSellInfo curInfo, List<List<DecorateSellInfo>> OSAList)
        {
            // A new page starts when there is none yet or the last one already holds ten.
            // Twenty-three items give pages of 10, 10 and 3.
            if (OSAList.Count == 0||OSAList[OSAList.Count - 1].Count >= 10)
            {
                OSAList.Add(new List<DecorateSellInfo>());
            }
            OSAList[OSAList.Count - 1].Add(curInfo);
        }

        // 填充游戏滚动栏数据
        public void SetScrollData()
        {
            // RefreshPageButton is passed as the scroller's callback so the page label follows
            // drags as well as button clicks.
            OSA_DecorateScroll.SetDatas(OSA_SellDataDict[curTabIndex], RefreshPageButton);
            OSA_DecorateScroll.SetIndex(0);
            RefreshPageButton();
        }

        public void RefreshScroller() => OSA_DecorateScroll.Refresh(false, false);

        /// <summary>
        /// SetSelectTab must run first because SetScrollData reads curTabIndex.
        /// </summary>
        public void OnTabClick(int index)
        {
            SetSelectTab(index);
            SetScrollData();
        }

        /// <summary>
        /// Each tab child holds a selected visual at child 0 and an unselected one at child 1. An
        /// index outside the children leaves every tab unselected.
        /// </summary>
        private void SetSelectTab(int index)
        {
            curTabIndex = index;
            for (int i = 0; i < LeftTab.childCount; i++)
            {
                if (i == index)
                {
                    LeftTab.GetChild(i).GetChild(0).gameObject.SetActive(true);
                    LeftTab.GetChild(i).GetChild(1).gameObject.SetActive(false);
                }
                else
                {
                    LeftTab.GetChild(i).GetChild(0).gameObject.SetActive(false);
                    LeftTab.GetChild(i).GetChild(1).gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// 点击置换按钮
        /// </summary>
        public void ClickOnConfirmSell()
        {
            if (NeedSellList.Count == 0)
                return;

            foreach (var item in NeedSellList)
            {
                if (item.isTrim)
                {
                    // Stock drops by the chosen count, and the home gains count times the unit
                    // SellPrice, cast to int. Three items at 12 each add 36 points.
                    item.TrimBagInfo.AddNum(-item.ChooseNum);
                    Client.Ins.Home.AddExchangePoint(item.ChooseNum * (int)item.TrimData.SellPrice);
                }
                else
                {
                    item.DecorateBagInfo.AddNum(-item.ChooseNum);
                    Client.Ins.Home.AddExchangePoint(item.ChooseNum * (int)item.DecorateData.SellPrice);
                }
            }

            //清空需要出售的清单
            NeedSellList.Clear();
            sellPriceNum = 0;

            //展示兑换点飞行动画
            ClickConfirmSellRefreshOSAData();
            RefreshSellExchangePoint();
            // The shown total is not refreshed here; the coin animation counts it up to the new
            // value.
            StartCoroutine(ExchangePointFlyAnim(8));

            Debug.LogError("出售装饰物");

            GameClient.TaskEvent.EventSellFurniure.Trigger(-1);
            GameClient.TaskEvent.EventSellFurniure.Trigger(-2);
        }

        /// <summary>
        /// 点击确认置换按钮，刷新其他ScrollView
        /// </summary>
        public void ClickConfirmSellRefreshOSAData()
        {
            InitSellData();
            SetScrollData();

            // Moves the guide on if it is waiting at small step 17 of big step 8.
            GuideToNext(17);
        }

        /// <summary>
        /// 添加物品到需卖表中
        /// </summary>
        public void AddToSellList(DecorateSellInfo data)
        {
            // Duplicates are rejected through List.Contains, so the same entry can only be paid
            // once per sale.
            if (NeedSellList.Contains(data))
            {
                Debug.LogError("重复添加");
                return;
            }
            NeedSellList.Add(data);
        }

        /// <summary>
        /// 移除待出售物品
        /// </summary>
        public void RemoveFromSellList(DecorateSellInfo data)
        {
            if (!NeedSellList.Contains(data))
            {
                Debug.LogError("移除不存在的元素");
                return;
            }
            NeedSellList.Remove(data);
        }

        /// <summary>
        /// 刷新出售描述
        /// </summary>
        public void RefreshSellDiscribe(int numPrice)
        {
            sellPriceNum += numPrice;
            SellNum.text = sellPriceNum.ToString();
            RefreshSellExchangePoint();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
        }

        /// <summary>
        /// The guide is checked for step 18 only after ModMenu.Back, and the home board's dialog
        /// queue is checked last.
        /// </summary>
        public void ClickOnClose()
        {
            EffectFather.SetActive(false);
            HideGuideDialogs();
            XUI.UIMod<ModMenu>.Ins.Back(true);
            Singleton<AudioManager>.Ins.CloseDialogAudioClip();
            GuideToNext(18);
            HomeMainBoard.Ins.DelayCheckDialogQueue();
        }

        /// <summary>
        /// The tip mask and UI tip are only closed while the guide is on big step 8, and each only
        /// if its instance exists.
        /// </summary>
        private void HideGuideDialogs()
        {
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8)
            {
                if (BlackTipMask.Ins)
                {
                    BlackTipMask.Ins.CloseDialog();
                }
                if (TipsManager.Ins)
                {
                    TipsManager.Ins.DespawnUITip();
                }
            }
        }

        /// <summary>
        /// The guide advances one step only when it is on big step 8 and its small step equals the
        /// given step.
        /// </summary>
        private void GuideToNext(int step)
        {
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8
                && Client.Ins.Guide.NowGuidingSmallStep(8) == step)
            {
                Client.Ins.Guide.Guide9.UpStep(1);
                Client.Ins.Guide.Guide9.CheckGuide();
            }
        }

        /// <summary>
        /// 刷新总兑换积分显示
        /// </summary>
        public void RefreshTotalExchangePoint()
        {
            // Shows the stored total at once, with no count-up.
            totalExchangePoint = Client.Ins.Home.Vo.ExchangePoint;
            MyDecoratePoint.text = totalExchangePoint.ToString();
        }
        //兑换点动画
        public IEnumerator ExchangePointFlyAnim(int animNum)
        {
            //存储目标数字
            int nowExchangePoint = Client.Ins.Home.Vo.ExchangePoint;
            //循环生成animNum个动画
            Vector3 startPos = FlyAnimObject.transform.position;
            Vector3 targetPos = FlyAnimTarget.transform.position;
            Vector3 middle = Vector3.Lerp(startPos, targetPos, 0.5f);
            // Lowering the control point by 5 makes the path curve below the straight line between
            // start and target.
            middle.y -= 5;
            //提前生成贝塞尔路径点
            Vector3[] path = new Vector3[30];
            for (int i = 0; i < path.Length; i++)
            {
                // t runs from 1/30 to 1, so the path leaves out the start point the coin is
                // already placed on.
                float t = (float)(i + 1) / path.Length;
                path[i] = EffectManager3D.BezierMath2(startPos, middle, targetPos, t);
            }

            for (int i = 0; i < animNum; i++)
            {
                int index = i;
                var animObj = Instantiate(FlyAnimObject, EffectFather.transform);
                animObj.transform.position = startPos;
                animObj.transform.DOPath(path, 0.6f).OnComplete
                                        (
                                            () =>
                                            {
                                                // Only the first coin to land starts the count-up.
                                                // It lasts 0.1 × (animNum − 1) seconds, so the
                                                // number finishes as the last coin lands. With 8
                                                // coins, the first lands at 0.6 s, the tween runs
                                                // 0.7 s, and the last coin, spawned at 0.7 s, lands
                                                // at 1.3 s.
                                                if (index == 0)
                                                {
                                                    //数字滚动动画
                                                    animNumScroll.Kill();
                                                    animNumScroll = DOTween.To(
                                                        () => (int)totalExchangePoint,
                                                        (x) =>
                                                        {
                                                            totalExchangePoint = x;
                                                            MyDecoratePoint.text = totalExchangePoint.ToString();
                                                        },
                                                        nowExchangePoint, 0.1f * (animNum - 1));
                                                }

                                                Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.lockBreak);
                                                Destroy(animObj);
                                            }
                                        );
                // Spaces coin spawns 0.1 s apart; this spacing is what the count-up duration is
                // matched to.
                yield return new WaitForSeconds(0.1f);
            }
        }
        #region 翻页按钮
        // 刷新页签按钮
        public void RefreshPageButton()
        {
            RefreshPageButton(OSA_DecorateScroll.curItemIndex);
        }

        // 刷新页签按钮
        public void RefreshPageButton(int page)
        {
            // The page text is one-based and shows 0/0 when the tab has no pages. The arrow
            // colours use curItemIndex rather than the page argument.
            int curPage = page + 1;
            int allPage = OSA_DecorateScroll.ItemCount;
            if (allPage == 0) curPage = 0;

            TxtPageNum.text = curPage.ToString() + "/" + allPage.ToString();

            if (OSA_DecorateScroll.curItemIndex <= 0)
            {
                ImgPageLeft.color = PageGrayButtonColor;
                ImgPageLeft10.color = PageGrayButtonColor;
                TxtPageLeft10.color = PageGrayTextColor;
            }
            else
            {
                ImgPageLeft.color = PageLightButtonColor;
                ImgPageLeft10.color = PageLightButtonColor;
                TxtPageLeft10.color = PageLightTextColor;
            }

            // On a one-page tab both directions turn grey because index 0 is both first and last.
            if (OSA_DecorateScroll.curItemIndex >= OSA_DecorateScroll.ItemCount - 1)
            {
                ImgPageRight.color = PageGrayButtonColor;
                ImgPageRight10.color = PageGrayButtonColor;
                TxtPageRight10.color = PageGrayTextColor;
            }
            else
            {
                ImgPageRight.color = PageLightButtonColor;
                ImgPageRight10.color = PageLightButtonColor;
                TxtPageRight10.color = PageLightTextColor;
            }
        }

        // 10.左上一页
        public void OnBtnPageLeftClick()
        {
            if (OSA_DecorateScroll.IsDragOrScroll)
            {
                Debug.Log("拖动时不能点");
                return;
            }
            if (OSA_DecorateScroll.curItemIndex > 0)
            {
                OSA_DecorateScroll.curItemIndex--;
                ClickPageEnQueue();
            }
        }

        // 11.左十页
        public void OnBtnPageLeft10Click()
        {
            if (OSA_DecorateScroll.IsDragOrScroll)
            {
                Debug.Log("拖动时不能点");
                return;
            }
            if (OSA_DecorateScroll.curItemIndex > 0)
            {
                // Jumps back ten pages, stopping at the first page; from page index 3 it lands on
                // 0.
                int resultPage = OSA_DecorateScroll.curItemIndex - 10;
                if (resultPage < 0) resultPage = 0;

                OSA_DecorateScroll.curItemIndex = resultPage;
                ClickPageEnQueue();
            }
        }

        // 12.右下一页
        public void OnBtnPageRightClick()
        {
            if (OSA_DecorateScroll.IsDragOrScroll)
            {
                Debug.Log("拖动时不能点");
                return;
            }
            if (OSA_DecorateScroll.curItemIndex < OSA_DecorateScroll.ItemCount - 1)
            {
                OSA_DecorateScroll.curItemIndex++;
                ClickPageEnQueue();
            }
        }

        // 13.右十页
        public void OnBtnPageRight10Click()
        {
            if (OSA_DecorateScroll.IsDragOrScroll)
            {
                Debug.Log("拖动时不能点");
                return;
            }
            if (OSA_DecorateScroll.curItemIndex < OSA_DecorateScroll.ItemCount - 1)
            {
                // Jumps forward ten pages, stopping at the last; with 25 pages and index 20 it
                // lands on 24.
                int resultPage = OSA_DecorateScroll.curItemIndex + 10;
                if (resultPage > OSA_DecorateScroll.ItemCount - 1) resultPage = OSA_DecorateScroll.ItemCount - 1;

                OSA_DecorateScroll.curItemIndex = resultPage;
                ClickPageEnQueue();
            }
        }
        #endregion // 翻页按钮

        /// <summary>
        /// The click handlers set curItemIndex before calling this, so the queued target is the new
        /// page. The mask blocks input until the queue is drained.
        /// </summary>
        public void ClickPageEnQueue()
        {
            ObjScrollMask.SetActive(true);
            var curTime = DateTime.Now;
            var sumTime = curTime - lastClickTime;
            lastClickTime = curTime;
            float tempTime = (float)sumTime.TotalSeconds;

            // The gap since the previous click becomes the scroll duration, capped at one second.
            // A click 0.3 s after the last one scrolls in about 0.3 s, so fast clicking scrolls
            // faster.
            if (tempTime > maxSwitchPictureTime)
            {
                clickSpeed = maxSwitchPictureTime;
            }
            else
            {
                clickSpeed = tempTime;
            }

            pictureChangeOperate.Enqueue(new ScrollOperate(OSA_DecorateScroll.curItemIndex, clickSpeed));
        }
        public void RefreshPictureActOperate()
        {
            if (pictureChangeOperate.Count == 0) return;
            if (isChangingPage) return;

            // The duration shrinks as more jumps wait: 1.0 with one queued, 0.8 with three, and at
            // least 0.1 once ten or more are queued.
            float scaleSpeed = 1.1f - 0.1f * pictureChangeOperate.Count;

            if (scaleSpeed <= 0) { scaleSpeed = 0.1f; }

            var curOperate = pictureChangeOperate.Dequeue();
            isChangingPage = true;

            OSA_DecorateScroll.SmoothScrollTo(curOperate.pictureIndex, curOperate.clickSpeed * scaleSpeed, 0f, 0f, null, true, () =>
            {
                print(LocalizedUtil.T("UI_SELLINF_REFRESHPICTUREACTOPERATE") + curOperate.pictureIndex);

                // The next queued jump can only start after this scroll completes; the mask is
                // lifted only when nothing is left in the queue.
                isChangingPage = false;
                if (pictureChangeOperate.Count == 0)
                {
                    ObjScrollMask.SetActive(false);
                }
            });
            // Updates the page label to the target page at once, before the scroll ends.
            RefreshPageButton(curOperate.pictureIndex);
        }
    }
}
