/*
 * Shows a dialog of map tabs whose rows come from Client.Ins.SpriteMap.SpriteMapData filtered by
 * tag, and scrolls to the first item that is unlocked but not yet rewarded. On show, TagRedState
 * works out where such an item sits in each main tab, lights that tab's red dot and caches the
 * position in TipsState. GetNowGoTag then picks the opening tab and UpChooseMap rebuilds the rows.
 * Once the last row is built, ScrollTo waits 0.1 s and passes the cached position to
 * ScrollToPointItem, which tweens the vertical list; for the people tab it then tweens that row
 * sideways through ScrollToPointItemSmall. Tab clicks go through ClickChooseMapBtn, which swaps
 * tab sprites and rebuilds the list the same way, while the shared anim1 to anim4 sequences keep a
 * running scroll from restarting and are killed when old rows are cleared.
 */
using System.Collections.Generic;
using DG.Tweening;
using FX;
using Google.Protobuf.Collections;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Update;
using XUI;

namespace Game
{
    /// <summary>
    /// Only a MainSpriteMap argument fills the list on show; any other argument leaves it empty
    /// until a tab is clicked.
    /// </summary>
    public class SpriteMapDialog : SingleUiBehaviour<SpriteMapDialog>
    {
        /// <summary>
        /// Dialog panel and backdrop that EffectManager animates in on show and out on close.
        /// </summary>
        public Transform Main;
        public Image Mask;
        /// <summary>
        /// Row prefabs: mapPeoBigItem for the people tab, bound through MapPeoBigItems, and
        /// mapBigItem for every other tab, bound through MapBigItems.
        /// </summary>
        public GameObject mapBigItem;
        public GameObject mapPeoBigItem;
        /// <summary>
        /// Vertical list that holds the rows. Its local Y is the scroll position, with about 310 at
        /// the top, and its parent's rect serves as the visible viewport size.
        /// </summary>
        public GameObject bigContent;
        /// <summary>
        /// Index 0 is the normal tab sprite and index 1 the selected one.
        /// </summary>
        public Sprite[] chooseMapImage;
        public GameObject peopleBtn;
        public GameObject materialBtn;
        public GameObject buildBtn;
        public GameObject resourcesBtn;
        public GameObject currentyBtn;
        public GameObject boxBtn;
        public GameObject itemsBtn;
        /// <summary>
        /// Tab containers: unselected main tabs sit under mainMap, the mysterious tab under
        /// myteriousMap, and the selected tab is moved under tempBtns.
        /// </summary>
        public GameObject mainMap;
        public GameObject myteriousMap;
        public GameObject tempBtns;
        public GameObject fishBtn;

        /// <summary>
        /// Main tabs in the order InMapChangeBtnImage indexes them (tag value minus 1) and the
        /// order GetTagPic hands out tab pictures.
        /// </summary>
        List<GameObject> chooseMainMapBtn = new List<GameObject>();
        List<GameObject> chooseMysteriousMapBtn = new List<GameObject>();

        /// <summary>
        /// Per-tab position of the first claimable item, keyed by the tag's integer value; an entry
        /// is null when its tab has no rows or nothing to claim.
        /// </summary>
        private Dictionary<int, SpriteMapScrollTo> TipsState = new Dictionary<int, SpriteMapScrollTo>();

        private SpriteMapNameType _spriteMapNameType;

        /// <summary>
        /// Last tag drawn with at least one row; UpChooseMap compares against it so the scroll
        /// resets to the top only when the tab changes.
        /// </summary>
        private SpriteMapTagType _spriteMapTagType;

        /// <summary>
        /// Opens the dialog as an overlay; the type reaches OnUIShow as args[0].
        /// </summary>
        public static void Show(SpriteMapNameType type)
        {
            UIMod<ModMenu>.Ins.Overlay(new[] {"UI/SpriteMapDialog"}, type);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            // Stops the camera follow from moving while the dialog is open; OnUIClose turns it
            // back on.
            Singleton<SmoothFollow>.Ins.IsCanMove = false;
            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
            Singleton<EffectManager>.Ins.PopupDialogShow(Main, Mask);
            // The order here must match the tag values, with index 0 for tag 1 and so on, because
            // InMapChangeBtnImage and GetTagPic index these lists directly.
            chooseMainMapBtn.AddRange(new[]
                {peopleBtn, materialBtn, buildBtn, resourcesBtn, boxBtn, currentyBtn, fishBtn});
            chooseMysteriousMapBtn.AddRange(new[] {itemsBtn});
            var type = (SpriteMapNameType) System.Enum.ToObject(typeof(SpriteMapNameType), args[0]);
            _spriteMapNameType = type;
            InitSpriteMap(type);
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            Singleton<SmoothFollow>.Ins.IsCanMove = true;
        }


        /// <summary>
        /// TagRedState has to fill TipsState before GetNowGoTag reads it to choose the opening tab.
        /// </summary>
        private void InitSpriteMap(SpriteMapNameType type)
        {
            if (type == SpriteMapNameType.MainSpriteMap)
            {
                TagRedState();
                SpriteMapTagType spriteMapTagType = GetNowGoTag();
                UpChooseMap(SpriteMapNameType.MainSpriteMap, spriteMapTagType);
            }
        }

        /// <summary>
        /// anim1 and anim2 scroll the people tab to its last row or to another row; anim3 and anim4
        /// do the same for other tabs. While one is playing, a new scroll of the same kind is
        /// skipped.
        /// </summary>
        private Sequence anim1;
        private Sequence anim2;
        private Sequence anim3;
        private Sequence anim4;

        /// <summary>
        /// Rebuilds the rows for one tab. It clears the old rows, highlights the tab, resets the
        /// scroll if the tab changed, creates one row per data entry and, after the last row,
        /// schedules the scroll to the claimable item.
        /// </summary>
        private void UpChooseMap(SpriteMapNameType nameType, SpriteMapTagType type)
        {
            // Object.Destroy takes effect only at the end of the frame, so childCount and
            // GetChild(i) stay valid while this loop runs.
            for (int i = 0; i < bigContent.transform.childCount; i++)
            {
                // Tweens and the light effect are stopped before the rows they act on are
                // destroyed; this happens only when old rows exist.
                Singleton<EffectManager>.Ins.StopLightAction();
                anim1?.Kill();
                anim2?.Kill();
                anim3?.Kill();
                anim4?.Kill();
                Object.Destroy(bigContent.transform.GetChild(i).gameObject);
            }

            InMapChangeBtnImage(nameType, type);
            if (type != _spriteMapTagType)
            {
                // Jumps to the top only when switching tabs; redrawing the same tab keeps the
                // current scroll.
                bigContent.GetComponent<RectTransform>().SetLocalPositionY(310f);
            }

            var ListData = GetPointMapData(type);
            // With no rows, _spriteMapTagType stays unchanged and no scroll is scheduled.
            if (ListData.Count > 0)
            {
                for (int i = 0; i < ListData.Count; i++)
                {
                    var go = Object.Instantiate(
                        type == SpriteMapTagType.PeopleMap ? mapPeoBigItem : mapBigItem, bigContent.transform);
                    switch (type)
                    {
                        case SpriteMapTagType.PeopleMap:
                            // People rows use spacing 50; ScrollToPointItem reads this spacing
                            // back to compute row positions.
                            bigContent.GetComponent<VerticalLayoutGroup>().spacing = 50;
                            go.transform.GetComponent<MapPeoBigItems>().BindData(ListData[i], bigContent);
                            // The scroll is scheduled once, from the last row, so the row count is
                            // final when it runs.
                            if (i == ListData.Count - 1)
                            {
                                ScrollTo(type, ListData, go);
                                _spriteMapTagType = type;
                            }

                            break;
                        case SpriteMapTagType.MaterialMap:
                        case SpriteMapTagType.BuildMap:
                        case SpriteMapTagType.ResourcesMap:
                        case SpriteMapTagType.BoxMap:
                        case SpriteMapTagType.CurrentyMap:
                        case SpriteMapTagType.ItemsShop:
                            bigContent.GetComponent<VerticalLayoutGroup>().spacing = 10;
                            go.transform.GetComponent<MapBigItems>().BindData(ListData[i], type, i);
                            if (i == ListData.Count - 1)
                            {
                                ScrollTo(type, ListData, go);
                                _spriteMapTagType = type;
                            }

                            break;
                        case SpriteMapTagType.Fish:
                            bigContent.GetComponent<VerticalLayoutGroup>().spacing = 10;
                            // Fish rows bind through BindFishData but scroll like the other
                            // non-people tabs.
                            go.transform.GetComponent<MapBigItems>().BindFishData(ListData[i], type, i);
                            if (i == ListData.Count - 1)
                            {
                                ScrollTo(type, ListData, go);
                                _spriteMapTagType = type;
                            }

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the entries whose Tag equals the tab's value, in data order; this order is the
        /// row order and the series index used when scrolling.
        /// </summary>
        private List<SpriteMapData> GetPointMapData(SpriteMapTagType type)
        {
            var mapList = Client.Ins.SpriteMap.SpriteMapData;
            List<SpriteMapData> listData = new List<SpriteMapData>();
            for (int i = 0; i < mapList.Count; i++)
            {
                if (mapList[i].Tag == (int) type)
                {
                    listData.Add(mapList[i]);
                }
            }

            return listData;
        }

        /// <summary>
        /// 滑动
        /// </summary>
        private void ScrollTo(SpriteMapTagType spriteMapTagType, List<SpriteMapData> mapList, GameObject mapItem)
        {
            //延后一下滑动保证数据的完全刷新
            Singleton<GameClient.Utility>.Ins.Delay(() =>
            {
                // Runs 0.1 s later; by then the rows destroyed in UpChooseMap are gone and the new
                // rows have their sizes. A tab that TagRedState does not record, or whose entry is
                // null, is not scrolled.
                TipsState.TryGetValue((int) spriteMapTagType, out var state);
                if (state != null)
                {
                    // SeriesIndex selects the row, and TypeID is passed on as the position within
                    // that row.
                    ScrollToPointItem(spriteMapTagType, mapList, mapItem, state.SeriesIndex, state.TypeID);
                }
            }, 0.1f);
        }

        /// <summary>
        /// Recomputes each main tab's red dot from IsHadRewardItems and stores the result, null
        /// included, under that tab's key. Keys 1 to 7 must equal the SpriteMapTagType values,
        /// since ScrollTo looks them up by the cast tag and GetNowGoTag casts them back.
        /// </summary>
        public void TagRedState()
        {
            // Cleared first because Dictionary.Add throws on a key that is already present.
            TipsState.Clear();
            //人物
            var headMap = IsHadRewardItems(SpriteMapTagType.PeopleMap);
            // Child 1 of each tab button is its red dot.
            peopleBtn.transform.GetChild(1).gameObject.SetActive(headMap != null && headMap.IsHadTip);
            TipsState.Add(1, headMap);

            //材料
            var materialMap = IsHadRewardItems(SpriteMapTagType.MaterialMap);
            materialBtn.transform.GetChild(1).gameObject.SetActive(materialMap != null && materialMap.IsHadTip);
            TipsState.Add(2, materialMap);
            //建筑
            var buildMap = IsHadRewardItems(SpriteMapTagType.BuildMap);
            buildBtn.transform.GetChild(1).gameObject.SetActive(buildMap != null && buildMap.IsHadTip);
            TipsState.Add(3, buildMap);
            //资源
            var resourcesMap = IsHadRewardItems(SpriteMapTagType.ResourcesMap);
            resourcesBtn.transform.GetChild(1).gameObject.SetActive(resourcesMap != null && resourcesMap.IsHadTip);
            TipsState.Add(4, resourcesMap);
            //货币
            var currentyMap = IsHadRewardItems(SpriteMapTagType.CurrentyMap);
            currentyBtn.transform.GetChild(1).gameObject.SetActive(currentyMap != null && currentyMap.IsHadTip);
            TipsState.Add(6, currentyMap);
            //宝箱
            var boxMap = IsHadRewardItems(SpriteMapTagType.BoxMap);
            boxBtn.transform.GetChild(1).gameObject.SetActive(boxMap != null && boxMap.IsHadTip);
            TipsState.Add(5, boxMap);
            var fishMap = IsHadRewardItems(SpriteMapTagType.Fish);
            fishBtn.transform.GetChild(1).gameObject.SetActive(fishMap != null && fishMap.IsHadTip);
            TipsState.Add(7, fishMap);
        }

        /// <summary>
        /// Finds a tab's first entry, in data order and then item order, whose item is unlocked but
        /// not yet rewarded, and returns its row index i and item index j. Returns null when the
        /// tab has no entries or nothing to claim.
        /// </summary>
        private SpriteMapScrollTo IsHadRewardItems(SpriteMapTagType type)
        {
            var mapList = Client.Ins.SpriteMap.SpriteMapData;
            List<SpriteMapData> listData = new List<SpriteMapData>();
            for (int i = 0; i < mapList.Count; i++)
            {
                if (mapList[i].Tag == (int) type)
                {
                    listData.Add(mapList[i]);
                }
            }

            if (listData.Count <= 0)
            {
                return null;
            }

            if (type == SpriteMapTagType.PeopleMap)
            {
                for (int i = 0; i < listData.Count; i++)
                {
                    var ItemID = listData[i].ItemID;
                    // People entries with these two category IDs are always scanned, and any other
                    // people entry only when MainDialog.Ins.IsHadItemUnLock accepts it. Skipped
                    // entries still count in i, so i stays equal to the row index in UpChooseMap.
                    if (listData[i].CategoryID == 899900 || listData[i].CategoryID == 890000)
                    {
                        for (int j = 0; j < ItemID.Count; j++)
                        {
                            // info is looked up in SpriteMapInfos by item ID, and the check below
                            // relies on every listed ID being present there.
                            Client.Ins.SpriteMap.SpriteMapInfos.TryGetValue(ItemID[j], out var info);
                            if (info.IsUnLock && !info.IsGetReward)
                            {
                                return new SpriteMapScrollTo(true, listData[i].Tag, i, j);
                            }
                        }
                    }
                    else if (MainDialog.Ins.IsHadItemUnLock(ItemID, listData[i]))
                    {
                        for (int j = 0; j < ItemID.Count; j++)
                        {
                            Client.Ins.SpriteMap.SpriteMapInfos.TryGetValue(ItemID[j], out var info);
                            if (info.IsUnLock && !info.IsGetReward)
                            {
                                return new SpriteMapScrollTo(true, listData[i].Tag, i, j);
                            }
                        }
                    }
                }
            }
            else
            {
                // Other tabs scan every entry and item with no extra filter.
                for (int i = 0; i < listData.Count; i++)
                {
                    var ItemID = listData[i].ItemID;
                    for (int j = 0; j < ItemID.Count; j++)
                    {
                        Client.Ins.SpriteMap.SpriteMapInfos.TryGetValue(ItemID[j], out var info);
                        if (info.IsUnLock && !info.IsGetReward)
                        {
                            return new SpriteMapScrollTo(true, listData[i].Tag, i, j);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获取当前应该进入的主地图标签
        /// </summary>
        /// <returns></returns>
        private SpriteMapTagType GetNowGoTag()
        {
            // Defaults to tag 1 when no tab has a tip; otherwise it takes the first key, in the
            // dictionary's enumeration order, whose state has IsHadTip set.
            int type = 1;
            foreach (var key in TipsState.Keys)
            {
                TipsState.TryGetValue(key, out var state);
                if (state != null && state.IsHadTip)
                {
                    type = key;
                    break;
                }
            }

            // The int key is cast back to a tag, so every key must be a valid SpriteMapTagType
            // value.
            return (SpriteMapTagType) System.Enum.ToObject(typeof(SpriteMapTagType), type);
        }

        /// <summary>
        /// 每个标签滑动定位到可以领奖的item上
        /// </summary>
        private void ScrollToPointItem(SpriteMapTagType spriteMapTagType, List<SpriteMapData> mapList, GameObject item,
            int ScrollSeries, int ScrollType)
        {
            //如果是人物的滑动
            if (spriteMapTagType == SpriteMapTagType.PeopleMap)
            {
                //滑动人物相关
                var allMove = item.GetComponent<RectTransform>().rect.height * mapList.Count +
                              (mapList.Count - 1) * bigContent.GetComponent<VerticalLayoutGroup>().spacing;
                // Y of the list when scrolled to the top; every target is measured from here.
                // allMove above assumes every people row has the height of the row passed in, e.g.
                // 5 rows of 400 with spacing 50 give 2000 + 200 = 2200.
                float curPos = 310.8764f;

                float nowPos = bigContent.GetComponent<RectTransform>().localPosition.y;
                // Row 0 needs no move when the list is already at the top; Floor treats 310.2 and
                // 310.9 as equal.
                if (ScrollSeries == 0 && Mathf.Floor(nowPos) == Mathf.Floor(curPos))
                {
                    return;
                }

                // The last row cannot reach the top of the viewport, so the list scrolls to its
                // end instead.
                if (ScrollSeries == mapList.Count - 1)
                {
                    // A scroll of the same kind that is still playing is left alone rather than
                    // restarted.
                    if (anim1 != null && anim1.IsPlaying())
                    {
                        return;
                    }

                    // End position is the top position plus the content height minus the viewport
                    // height, e.g. 310.88 + 2200 - 1000 = 1510.88.
                    var localPos = curPos + allMove;
                    var itemCount = localPos - bigContent.transform.parent.GetComponent<RectTransform>().rect.height;
                    // Being within 1 unit of the target counts as already there.
                    if (itemCount >= nowPos - 1f && itemCount <= nowPos + 1f)
                    {
                        return;
                    }

                    // Overshoots the target by one spacing in the direction of travel; the second
                    // tween then settles back onto it.
                    float medPos = 0;
                    if (itemCount > nowPos + 1f)
                    {
                        medPos = itemCount + bigContent.GetComponent<VerticalLayoutGroup>().spacing;
                    }
                    else
                    {
                        medPos = itemCount - bigContent.GetComponent<VerticalLayoutGroup>().spacing;
                    }

                    // The first leg takes 0.3 s per 500 units of distance and the settle leg a
                    // fixed 0.3 s. For example, 1000 units give 0.6 s then 0.3 s, and at 0.9 s the
                    // row scrolls sideways to the claimable item.
                    anim1 = DOTween.Sequence()
                        .Insert(0,
                            bigContent.GetComponent<RectTransform>()
                                .DOLocalMoveY(medPos, 0.3f * (Mathf.Abs(itemCount - nowPos) / 500f)))
                        .Insert(0.3f * (Mathf.Abs(itemCount - nowPos) / 500f),
                            bigContent.GetComponent<RectTransform>()
                                .DOLocalMoveY(itemCount, 0.3f))
                        .InsertCallback(0.3f * (Mathf.Abs(itemCount - nowPos) / 500f) + 0.3f, () =>
                        {
                            ScrollToPointItemSmall(mapList[ScrollSeries].Level, ScrollSeries,
                                ScrollType);
                        });
                }
                else
                {
                    if (anim2 != null && anim2.IsPlaying())
                    {
                        return;
                    }

                    // Brings the row's top to the top of the viewport, e.g. row 2 with height 400
                    // and spacing 50 gives 310.88 + 800 + 100 = 1210.88.
                    var localPos = curPos +
                                   item.GetComponent<RectTransform>().rect.height * ScrollSeries +
                                   ScrollSeries * bigContent.GetComponent<VerticalLayoutGroup>().spacing;
                    if (localPos >= nowPos - 1f && localPos <= nowPos + 1f)
                    {
                        return;
                    }

                    float medPos = 0;
                    if (localPos > nowPos + 1f)
                    {
                        medPos = localPos + bigContent.GetComponent<VerticalLayoutGroup>().spacing;
                    }
                    else
                    {
                        medPos = localPos - bigContent.GetComponent<VerticalLayoutGroup>().spacing;
                    }

                    anim2 = DOTween.Sequence()
                        .Insert(0,
                            bigContent.GetComponent<RectTransform>()
                                .DOLocalMoveY(medPos, 0.3f * (Mathf.Abs(localPos - nowPos) / 500f)))
                        .Insert(0.3f * (Mathf.Abs(localPos - nowPos) / 500f),
                            bigContent.GetComponent<RectTransform>()
                                .DOLocalMoveY(localPos, 0.3f))
                        .InsertCallback(0.3f * (Mathf.Abs(localPos - nowPos) / 500f) + 0.3f, () =>
                        {
                            ScrollToPointItemSmall(mapList[ScrollSeries].Level, ScrollSeries,
                                ScrollType);
                        });
                }
            }
            else
            {
                // Non-people rows can differ in height, so this path measures the actual rows.
                ScrollToPointItemOther(mapList, ScrollSeries);
            }
        }

        /// <summary>
        /// Scrolls a people row sideways so the item at ScrollIndex is in view. allIndex is the
        /// row's Level, used as its item count, with fixed 220-wide items and 60 spacing.
        /// </summary>
        private void ScrollToPointItemSmall(int allIndex, int ScrollSeries, int ScrollIndex)
        {
            int Width = 220;
            int spacing = 60;
            //先恢复位置
            MapPeoBigItems.Ins.content.GetComponent<RectTransform>().SetLocalPositionX(-450f);
            //每条排列长度
            int allLong = allIndex * Width + (allIndex - 1) * spacing;
            // allLong above is the full row width, e.g. Level 6 gives 6*220 + 5*60 = 1620. nowPos
            // is read right after MapPeoBigItems.Ins.content was set to -450, so it is -450.
            float nowPos = MapPeoBigItems.Ins.content.GetComponent<RectTransform>().localPosition.x;
            // The first two items are visible from the start position, so no move is needed.
            if (ScrollIndex < 2)
            {
                return;
            }
            else if (ScrollIndex >= allIndex - 2)
            {
                float localPos = nowPos - allLong + MapPeoBigItems.Ins.content.transform.parent
                    .GetComponent<RectTransform>().rect.width;
                bigContent.transform.GetChild(ScrollSeries).GetComponent<MapPeoBigItems>().content.transform
                    .DOLocalMoveX(localPos, 0.1f * (allIndex - 4));
            }
            else if (ScrollIndex >= 2 && ScrollIndex < allIndex - 2)
            {
                //剧中条数
                var allJu = ScrollIndex - 2;
                // Each step past index 2 moves one item plus one gap, e.g. index 3 gives allJu 1
                // and -450 - 440 - 60 = -950, reached over 0.2 s.
                var localPos = nowPos - Width * (allJu + 1) - allJu * spacing;
                // The tween moves the row at ScrollSeries under bigContent, which matches the data
                // index because rows are created in data order.
                bigContent.transform.GetChild(ScrollSeries).GetComponent<MapPeoBigItems>().content.transform
                    .DOLocalMoveX(localPos, 0.1f * (allJu + 1));
            }
        }

        /// <summary>
        /// Same overshoot-and-settle scroll as the people path, except that heights come from the
        /// actual rows under bigContent, both legs scale with distance and no sideways scroll
        /// follows.
        /// </summary>
        private void ScrollToPointItemOther(List<SpriteMapData> mapList, int ScrollSeries)
        {
            float allMove = 0;
            for (int i = 0; i < bigContent.transform.childCount; i++)
            {
                //每个item的长度
                allMove += bigContent.transform.GetChild(i).GetComponent<RectTransform>().rect.height;
            }

            //整个content的长度
            allMove += (bigContent.transform.childCount - 1) *
                       bigContent.GetComponent<VerticalLayoutGroup>().spacing;
            // allMove is the sum of the row heights plus the gaps between them, e.g. rows of 300,
            // 500 and 300 with spacing 10 give 1100 + 20 = 1120.
            float curPos = 310.8764f;
            var nowPos = bigContent.GetComponent<RectTransform>().localPosition.y;

            if (ScrollSeries == 0 && Mathf.Floor(nowPos) == Mathf.Floor(curPos))
                return;
            // The last row scrolls to the end of the list; any other row is brought to the top of
            // the viewport.
            if (ScrollSeries == mapList.Count - 1)
            {
                if (anim3 != null && anim3.IsPlaying())
                {
                    return;
                }

                var localPos = curPos + allMove;
                var itemCount = localPos - bigContent.transform.parent.GetComponent<RectTransform>().rect.height;
                if (itemCount >= nowPos - 1f && itemCount <= nowPos + 1f)
                {
                    return;
                }

                float medPos = 0;
                if (itemCount > nowPos + 1f)
                {
                    medPos = itemCount + bigContent.GetComponent<VerticalLayoutGroup>().spacing;
                }
                else
                {
                    medPos = itemCount - bigContent.GetComponent<VerticalLayoutGroup>().spacing;
                }

                // Both legs take 0.3 s per 500 units, e.g. 750 units give 0.45 s and then another
                // 0.45 s.
                anim3 = DOTween.Sequence()
                    .Insert(0,
                        bigContent.GetComponent<RectTransform>()
                            .DOLocalMoveY(medPos, 0.3f * (Mathf.Abs(itemCount - nowPos) / 500f)))
                    .Insert(0.3f * (Mathf.Abs(itemCount - nowPos) / 500f),
                        bigContent.GetComponent<RectTransform>()
                            .DOLocalMoveY(itemCount, 0.3f * (Mathf.Abs(itemCount - nowPos) / 500f)));
            }
            else
            {
                if (anim4 != null && anim4.IsPlaying())
                {
                    return;
                }

                // Offset of the target row is the heights of the rows above it plus one gap each,
                // e.g. row 2 after rows of 300 and 500 with spacing 10 gives 800 + 20 = 820.
                float y = 0;
                for (int i = 0; i < ScrollSeries; i++)
                {
                    y += bigContent.transform.GetChild(i).GetComponent<RectTransform>().rect.height;
                }

                y += ScrollSeries * bigContent.GetComponent<VerticalLayoutGroup>().spacing;
                var localPos = curPos + y;
                if (localPos >= nowPos - 1f && localPos <= nowPos + 1f)
                {
                    return;
                }

                float medPos = 0;
                if (localPos > nowPos + 1f)
                {
                    medPos = localPos + bigContent.GetComponent<VerticalLayoutGroup>().spacing;
                }
                else
                {
                    medPos = localPos - bigContent.GetComponent<VerticalLayoutGroup>().spacing;
                }

                anim4 = DOTween.Sequence()
                    .Insert(0,
                        bigContent.GetComponent<RectTransform>()
                            .DOLocalMoveY(medPos, 0.3f * (Mathf.Abs(localPos - nowPos) / 500f)))
                    .Insert(0.3f * (Mathf.Abs(localPos - nowPos) / 500f),
                        bigContent.GetComponent<RectTransform>()
                            .DOLocalMoveY(localPos, 0.3f * (Mathf.Abs(localPos - nowPos) / 500f)));
            }
        }

        /// <summary>
        /// Sets each main tab's icon from the distinct tag picture IDs of tags 1 to 7, loading each
        /// sprite by name from the Item atlas. picIDList is indexed by tab index, so it needs at
        /// least as many distinct IDs as there are tabs.
        /// </summary>
        private void GetTagPic(SpriteMapNameType spriteMapNameType)
        {
            if (spriteMapNameType == SpriteMapNameType.MainSpriteMap)
            {
                var picIDList = GetTagPicID(7);
                for (int i = 0; i < chooseMainMapBtn.Count; i++)
                {
                    var name = GetPicNameString(picIDList[i]);
                    Sprite sprite = XPlugin.Update.UResources.Load<Atlas>("Atlas/Item").GetSprite(
                        GetPicNameString(picIDList[i]));
                    chooseMainMapBtn[i].transform.GetChild(0).GetComponent<Image>().sprite = sprite;
                }
            }
        }

        /// <summary>
        /// Collects TagPicID values in tag order, then data order, skipping repeats. Two tags that
        /// share an ID yield one entry, which shifts every later tab's picture by one.
        /// </summary>
        private List<int> GetTagPicID(int max)
        {
            var mapList = Client.Ins.SpriteMap.SpriteMapData;
            List<int> picID = new List<int>();
            for (int i = 1; i <= max; i++)
            {
                for (int j = 0; j < mapList.Count; j++)
                {
                    if (mapList[j].Tag == i)
                    {
                        if (!picID.Contains(mapList[j].TagPicID))
                        {
                            picID.Add(mapList[j].TagPicID);
                        }
                    }
                }
            }

            return picID;
        }

        /// <summary>
        /// Maps a picture ID to its sprite name through MergeForest.SpriteDatas; the ID must be
        /// present there.
        /// </summary>
        private string GetPicNameString(int id)
        {
            Client.Ins.MergeForest.SpriteDatas.TryGetValue(id, out var spriteData);

            return spriteData.spriteName;
        }

        //选择中间地图标签
        public void ClickChooseMapBtn(Button gameObject)
        {
            // The button's name decides the tab; a name not listed below changes the highlight but
            // leaves the rows as they are.
            ChangeBtnImage(gameObject);
            switch (gameObject.name)
            {
                case "PeopleBtn":
                    UpChooseMap(SpriteMapNameType.MainSpriteMap, SpriteMapTagType.PeopleMap);
                    break;
                case "MaterialBtn":
                    UpChooseMap(SpriteMapNameType.MainSpriteMap, SpriteMapTagType.MaterialMap);
                    break;
                case "BuildBtn":
                    UpChooseMap(SpriteMapNameType.MainSpriteMap, SpriteMapTagType.BuildMap);
                    break;
                case "ResourcesBtn":
                    UpChooseMap(SpriteMapNameType.MainSpriteMap, SpriteMapTagType.ResourcesMap);
                    break;
                case "CurrentyBtn":
                    UpChooseMap(SpriteMapNameType.MainSpriteMap, SpriteMapTagType.CurrentyMap);
                    break;
                case "BoxBtn":
                    UpChooseMap(SpriteMapNameType.MainSpriteMap, SpriteMapTagType.BoxMap);
                    break;
                case "FishBtn":
                    UpChooseMap(SpriteMapNameType.MainSpriteMap, SpriteMapTagType.Fish);
                    break;
                case "itemsBtn":
                    UpChooseMap(SpriteMapNameType.MysteriousSpriteMap, SpriteMapTagType.ItemsShop);
                    break;
            }
        }

        /// <summary>
        /// Resets every tab to the normal sprite under its home container, then marks the clicked
        /// button as selected under tempBtns. SetParent appends each button as the last child of
        /// its new parent.
        /// </summary>
        private void ChangeBtnImage(Button gameObject)
        {
            for (int i = 0; i < chooseMainMapBtn.Count; i++)
            {
                chooseMainMapBtn[i].transform.GetComponent<Image>().sprite = chooseMapImage[0];
                chooseMainMapBtn[i].transform.SetParent(mainMap.transform);
            }

            for (int i = 0; i < chooseMysteriousMapBtn.Count; i++)
            {
                chooseMysteriousMapBtn[i].transform.GetComponent<Image>().sprite = chooseMapImage[0];
                chooseMysteriousMapBtn[i].transform.SetParent(myteriousMap.transform);
            }

            gameObject.transform.GetComponent<Image>().sprite = chooseMapImage[1];
            gameObject.transform.SetParent(tempBtns.transform);
        }

        /// <summary>
        /// Highlights the tab for a tag without resetting the others. Main tabs are found at tag
        /// value minus 1 and mysterious tabs at tag value minus 10, so the list orders must follow
        /// the enum values.
        /// </summary>
        private void InMapChangeBtnImage(SpriteMapNameType spriteMapNameType, SpriteMapTagType spriteMapTagType)
        {
            switch (spriteMapNameType)
            {
                case SpriteMapNameType.MainSpriteMap:
                    chooseMainMapBtn[(int) spriteMapTagType - 1].transform.GetComponent<Image>().sprite =
                        chooseMapImage[1];
                    chooseMainMapBtn[(int) spriteMapTagType - 1].transform.SetParent(tempBtns.transform);
                    break;
                case SpriteMapNameType.MysteriousSpriteMap:
                    chooseMysteriousMapBtn[(int) spriteMapTagType - 10].transform.GetComponent<Image>().sprite =
                        chooseMapImage[1];
                    chooseMysteriousMapBtn[(int) spriteMapTagType - 10].transform.SetParent(tempBtns.transform);
                    break;
            }
        }

        /// <summary>
        /// Plays the close animation first; only in its callback are effects stopped, the menu
        /// returned to the main dialog group and the dialog queue dequeued.
        /// </summary>
        public void ClickCloseBtn()
        {
            Singleton<EffectManager>.Ins.PopupDialogClose(Main, Mask, () =>
            {
                Singleton<EffectManager>.Ins.StopLightAction();
                UIMod<ModMenu>.Ins.BackTo(MainDialog.mainDialogUIGroup, true);
                Client.Ins.DialogQueue.TryDequeue();
                Singleton<AudioManager>.Ins.CloseDialogAudioClip();
            });
        }
    }
}
