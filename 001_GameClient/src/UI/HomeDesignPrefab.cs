/*
 * Activity tab for the home design contest: a ticking countdown, today's top-five leaderboard and
 * the player's own row. Refresh sets the countdown from the season's remaining seconds and
 * requests today's rank data. When the request's callback runs, the list is padded to five
 * entries, ranked and handed to the scroller, and then the player's rank, score, avatar and VIP
 * badge are filled. Update takes one second off the shared counter for each elapsed second, and
 * the go button loads the home scene and opens the design dialog there.
 */
using System;
using System.Collections.Generic;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using GameClient;
using OSA;
using UnityEngine;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;

namespace UI
{
    public class HomeDesignPrefab : ActivityPrefab
    {
        /// <summary>
        /// Seconds left until the next one-second tick; Update counts it down by frame time.
        /// </summary>
        private float timer = 1;
        /// <summary>
        /// Remaining season seconds, loaded in StartTimeCountDown and reduced by one on each tick.
        /// </summary>
        private long seaCount = 0;
        public Text dailyTimeCountDown;
        public Sprite[] rankSprites;
        public Sprite[] rankFrames;
        [RenameAttr("玩家头像")][Header("自己的数据")]public Image My_HeadImg;
        [RenameAttr("玩家排名图片")]public Image RankImg;
        [RenameAttr("排名背景")]public Image RankBG;
        [RenameAttr("我的排名")]public Text Text_My_Rank;
        [RenameAttr("名字")]public Text Text_My_Name;
        [RenameAttr("积分")]public Text Text_My_Score;

        public GameObject ObjVip;
        public Text TxtVip;
        
        [RenameAttr("排行榜列表")] public SimpleScroller OSA_Rank;


        public override void Refresh()
        {
            InitData();
        }

        private void InitData()
        {
            StartTimeCountDown();
            GetHomeDesignRank();
        }

        private void StartTimeCountDown()
        {
            seaCount = Client.Ins.HomeStarDesign.SeasonRemainTime;
            DailyCountDown();
        }

        private void Update()
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                // One decrement per tick; any overshoot below zero in timer is dropped when it is
                // reset to 1.
                seaCount--;
                timer = 1;
                DailyCountDown();
            }
        }

        /// <summary>
        /// 点击前往家园场景进行活动
        /// </summary>
        public void ClickGoHomeSceneToAct()
        {
            MainDialog.Ins.SetClickMaskState(true);
            ActivityDialog.Ins.ClickHomeStarDesignToClose();
            ModMenu.Ins.BackTo(null, true);
            LoadingDialog.OnShow();
            // The callback opens the design main dialog only when loading succeeded and the home
            // board exists.
            LoadingDialog.Ins.StartLoad("HomeScene", LoadingScene.HomeScene, state =>
            {
                if (state && HomeMainBoard.Ins)
                {
                    HomeMainBoard.Ins.OpenHomeStarDesignMainDialog();
                }
            });
            
        }

        void DailyCountDown()
        {
            // Only the part within a day is shown; e.g. 90061 seconds is 1 day plus 3661, which
            // displays 01:01:01.
            TimeSpan ts = TimeSpan.FromSeconds(seaCount % 86400);
            dailyTimeCountDown.text = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours,ts.Minutes,ts.Seconds);
        }

        public void Rank_Instruct()
        {
            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.Eject);
            HomeStarSeasonDescDialog.Show(RewardType.TodayRankReard);
        }

        private void GetHomeDesignRank()
        {
            Client.Ins.HomeStarDesign.GetRankTodayData(() =>
            {
                RefreshRankData();//刷新数据
                RenewRankDataForMyself();//只刷新自己的数据
            });
        }

        void RefreshRankData()
        {
            if(OSA_Rank.isActiveAndEnabled == false)
                return;

            var allData = Client.Ins.HomeStarDesign.TodayRankDatas;
            allData = InitRankData(allData);
            OSA_Rank.SetDatas(allData);

            // Only the first three cells get a frame, using rankFrames[1] to rankFrames[3], so
            // rankFrames needs at least four entries.
            for (int i = 0; i < 5; i++)
            {
                if (i < 3)
                {
                    CellViewsHolder item = OSA_Rank.GetCellViewsHolder(i);
                    HomeRankItem item1 = item.views.GetComponent<HomeRankItem>();
                    item1.HeadBg.sprite = rankFrames[i + 1];
                }
            }
        }

        List<HomeStarUserRankData> InitRankData(List<HomeStarUserRankData> input)
        {
            // Pads with placeholder entries so five rows always show; this adds to the same list
            // the module holds.
            while (input.Count < 5)
            {
                input.Add(InitDefaultData());
            }

            // Ranks come from list position and overwrite any rank already in the data.
            for (int i = 0; i < 5; i++)
            {
                input[i].Rank = i + 1;
            }
            
            return input;
        }

        public HomeStarUserRankData InitDefaultData()
        {
            var data = new HomeStarUserRankData
            {
                Name = LocalizedUtil.T("HomeStarDesign_Leaderboard_None"), Score = 0,VIPLevel = 0
            };
            return data;
        }

        void RenewRankDataForMyself()
        {
            var module = Client.Ins.HomeStarDesign;
            
            Text_My_Name.text = Client.Ins.Player.Me.Name;
            Client.Ins.Player.Me.LoadAvatar(My_HeadImg);
            Text_My_Score.text = module.MyTodayScore.ToString();
            ObjVip.SetActive(Client.Ins.Player.Me.VipLevel.Level > 0);
            TxtVip.text = $"VIP{Client.Ins.Player.Me.VipLevel.Level}";
            // Ranks 1 to 3 use a badge image indexed by the rank itself, so rankSprites is read at
            // indexes 1 to 3.
            if (module.MyTodayRank <= 3 && module.MyTodayRank > 0 )
            {
                RankImg.gameObject.SetActive(true);
                Text_My_Rank.gameObject.SetActive(false);
                RankBG.gameObject.SetActive(false);
                RankImg.sprite = rankSprites[module.MyTodayRank];
            }
            else if(module.MyTodayRank >= 1000 || module.MyTodayRank == 0)
            {
                RankImg.gameObject.SetActive(false);
                Text_My_Rank.gameObject.SetActive(true);
                RankBG.gameObject.SetActive(true);
                Text_My_Rank.text = "999+";
                Text_My_Name.text = LocalizedUtil.T("HomeStarDesign__Leaderboard_Me");
            }
            else
            {
                RankImg.gameObject.SetActive(false);
                Text_My_Rank.gameObject.SetActive(true);
                RankBG.gameObject.SetActive(true);
                Text_My_Rank.text = module.MyTodayRank.ToString();
            }
        }
    }
}
