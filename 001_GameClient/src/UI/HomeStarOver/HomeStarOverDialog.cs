/*
 * Season-end dialog: on show it animates in, clears the season-first-open flag, fills last-season
 * title, dates, rank and scores from an asynchronous request that then chains a request for the
 * new season, and lists type-1 rank rewards in a scroller of RankItemReward cells. GoToNewSeason
 * checks the server's season day before reopening the main dialog, and ClickClose goes back after
 * the close animation. Each RankItemReward cell reads the open dialog through its static Ins for
 * drag forwarding.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;
using System;
using OSA;
using System.Collections.Generic;
using XPlugin.Data.Json;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using FX;
using XUI;

namespace UI.HomeStarOver
{
    public class HomeStarOverDialog : SingleUiBehaviour<HomeStarOverDialog>
    {
        public Transform Main;
        public Image Mask;

        public Text lastSeasonTitle;
        public Text lastSeasonTime;
        public Text lastSeasonRank;           
        public Text lastSeasonAllScore;
        public Text lastSeasonHighScore;
        public Text newSeasonTitle;
        public Text newSeasonTime;

        public SimpleScroller OSA_DecorateScroller;
        public static void Show()
        {
            ModMenu.Ins.Overlay("UI/HomeStarDesign/HomeStarOverDialog");
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            EffectManager.Ins.PopupDialogShow(Main, Mask);
            Client.Ins.HomeStarDesign.IsSeasonFirstOpen = false;
            InitSeasonMessage();
            ShowRankReward();
        }

        /// <summary>
        /// Fills the last-season labels inside the response callback and only then requests the
        /// current season, so the new-season labels are written after the old ones, and not at all
        /// if the first callback never runs.
        /// </summary>
        private void InitSeasonMessage()
        {
            //取到上赛季的数据
            Client.Ins.HomeStarDesign.GetLaseSeasonInfo((last) =>
            {

                int seaId = last["season"].OptInt();
                string title = last["title"].OptString();
                long seationS = last["start"].OptLong();
                long seationE = last["end"].OptLong();
                int rank = last["rank"].OptInt();
                int allScore = last["seasonScore"].OptInt();
                int highScore = last["bestScore"].OptInt();

                //赋值
                SetTitleAndTime(seaId, title, seationS, seationE, false);
                lastSeasonRank.text = string.Format(LocalizedUtil.T("HomeStarOver_SeasonRank"), rank);
                lastSeasonAllScore.text = allScore.ToString();
                lastSeasonHighScore.text = highScore.ToString();

                //显示新赛季名字、时间
                Client.Ins.HomeStarDesign.GetContextQueToNet(() =>
                {
                    SetTitleAndTime(Client.Ins.HomeStarDesign.SeasonID, Client.Ins.HomeStarDesign.Title, Client.Ins.HomeStarDesign.SeasonStartTime, Client.Ins.HomeStarDesign.SeasonEndTime, true);
                });
            });
        }

        /// <summary>
        /// Writes one season's title and date range into either the last-season or the new-season
        /// labels, chosen by isNew.
        /// </summary>
        private void SetTitleAndTime(int seaId,string title,long seaTimeStart, long seaTimeEnd,bool isNew)
        {
            string seaIdStr = seaId.ToString();
            //title字体需要01,  显示成1所以需要拼接
            if (int.Parse(seaIdStr)<=9)
            {
                // Pads single digits with a leading zero: season 3 becomes "03" while 12 stays
                // "12".
                seaIdStr = "0"+ seaIdStr;
            }

            if (!isNew)
            {
                lastSeasonTitle.text = title + " "+seaIdStr + " " + LocalizedUtil.T("HomeStarSeasonTitle");
            }
            else
            {
                newSeasonTitle.text = title + " " + seaIdStr + " " + LocalizedUtil.T("HomeStarSeasonTitle");
            }

            //time
            DateTime start = (new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddSeconds(seaTimeStart + 8 * 3600);
            // The timestamps are taken as Unix seconds and shifted by eight hours before
            // formatting, so the printed day is the UTC+8 day: a start at 16:00 UTC prints as the
            // next day.
            string startTimeStr = start.ToString("yyyy/MM/dd");
            DateTime end = (new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddSeconds(seaTimeEnd + 8 * 3600);
            string endTimeStr = end.ToString("yyyy/MM/dd");
            
            if (!isNew)
            {
                lastSeasonTime.text = startTimeStr +"~"+endTimeStr;
            }
            else
            {
                newSeasonTime.text = startTimeStr + "~" + endTimeStr;
            }
        }

        private List<StarRankRewardData> rankDataOSA = new List<StarRankRewardData>();
        private void ShowRankReward()
        {
            // The scroller is reset with no cells before rankDataOSA is cleared and refilled.
            OSA_DecorateScroller.SetDatas(new List<StarRankRewardData>());
            rankDataOSA.Clear();
            foreach (var item in Client.Ins.HomeStarDesign.StarRankRewardList.Values)
            {
                // Only rewards whose Type is 1 are listed; other entries in StarRankRewardList are
                // skipped.
                if (item.Type ==1)
                {
                    rankDataOSA.Add(item);
                }
            }
            OSA_DecorateScroller.SetDatas(rankDataOSA);
        }
        public void GoToNewSeason()
        {
            // A failed response does nothing, leaving the dialog open.
            Client.Ins.NewNetWork.Req("Design.GetSeason", null, false, b =>
            {
                if (b.Success)
                {
                    // A day different from the stored CurDay clears isTomorrow, closes this dialog
                    // and opens the main dialog with false; the same day only shows the
                    // design-starting tip.
                    if (b.Ret.OptObject()["day"].OptInt() != Client.Ins.HomeStarDesign.CurDay)
                    {
                        Client.Ins.HomeStarDesign.isTomorrow = false;
                        ModMenu.Ins.Back();
                        HomeStarMainDialog.Show(false);
                    }
                    else
                    {
                        CommonTip.Show(LocalizedUtil.T("HomeStar_DesignStarting"));
                    }
                }
            });
        }

        public void ClickClose()
        {
            // Going back and the close sound run in the animation's completion callback, after the
            // popup has finished closing.
            EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
            {
                ModMenu.Ins.Back();
                AudioManager.Ins.CloseDialogAudioClip();
            });
        }
    }

    /// <summary>
    /// 不同排名的对应奖励
    /// </summary>
    public class RankItemReward : SimpleCellView
    {
        public Text rankCount;
        public Text rankMore;
        public GameObject conScro;
        public GameObject content;
        public GameObject ItemRewardPre;

        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            base.UpdateCell(holder, data);

            var rankData = (StarRankRewardData)data;

            int rankMin = rankData.RankRangeMin;
            int rankMax = rankData.RankRangeMax;
            // Min equal to max means a single rank, e.g. 1..1 shows rankCount with 1, while 4..10
            // hides it and shows rankMore filled with 4 and 10.
            rankCount.gameObject.SetActive(rankMin==rankMax);
            rankMore.gameObject.SetActive(!(rankMin == rankMax));
            if (rankMin==rankMax)
            {
                rankCount.text = string.Format(LocalizedUtil.T("HomeStarOver_SeasonRewardRank"), rankMin);
            }
            else
            {
                rankMore.text= string.Format(LocalizedUtil.T("HomeStarOver_SeasonRewardRankMore"), rankMin, rankMax);
            }

            //清空
            CleanContent();
            //复制并赋值
            for (int i = 0; i < rankData.RewardID.Count; i++)
            {
                // RewardID and RewardCount are read as parallel lists by index, so RewardCount
                // needs at least as many entries as RewardID.
                var rewardData = Instantiate(ItemRewardPre, content.transform).transform;
                rewardData.GetComponent<RankItemSmall>().BindData(rankData.RewardID[i], rankData.RewardCount[i]);
            }

            // 滑动互动
            DragDispatch dispatchComp = conScro.GetComponent<DragDispatch>();
            if (dispatchComp == null)
            {
                dispatchComp = conScro.AddComponent<DragDispatch>();
            }
            dispatchComp.HDragGo = conScro.gameObject;
            // Vertical drags go to the dialog's scroller through the static Ins, so this cell
            // needs an open HomeStarOverDialog.
            dispatchComp.VDragGo = HomeStarOverDialog.Ins.OSA_DecorateScroller.gameObject;
        }

        private void CleanContent()
        {
            int count = content.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                var trans = content.transform.GetChild(i);
                // Unity's Destroy takes effect at the end of the frame, so child indices stay
                // stable while this loop walks all count children.
                Destroy(trans.gameObject);
            }
        }
    }
}
