/*
 * Call-for-ideas version of the star decorate board. It scores decorate items and trims against
 * the activity's style and target preferences, flags the best ones as recommended, and lets one
 * click rebuild the room from them. InitDecorateOSAData and InitTrimOSAData fill
 * needDecorateCellInfo and needTrimCellInfo, OneKeyAsync resets the room and applies those lists,
 * and ChangeTrimUseNum keeps CurTrimID in step with placed trims. RefreshBtnOneKeyState compares
 * the room with the last one-key result to choose between the active and grey one-key buttons.
 */
using Coffee.UIExtensions;
using DG.Tweening;
using FX;
using Game;
using GameClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using static UI.StarDecorateItemCell;

namespace UI
{
    public class HomeCallForIdeasBoard : HomeStarDecorateBoard
    {
        /// <summary>
        /// Set in OnUIShow and cleared in OnUIClose, so it is null whenever the board is closed;
        /// the decorate cell calls back through it.
        /// </summary>
        public static HomeCallForIdeasBoard Ins { get; protected set; }
        public GameObject obj_OneKey;
        public GameObject obj_OneKeyGrey;
        public GameObject GoGuide28_3;
        public GameObject GoGuide28_8;
        public GameObject GoGuide28_12_2;
        public GameObject HandGuide;
        public GameObject ObjContent;

        /// <summary>
        /// Best decorate item for each second label that had any items, filled by
        /// CheckBestDecorate.
        /// </summary>
        List<StarDecorateCellInfo> needDecorateCellInfo = new List<StarDecorateCellInfo>();
        /// <summary>
        /// Every trim from all classifications, sorted by RecommendValue from high to low;
        /// OneKeyAsync tries them in this order.
        /// </summary>
        List<StarTrimCellInfo> needTrimCellInfo = new List<StarTrimCellInfo>();
        /// <summary>
        /// Trim IDs that the last one-key run placed successfully.
        /// </summary>
        List<int> needTrimID = new List<int>();
        /// <summary>
        /// Trim IDs currently in the room, added and removed by ChangeTrimUseNum; an ID is never
        /// added twice.
        /// </summary>
        List<int> CurTrimID = new List<int>();

        /// <summary>
        /// True while OneKeyAsync runs; it blocks a second run and makes RefreshBtnOneKeyState
        /// return early until the run ends.
        /// </summary>
        bool isOneKeying = false;
        public static void Show()
        {
            UIMod<ModMenu>.Ins.Cover(new string[] { "UI/HomeCallForIdeas/HomeCallForIdeasBoard" });
        }

        public override void OnUIShow(params object[] args)
        {
            // Ins is set before OnShow and the calls below, so anything they trigger through Ins
            // finds this board.
            Ins = this;
            OnShow();

            RefreshBtnOneKeyState();

            GameClient.Client.Ins.Guide.Guide28.NextGuide();

            // The character dialogue plays only from the second editor level on, and only after
            // Guide28 has left its stay state.
            if (GameClient.Client.Ins.HomeCallForIdeas.CurEditorLevel > 1)
            {
                StartCoroutine(nameof(OpenTalkCoroutine));
            }
        }

        private IEnumerator OpenTalkCoroutine()
        {
            yield return new WaitUntil(() => !GameClient.Client.Ins.Guide.Guide28.IsStayGuide());
            StartCoroutine(nameof(testCoroutine));
        }

        private IEnumerator testCoroutine()
        {
            // Levels whose CharacterDialogue is -1 get no dialogue.
            if (GameClient.Client.Ins.HomeCallForIdeas.GetCurEditorLevelInfo().data.CharacterDialogue != -1)
            {
                GuideData data = GameClient.Client.Ins.Guide.GetGuideDataByID(-1, GameClient.Client.Ins.HomeCallForIdeas.GetCurEditorLevelInfo().data.CharacterDialogue);
                int num = data.DesID.Count;
                // Each DesID entry is one line. The side roles stay fixed, the first RoleTalk
                // entry is always passed along with the i-th one, and the loop waits for the
                // dialog's GuideAction before showing the next line.
                for (int i = 0; i < num; i++)
                {
                    var tem = data.RoleLeft;
                    var tem2 = data.RoleRight;
                    var tem3 = data.RoleTalk[0];
                    var tem4 = data.RoleTalk[i];
                    var tem5 = data.DesID[i];
                    TalkGuideDialog.Show(tem, tem2, tem3, tem4, tem5.ToString(), false, false);
                    var done = false;
                    SingleUiBehaviour<global::UI.TalkGuideDialog>.Ins.GuideAction = () =>
                    {
                        // Only the last line's callback goes Back; with three lines that is when i
                        // is 2.
                        if (i == num - 1)
                        {
                            UIMod<ModMenu>.Ins.Back();
                        }
                        done = true;
                    };
                    yield return new WaitUntil(() => done);
                }
            }
        }

        public override void OnUIClose()
        {
            Ins = null;
            OnClose();
        }

        /// <summary>
        /// The base fills OSA_DecorateDataDict; this then rebuilds the recommended decorate list
        /// from the activity's StylePreference.
        /// </summary>
        public override void InitDecorateOSAData()
        {
            base.InitDecorateOSAData();
            needDecorateCellInfo.Clear();

            var curStarDesignData = GameClient.Client.Ins.HomeCallForIdeas.GetCurActivityData();
            var StylePreference = curStarDesignData.StylePreference;
            List<int> needSortIndex = new List<int>();
            List<int> dontNeed = new List<int>();
            // Style indexes are split by sign: negative ones are rejected, positive ones are
            // wanted, and zero is ignored. An index whose value beats the running maximum
            // (starting at 1) goes to the front and the others go to the back, e.g. [2,-1,0,3,1]
            // gives dontNeed [1] and needSortIndex [3,0,4]. The later checks sort or intersect
            // this list, so its order does not change the scores.
            int count = 1;
            for (int i = 0; i < StylePreference.Count; i++)
            {
                var _ = StylePreference[i];
                if (_ < 0)
                {
                    dontNeed.Add(i);
                }
                else if (_ > 0)
                {
                    if (count < _)
                    {
                        needSortIndex.Insert(0, i);
                        count = _;
                    }
                    else
                    {
                        needSortIndex.Add(i);
                    }
                }
            }
            foreach (var ___ in OSA_DecorateDataDict)
            {
                var secondLabelName = ___.Key;
                var info = ___.Value;
                // CheckBestDecorate reads data[0], so only non-empty lists are passed; each list
                // is sorted in place, which also reorders the board's own list.
                if (info.Count > 0)
                {
                    CheckBestDecorate(dontNeed, needSortIndex, info);
                }
            }
        }

        public override void InitTrimOSAData()
        {
            base.InitTrimOSAData();

            // During Guide28 the floor trim with ID 1100101 is moved to the front of the floor
            // list.
            if (GameClient.Client.Ins.Guide.Guide28.IsStayGuide())
            {
                var temData = OSA_TrimDataDict[(int)TrimClassify.Floor].Find(a => a.ItemData.ID == 1100101);
                if (temData != null)
                {
                    OSA_TrimDataDict[(int)TrimClassify.Floor].Remove(temData);
                    OSA_TrimDataDict[(int)TrimClassify.Floor].Insert(0, temData);
                }
            }

            // CurTrimID is cleared here too, so placed trims are tracked afresh after each
            // rebuild.
            needTrimCellInfo.Clear();
            CurTrimID.Clear();

            var curStarDesignData = GameClient.Client.Ins.HomeCallForIdeas.GetCurActivityData();
            var StylePreference = curStarDesignData.StylePreference;
            List<int> needSortIndex = new List<int>();
            List<int> dontNeed = new List<int>();
            int count = 1;
            for (int i = 0; i < StylePreference.Count; i++)
            {
                var _ = StylePreference[i];
                if (_ < 0)
                {
                    dontNeed.Add(i);
                }
                else if (_ > 0)
                {
                    if (count < _)
                    {
                        needSortIndex.Insert(0, i);
                        count = _;
                    }
                    else
                    {
                        needSortIndex.Add(i);
                    }
                }
            }
            // Trims from every classification are scored together in a new list, so the board's
            // per-classification lists keep their order while the flags land on the same cell info
            // objects.
            var sumList = new List<StarTrimCellInfo>();
            foreach (var ___ in OSA_TrimDataDict)
            {
                var secondLabelName = ___.Key;
                var info = ___.Value;
                if (info.Count > 0)
                {
                    sumList.AddRange(info);
                }
            }
            CheckBestTrim(dontNeed, needSortIndex, curStarDesignData, sumList);
            RefreshBtnOneKeyState();
        }

        /// <summary>
        /// Scores each decorate item and marks at most one as recommended: 0 if any style is
        /// rejected, 1000+Exp if its styles equal the wanted set exactly, 500+Exp if it shares any
        /// wanted style, otherwise 1+Exp. With wanted [0,3,4], styles [4,0,3] score 1000+Exp, [3]
        /// scores 500+Exp and [2] scores 1+Exp.
        /// </summary>
        void CheckBestDecorate(List<int> dontNeedType, List<int> needSortIndex, List<StarDecorateCellInfo> data)
        {
            for (int i = 0; i < data.Count; i++)
            {
                data[i].isRecommend = false;
                var itemStyle = data[i].ItemData.Style;
                if (itemStyle != null)
                {
                    bool Has = false; //含有不需要的类型
                    foreach (var _ in itemStyle)
                    {
                        if (dontNeedType.Contains(_))
                        {
                            Has = true;
                            break;
                        }
                    }
                    if (Has)
                    {
                        data[i].RecommendValue = 0;
                        continue;
                    }
                    if (itemStyle.OrderBy(x => x).SequenceEqual(needSortIndex.OrderBy(x => x)))
                    {
                        data[i].RecommendValue = 1000 + data[i].ItemData.Exp;
                        continue;
                    }
                    if (itemStyle.Intersect(needSortIndex).Any())
                    {
                        data[i].RecommendValue = 500 + data[i].ItemData.Exp;
                        continue;
                    }
                    data[i].RecommendValue = 1 + data[i].ItemData.Exp;
                }
            }

            data.Sort(delegate (StarDecorateCellInfo a, StarDecorateCellInfo b)
            {
                return b.RecommendValue.CompareTo(a.RecommendValue);
            });
            // The top item is recommended only when it scored above 0, so a label whose items are
            // all rejected adds nothing to needDecorateCellInfo.
            if (data[0].RecommendValue != 0)
            {
                data[0].isRecommend = true;
                needDecorateCellInfo.Add(data[0]);
            }
        }

        /// <summary>
        /// 检查推荐道具
        /// </summary>
        /// <param name="dontNeedType"></param>
        /// <param name="needSortIndex"></param>
        /// <param name="starDesignData"></param>
        /// <param name="data"></param>
        void CheckBestTrim(List<int> dontNeedType, List<int> needSortIndex, StarDesignData starDesignData, List<StarTrimCellInfo> data)
        {
            List<int> needAvoid = new List<int>();
            List<int> needHaveColor = new List<int>();
            // Target items with a negative preference are avoided and positive ones are wanted;
            // zero ones fall through to style scoring. TargetPreference is read at the same index
            // as TargetItems.
            for (int i = 0; i < starDesignData.TargetItems.Count; i++)
            {
                if (starDesignData.TargetPreference[i] < 0)
                {
                    needAvoid.Add(starDesignData.TargetItems[i]);
                }
                else if (starDesignData.TargetPreference[i] > 0)
                {
                    needHaveColor.Add(starDesignData.TargetItems[i]);
                }
            }

            for (int i = 0; i < data.Count; i++)
            {
                data[i].isRecommend = false;
                var itemStyle = data[i].ItemData.Style;
                if (itemStyle != null)
                {
                    // An avoided item scores 0 whatever its styles. A rejected style is checked
                    // before the wanted-target bonus, so a wanted target with a rejected style
                    // also scores 0; otherwise a wanted target scores 5000 plus its preference,
                    // e.g. 5002 for a preference of 2.
                    if (needAvoid.Contains(data[i].ItemData.ID))
                    {
                        data[i].RecommendValue = 0;
                        continue;
                    }
                    bool Has = false; //含有不需要的类型
                    foreach (var _ in itemStyle)
                    {
                        if (dontNeedType.Contains(_))
                        {
                            Has = true;
                            break;
                        }
                    }
                    if (Has)
                    {
                        data[i].RecommendValue = 0;
                        continue;
                    }
                    if (needHaveColor.Contains(data[i].ItemData.ID))
                    {
                        data[i].RecommendValue = 5000 + starDesignData.TargetPreference[starDesignData.TargetItems.IndexOf(data[i].ItemData.ID)];
                        continue;
                    }
                    if (itemStyle.OrderBy(x => x).SequenceEqual(needSortIndex.OrderBy(x => x)))
                    {
                        data[i].RecommendValue = 1000 + data[i].ItemData.Exp;
                        continue;
                    }
                    if (itemStyle.Intersect(needSortIndex).Any())
                    {
                        data[i].RecommendValue = 500 + data[i].ItemData.Exp;
                        continue;
                    }
                    data[i].RecommendValue = 1 + data[i].ItemData.Exp;
                }
            }

            data.Sort(delegate (StarTrimCellInfo a, StarTrimCellInfo b)
            {
                return b.RecommendValue.CompareTo(a.RecommendValue);
            });

            // Only the first five entries after sorting can be flagged, and only those with a
            // positive score; with scores 5002, 1003, 0, 0, 0, 0 just the first two get the flag.
            if (data.Count > 5)
            {
                for (int i = 0; i < 5; i++)
                {
                    if (data[i].RecommendValue > 0)
                    {
                        data[i].isRecommend = true;
                    }
                }
            }
            else
            {
                for (int i = 0; i < data.Count; i++)
                {
                    if (data[i].RecommendValue > 0)
                    {
                        data[i].isRecommend = true;
                    }
                }
            }


            // The whole sorted list is kept, not only the flagged entries, and OneKeyAsync walks
            // it in this order.
            needTrimCellInfo.Clear();
            foreach (var _ in data)
            {
                needTrimCellInfo.Add(_);
            }
        }

        /// <summary>
        /// Puts a decorate item into the slot for its second label, but only if the item's
        /// SupplyPos lists that slot; otherwise nothing changes. With no stock left, a tip is shown
        /// instead.
        /// </summary>
        public void ChangeDecorate(StarDecorateCellInfo info)
        {
            var _StarDecorateCellInfo = info;
            if (_StarDecorateCellInfo.ItemBagInfo.LeftNum <= 0)
            {
                CommonTip.Show(LocalizedUtil.T("HomeDecorate_AllUse"), false);
                return;
            }
            var temPos = HomeStarDecorateBoard.Ins.GetDecoratePosInfoBySecondLabelIndex(info.ItemData.SecondLabel);
            var targetPos = temPos.DecoratePosID;
            foreach (var pos in _StarDecorateCellInfo.ItemData.SupplyPos)
            {
                if (pos == targetPos)
                {
                    var DecorateItemID = _StarDecorateCellInfo.ItemBagInfo.DecorateItemID;

                    // The slot image is refreshed, the module records the new item, and then the
                    // slot applies it. Afterwards the camera moves to the slot unless
                    // CameraManager reports it as centred for these bounds, and the scroll and
                    // room-change event are refreshed.
                    var DecoratePos = HomeStarDesignManager.Ins.curRoom.GetDecoratePos(pos);
                    DecoratePos.RefreshImage();
                    module.ChangeDecoratePosItem(pos, DecorateItemID);
                    DecoratePos.ChangeDecorate();

                    // 相机移动到放置道具点
                    var targetPosition = DecoratePos.transform.position;
                    if (!Singleton<CameraManager>.Ins.IsPosInCameraCenter(targetPosition, 0.1667f, 0.8333f, 0.3333f, 1f))
                    {
                        Singleton<CameraManager>.Ins.MoveToTargetPos(targetPosition, 0.5f, 0.6667f);
                    }

                    //刷新UI
                    HomeStarDecorateBoard.Ins.RefreshScrollDecorate();
                    GameClient.HomeModel.EventOnRoomChange?.Trigger();
                    break;
                }
            }
        }

        /// <summary>
        /// Used by the one-key run. It returns false without a tip when stock is out or the
        /// per-trim limit check fails; otherwise it returns whether the manager placed the trim.
        /// </summary>
        public bool AutoUseTrim(StarTrimCellInfo _StarTrimCellInfo)
        {
            if (_StarTrimCellInfo.ItemBagInfo.LeftNum <= 0)
            {
                return false;
            }

            if (!HomeStarDecorateBoard.Ins.CanPutTrimWithLimit(_StarTrimCellInfo.ItemBagInfo.TrimID))
            {
                return false;
            }
            return HomeCallForIdeasManager.Ins.AutoCreateEditorTrim(_StarTrimCellInfo.ItemBagInfo.TrimID);
        }

        /// <summary>
        /// The room is scored first, and a total of 0 counts as no changes and blocks submission.
        /// Otherwise Guide30 advances, decorate state ends, the board closes and the score board
        /// opens, in that order.
        /// </summary>
        public override void OnBtnSubmitClick()
        {
            HomeStarDesignManager.Ins.CalculateScore();
            if (HomeStarDesignManager.Ins.ScoreTotal == 0)
            {
                CommonTip.Show(LocalizedUtil.T("HomeStar_NoChanges_SubmitTip"), false);
                return;
            }

            GameClient.Client.Ins.Guide.Guide30.NextGuide();
            HomeStarDesignManager.Ins.ExitDecorateState();
            UIMod<ModMenu>.Ins.Back(true);
            HomeCallForIdeasScoreBoard.Show();
        }

        /// <summary>
        /// The coroutine sets isOneKeying in its first step, which runs inside StartCoroutine, so
        /// any later click returns here until the run ends.
        /// </summary>
        public void OnOneKey()
        {
            if (isOneKeying)
            {
                return;
            }
            WaitTip.Show(false);
            StartCoroutine(OneKeyAsync());
        }

        /// <summary>
        /// Resets the room and UI and applies every recommended decorate item. After 0.15 seconds
        /// it tries each listed trim that is not already placed and records the successes in
        /// needTrimID. The button refresh comes after isOneKeying is cleared, because it returns
        /// early while the flag is set.
        /// </summary>
        IEnumerator OneKeyAsync()
        {
            isOneKeying = true;
            HomeStarDesignManager.Ins.ResetRoom();
            HomeStarDecorateBoard.Ins.ResetUI();
            foreach (var _StarDecorateCellInfo in needDecorateCellInfo)
            {
                ChangeDecorate(_StarDecorateCellInfo);
            }
            needTrimID.Clear();
            yield return new WaitForSeconds(0.15f);
            foreach (var _StarTrimCellInfo in needTrimCellInfo)
            {
                if (!CurTrimID.Contains(_StarTrimCellInfo.ItemData.ID))
                {
                    var test = AutoUseTrim(_StarTrimCellInfo);
                    if (test)
                    {
                        needTrimID.Add(_StarTrimCellInfo.ItemData.ID);
                    }
                }
            }
            //刷新UI
            HomeStarDesignManager.Ins.curRoom.ResetImageSortingOrder();
            RefreshTrimLimit();

            isOneKeying = false;
            RefreshBtnOneKeyState();
            WaitTip.Hide();
        }

        public void OnOneKeyGray()
        {
            CommonTip.Show(LocalizedUtil.T("HomeCallForIdeasScoreBoard_Applied"), false);
        }

        /// <summary>
        /// The trim counts as floor if its WallType contains 0 and as wall otherwise, and that
        /// placed count moves by deltaNum.
        /// </summary>
        public override void ChangeTrimUseNum(int trimID, int deltaNum)
        {
            var temData = GameClient.Client.Ins.Home.GetTrimData(trimID);
            TrimClassify trimType;
            if (temData.WallType.Contains(0))
            {
                trimType = TrimClassify.Floor;
            }
            else
            {
                trimType = TrimClassify.Wall;
            }
            if (trimType == TrimClassify.Wall)
            {
                trimPutNumWall += deltaNum;
            }
            else if (trimType == TrimClassify.Floor)
            {
                trimPutNumFloor += deltaNum;
            }

            // CurTrimID changes only for deltas of exactly 1 or -1, and an ID is added once, so it
            // tracks which trims are present, not how many.
            if (deltaNum == 1)
            {
                if (!CurTrimID.Contains(trimID))
                {
                    CurTrimID.Add(trimID);
                }
            }
            else if (deltaNum == -1)
            {
                if (CurTrimID.Contains(trimID))
                {
                    CurTrimID.Remove(trimID);
                }

            }
            // A positive delta goes to the use check, and any other delta goes to the remove check
            // of the target preferences.
            if (deltaNum > 0)
            {
                HomeStarDecorateBoard.Ins.CheckTargetPreferenceUse(trimID);
            }
            else
            {
                HomeStarDecorateBoard.Ins.CheckTargetPreferenceRemove(trimID);
            }

            RefreshBtnOneKeyState();
        }

        /// <summary>
        /// Greys the one-key button when the room already matches the last one-key result. That
        /// needs every recommended decorate item in its slot, at least one trim placed, and the
        /// placed trim IDs matching needTrimID.
        /// </summary>
        public void RefreshBtnOneKeyState()
        {
            if (isOneKeying)
            {
                return;
            }
            // tempOwner keeps the placed IDs that the last run did not place. Placed [5,7] with
            // needTrimID [7,5] leaves it empty and passes; placed [5,8] leaves [8] and fails.
            var tempOwner = new List<int>(CurTrimID);
            var isNeedTrimExist = CurTrimID.Count == 0;

            foreach (var _ in needTrimID)
            {
                if (tempOwner.Contains(_))
                {
                    tempOwner.Remove(_);
                }
            }

            bool isNeedDecorateEqual = true;
            foreach (var info in needDecorateCellInfo)
            {
                var temPos = HomeStarDecorateBoard.Ins.GetDecoratePosInfoBySecondLabelIndex(info.ItemData.SecondLabel);
                var targetPos = temPos.DecoratePosID;
                foreach (var pos in info.ItemData.SupplyPos)
                {
                    if (pos == targetPos)
                    {
                        var temp = module.GetDecoratePosInfo(targetPos).DecorateItemID;
                        if (temp != info.ItemBagInfo.DecorateItemID)
                        {
                            isNeedDecorateEqual = false;
                        }
                        break;
                    }
                }
            }

            var isNeedTrimEqual = CurTrimID.Count == needTrimID.Count && tempOwner.Count == 0;

            // With no trims placed, the state never counts as applied, so the active button stays
            // shown.
            if (isNeedTrimExist)
            {
                isNeedTrimEqual = false;
            }
            var showDecorate = isNeedTrimEqual && isNeedDecorateEqual;

            obj_OneKey.SetActive(!showDecorate);
            obj_OneKeyGrey.SetActive(showDecorate);
        }

    }
}
