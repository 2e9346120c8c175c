/*
 * Explains the daily or season ranking rewards. Show passes a RewardType through the overlay
 * arguments, and OnUIShow reads it back from args[0] to set the titles and fill the scroller with
 * matching StarRankRewardList rows. Daily uses reward Type 2 and season Type 1; Type 3 rows belong
 * to the main dialog's daily box.
 */
using System;
using System.Collections.Generic;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class HomeStarSeasonDescDialog : SingleUiBehaviour<HomeStarSeasonDescDialog>
    {
        public Transform Main;
        public Image Mask;

        private RewardType _rewardType;
        public Text title;
        public Text rankTitle;
        public Text bottomTitle;
        public OSA.SimpleScroller OSA_DecorateScroller;

        public static void Show(RewardType type)
        {
            UIMod<ModMenu>.Ins.Overlay(new[] { "UI/HomeStarDesign/HomeStarSeasonDescDialog" }, type);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            EffectManager.Ins.PopupDialogShow(Main, Mask);
            // args[0] must be the RewardType passed by Show; other RewardType values leave the
            // titles and the list untouched.
            _rewardType = (RewardType)args[0];
            InitRankReward(_rewardType);
        }

        void InitRankReward(RewardType type)
        {
            switch (type)
            {
                case RewardType.TodayRankReard:
                    //今日排行
                    SetTitles(type);
                    ShowRankReward(2);
                    break;
                case RewardType.SeasonRankReward:
                    //赛季排行
                    SetTitles(type);
                    ShowRankReward(1);
                    break;
            }
        }

        private void SetTitles(RewardType type)
        {
            switch (type)
            {
                case RewardType.TodayRankReard:
                    title.text = "HomeStarRankDailyDesc".T();
                    rankTitle.text = "HomeStarRankDailyReward".T();
                    bottomTitle.text = "HomeStarRankDailyRewardDesc".T();
                    break;
                case RewardType.SeasonRankReward:
                    title.text = "HomeStarRankSeasonDesc".T();
                    rankTitle.text = "HomeStarRankSeasonReward".T();
                    // SeasonEndTime is read as Unix seconds; eight hours are added before only the
                    // date is formatted, so an end at 20:00 UTC shows the following day.
                    DateTime Jan1st1970 = new DateTime
                        (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    DateTime myDateTime = Jan1st1970.AddSeconds(Client.Ins.HomeStarDesign.SeasonEndTime+8*3600);
                    var time = myDateTime.ToString("yyyy/MM/dd");
                    bottomTitle.text = string.Format("HomeStarRankSeasonRewardDesc".T(), time);
                    break;
            }
        }
        
        //设置奖励
        private List<StarRankRewardData> rankDataOSA=new List<StarRankRewardData>();

        void ShowRankReward(int type)
        {
            // rankDataOSA is reused across openings: the scroller gets an empty list first, then
            // the shared list is cleared, refilled with rows of the requested type and handed
            // back.
            OSA_DecorateScroller.SetDatas(new List<StarRankRewardData>());
            rankDataOSA.Clear();
            foreach (var item in Client.Ins.HomeStarDesign.StarRankRewardList.Values)
            {
                if (item.Type == type)
                {
                    rankDataOSA.Add(item);
                }
            }
            OSA_DecorateScroller.SetDatas(rankDataOSA);
        }

        //关闭
        public void ClickClose()
        {
            EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
            {
                UIMod<ModMenu>.Ins.Back();
                AudioManager.Ins.CloseDialogAudioClip();
            });
        }
    }
}
