/*
 * Drives the home-star design contest screen: the daily and season leaderboards, the current theme
 * with its style and decoration targets, the entry button with its diamond cost, the daily
 * participation reward box and the countdowns. Opening runs InitData, which loads today's ranking
 * and then asks the server for contest data. The countdown, the reward box state and the
 * first-open instructions are set up only inside that reply. Most buttons first call
 * ClickAllToHidePreView so an open reward preview shrinks away. Update ticks the season countdown
 * once per second and closes the screen when a day or the season ends.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using FX;
using Game;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XPlugin;
using XPlugin.Data.Json;
using XUI;

namespace UI
{
    public class HomeStarMainDialog : SingleUiBehaviour<HomeStarMainDialog>
    {
        public Transform Main;
        public Image Mask;
        public GameObject Glass;

        /// <summary>
        /// Set by Show and read in the InitData server callback; true forces the theme instructions
        /// to open.
        /// </summary>
        private bool _isFirstOpen = false;
        /// <summary>
        /// Set to "Today" or "Season" only after the matching ranking request returns.
        /// </summary>
        public string RankType;
        [Header("排行榜")]
        public GameObject rankToday;
        public GameObject rankSeason;
        public GameObject firstRankHad;
        public GameObject firstRankNo;
        public GameObject secondRankHad;
        public GameObject secondRankNo;
        public GameObject thirdRankHad;
        public GameObject thirdRankNo;
        public OSA.SimpleScroller OSA_DecorateScroller;
        public GameObject rankContentHadNo;
        public GameObject myRank;

        public Text seasonRankTitle1;
        public Text seasonRankTitle2;
        
        [Header("赛题"), Space()]
        public GameObject seasonTheme;
        public Sprite[] themes;
        public Text seasonTitle;
        public GameObject styleDemand;
        public Sprite[] styleStar;
        public GameObject decorateContent;
        public GameObject decorateItemPre;
        public Text scoreText;
        public Text designTimes;
        public Text seasonCountDown;
        public Text rankRefreshCountDown;
        public Text seaQueCountDown;
        
        [Header("奖励盒子"), Space()]
        public GameObject boxRewardNode;
        public GameObject boxPlayRewardNode;
        public GameObject boxOpenRewardNode;
        public GameObject rewardLight;
        private GameObject ItemSpriteMap;

        [Header("按钮"), Space()]
        public GameObject btn_startDes;
        public GameObject btn_cantDes;
        public GameObject right_contentQue;
        public GameObject right_reward;
        public GameObject right_tip;
        
        /// <summary>
        /// Passed unchanged to BindData_BoxPreView.
        /// </summary>
        private int ShowTimes = 3;
        
        /// <summary>
        /// Seconds left until the next countdown tick; Update resets it to 1 after each tick.
        /// </summary>
        private float timer = 1f;        
        /// <summary>
        /// Pop-in scale tween of the reward preview; HideRewardBoxMap kills it so it cannot fight
        /// the shrink tween.
        /// </summary>
        private Tweener Twe;
        
        public static void Show(bool isFirstOpen=false)
        {
            UIMod<ModMenu>.Ins.Overlay(new[] { "UI/HomeStarDesign/HomeStarMainDialog" });
            Ins._isFirstOpen = isFirstOpen;
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            EffectManager.Ins.PopupDialogShow(Main, Mask);
            // true starts the countdown once contest data arrives.
            InitData(true);
        }

        private void InitData(bool isNeedTime)
        {
            //设计目标
            ClickRankToday();
            GetContextQue(() =>
            {
                //因为没有数据所以需要先请求服务器再倒计时
                if (isNeedTime)
                {
                    StartTimeCountDown();
                }

                //奖励状态
                JudgeRewardBoxState();
                
                //是否第一次打开
                if ((_isFirstOpen || !Client.Ins.HomeStarDesign.IsSeasonFirstOpen))
                {
                    // Shown when the caller asked for it or the first-open flag is still false;
                    // the flag is then set, so later openings skip it unless asked.
                    ContestQue_Instruct();
                    Client.Ins.HomeStarDesign.IsSeasonFirstOpen = true;
                }
            });
        }

        //设置玩家信息
        private void SetRankData(string type)
        {
            var starDesign = Client.Ins.HomeStarDesign;
            // Only exactly "Today" selects the daily data; any other string selects the season
            // lists.
            var isToday = type == "Today";
            var myRankData = isToday ? starDesign.MyTodayRank : starDesign.MySeasonRank;
            var rankData = isToday ? starDesign.TodayRankDatas : starDesign.SeasonRankDatas;
            // Toggles podium and list placeholders before binding; for example 2 entries show the
            // first and second slots, the third placeholder and the empty-list placeholder.
            ShowRankHaveNo(rankData.Count);
            var topScore = isToday ? starDesign.MyTodayScore : starDesign.MySeasonScore;
            //设置自己的信息
            myRank.GetComponent<MyRankMessageItem>().BindDataToMine(myRankData,topScore);
            // Only the daily type updates HighScore and its label, so switching to season leaves
            // today's value on screen.
            SetTodayHighScore(topScore, type);
            //设置前三名信息
            if (rankData.Count > 0)
            {
                List<HomeStarUserRankData> otherData = new List<HomeStarUserRankData>();
                // Indices 0 to 2 bind the podium widgets and every later entry goes to the
                // scroller, so a list of 10 puts 7 rows in it.
                for (int i = 0; i < rankData.Count; i++)
                {
                    var data = rankData[i];
                    var uid = data.ID;
                    if (i == 0)
                    {
                        firstRankHad.GetComponent<RankTopThreeItem>().BindData(data,Client.Ins.Player.Me.ID==uid);
                    }
                    else if (i == 1)
                    {
                        secondRankHad.GetComponent<RankTopThreeItem>().BindData(data,Client.Ins.Player.Me.ID==uid);
                    }
                    else if (i == 2)
                    {
                        thirdRankHad.GetComponent<RankTopThreeItem>().BindData(data,Client.Ins.Player.Me.ID==uid);
                    }
                    else
                    {
                        otherData.Add(data);
                    }
                }

                // With no entries the scroller is not given new data, but ShowRankHaveNo has
                // hidden it.
                OSA_DecorateScroller.SetDatas(otherData);
            }
        }
        
        //体现是否存在第一张第二张第三张
        private void ShowRankHaveNo(int count)
        {
            // Each podium slot shows its filled or placeholder object by count, and the scroller
            // appears only past three entries; rankContentHadNo covers the list area for 3 or
            // fewer.
            firstRankHad.SetActive(count > 0);
            secondRankHad.SetActive(count > 1);
            thirdRankHad.SetActive(count > 2);
            OSA_DecorateScroller.gameObject.SetActive(count > 3);
            
            firstRankNo.SetActive(count<1);
            secondRankNo.SetActive(count<2);
            thirdRankNo.SetActive(count<3);
            rankContentHadNo.SetActive(count<4);
        }

        //设置历史最高分
        void SetTodayHighScore(int score,string type)
        {
            if (type.Equals("Season"))
            {
                return;
            }
            Client.Ins.HomeStarDesign.HighScore = score;
            scoreText.text = Client.Ins.HomeStarDesign.HighScore.ToString();
        }

        //获取赛题
        void GetContextQue(Action callBack)
        {
            Client.Ins.HomeStarDesign.GetContextQueToNet(() =>
            {
                // DesignTimes counts today's attempts; fewer than 3 shows the free start button,
                // otherwise the paid button with its diamond price.
                btn_startDes.SetActive(Client.Ins.HomeStarDesign.DesignTimes < 3);
                btn_cantDes.SetActive(Client.Ins.HomeStarDesign.DesignTimes >= 3);
                if (Client.Ins.HomeStarDesign.DesignTimes >= 3)
                {
                    // Price is (DesignTimes - 2) * 50 capped at 300, e.g. 3 gives 50, 5 gives 150,
                    // 9 gives 300; OnBtnStarDesignClick charges by the same formula.
                    btn_cantDes.transform.GetChild(0).GetComponent<Text>().text =( (Client.Ins.HomeStarDesign.DesignTimes - 2) * 50 <= 300 ? (Client.Ins.HomeStarDesign.DesignTimes - 2) * 50 : 300).ToString();
                }
                // A null activity switches the right panel to the tip view.
                SetStyleAndDecorete(Client.Ins.HomeStarDesign.GetCurActivityData());
                //callBack返回
                callBack?.Invoke();
            });
        }

        void SetStyleAndDecorete(StarDesignData starDesignData)
        {
            right_contentQue.SetActive(starDesignData!=null);
            right_reward.SetActive(starDesignData!=null);
            right_tip.SetActive(starDesignData==null);
            // The season title is set in both branches, with or without an active theme.
            if (starDesignData==null)
            {
                SetSeasonTitle();
                return;
            }
            
            SetSeasonTitle();
            var theID = starDesignData.ID;
            //设置赛题-图片
            var themeBg = starDesignData.ThemeBG;
            // ThemeBG is 1-based into themes, so 1 picks themes[0]; values past the array only log
            // an error and keep the old sprite.
            if (themeBg > themes.Length)
            {
                Debug.LogError("超出了赛题数量");
            }
            else
            {
                seasonTheme.transform.GetComponent<Image>().sprite  =  themes[themeBg - 1];
            }
            //设置赛题-名字
            seasonTitle.text =  Utility.Ins.GetLocallizedByIDAll(theID,"StarDesignThemeName_").T();
            //风格和装饰
            CleanInitStyleAndDecorate();
            // The cleanup above must run first: it resets every star to the neutral sprite and
            // removes earlier decoration items, so a new theme does not stack on the old one.
            var stylePreference = starDesignData.StylePreference;
            // Entry i maps to styleDemand child i; its sign picks styleStar[0] (positive) or
            // styleStar[1] (negative) and its magnitude sets how many stars change, e.g. -2
            // changes the first two stars of that row to styleStar[1].
            for (int i = 0; i < stylePreference.Count; i++)
            {
                var child = styleDemand.transform.GetChild(i);
                if (stylePreference[i] != 0)
                {
                    for (int j = 0; j < Mathf.Abs(stylePreference[i]); j++)
                    {
                        child.GetChild(j).transform.GetComponent<Image>().sprite = styleStar[stylePreference[i] > 0 ? 0 : 1];
                    }
                }
            }
            
            var targetItems = starDesignData.TargetItems;
            var targetPreferences = starDesignData.TargetPreference;
            // TargetPreference is read at the same index as TargetItems, so both lists need
            // matching lengths.
            for (int i = 0; i < targetItems.Count; i++)
            {
                Instantiate(decorateItemPre, decorateContent.transform).transform
                    .GetComponent<DecorateItems>().BindData(targetItems[i],targetPreferences[i]);
            }

            // Shows the free attempts left, e.g. 1 used gives "(2/3)".
            designTimes.text = "("+(3-Client.Ins.HomeStarDesign.DesignTimes)+"/3)";
        }

        private void SetSeasonTitle(){
            string sId = Client.Ins.HomeStarDesign.SeasonID.ToString();
            // Pads single digits, so season 7 becomes "07"; both rank titles get the same text.
            if (int.Parse(sId) <= 9)
            {
                sId = "0" + sId;
            }
            seasonRankTitle1.text = seasonRankTitle2.text = Client.Ins.HomeStarDesign.Title + " " + sId + " " +
                                     "HomeStarSeasonTitle".T();
        }

        //奖励盒子-状态
        void JudgeRewardBoxState()
        {
            // The three checks give one of three box states: unclaimed with no design today
            // (closed box, no light), designed but unclaimed (claimable box with a spinning
            // light), and claimed (open box). A claimed reward wins whatever DesignTimes is.
            if (Client.Ins.HomeStarDesign.DesignTimes == 0 && !Client.Ins.HomeStarDesign.IsGetReward)
            {
                boxRewardNode.SetActive(true);
                boxPlayRewardNode.SetActive(false);
                boxOpenRewardNode.SetActive(false);
                StopLightActionSingle();
            }

            if (Client.Ins.HomeStarDesign.DesignTimes > 0 && !Client.Ins.HomeStarDesign.IsGetReward)
            {
                boxRewardNode.SetActive(false);
                boxPlayRewardNode.SetActive(true);
                boxOpenRewardNode.SetActive(false);
                LightActionSingle(rewardLight.transform);
            }

            if (Client.Ins.HomeStarDesign.IsGetReward)
            {
                boxRewardNode.SetActive(false);
                boxPlayRewardNode.SetActive(false);
                boxOpenRewardNode.SetActive(true);
                StopLightActionSingle();
            }
        }
        
        private void CleanInitStyleAndDecorate()
        {
            for (int i = 0; i < styleDemand.transform.childCount; i++)
            {
                var child = styleDemand.transform.GetChild(i);
                for (int j = 0; j < child.childCount; j++)
                {
                    child.GetChild(j).transform.GetComponent<Image>().sprite  =styleStar[2];
                }
            }

            if (decorateContent.transform.childCount <= 0)
            {
                return;
            }
            
            // Unity defers Destroy to the end of the frame, so childCount stays the same during
            // this loop and every old item is removed.
            for (int i = 0; i < decorateContent.transform.childCount; i++)
            {
                Destroy(decorateContent.transform.GetChild(i).gameObject);
            }
        }
        
        //切换今天排行
        public void ClickRankToday()
        {
            AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.ClickElement);
            ClickAllToHidePreView();
            // Hides the Today control's parent and shows the Season one, so the visible control
            // switches to the other ranking.
            rankToday.transform.parent.gameObject.SetActive(false);
            rankSeason.transform.parent.gameObject.SetActive(true);
            // RankType and the displayed data change only when the reply arrives.
            Client.Ins.HomeStarDesign.GetRankTodayData(() =>
            {
                RankType = "Today";
                SetRankData("Today");
            });
        }

        //切换赛季排行
        public void ClickRankSeason()
        {
            AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.ClickElement);
            ClickAllToHidePreView();
            rankToday.transform.parent.gameObject.SetActive(true);
            rankSeason.transform.parent.gameObject.SetActive(false);
            Client.Ins.HomeStarDesign.GetRankSeasonData(() =>
            {
                RankType = "Season";
                SetRankData("Season");
            });

        }
        
        //今天说明-按钮
        public void RankToday_Instruct()
        {
            AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.Eject);
            ClickAllToHidePreView();
            HomeStarSeasonDescDialog.Show(RewardType.TodayRankReard);
        }
        //赛季说明-按钮
        public void RankSeason_Instruct()
        {
            AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.Eject);
            ClickAllToHidePreView();
            HomeStarSeasonDescDialog.Show(RewardType.SeasonRankReward);
        }

        //赛题说明-按钮
        public void ContestQue_Instruct()
        {
            AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.Eject);
            ClickAllToHidePreView();
            HomeStarQueDescDialog.Show();
        }

        //奖励箱子-按钮
        public void ClickRewardBox()
        {
            ClickAllToHidePreView();
            // Contest data is fetched again so DesignTimes and the reward flag are current before
            // deciding.
            Client.Ins.HomeStarDesign.GetContextQueToNet(() =>
            {
                var isReward = Client.Ins.HomeStarDesign.IsGetReward;
                var designTime = Client.Ins.HomeStarDesign.DesignTimes;
                //未参加
                if (designTime == 0)
                {
                    LookRewardBox();
                    return;
                }
                //参加了但是未领
                if (designTime>0 && !isReward)
                {
                    StatEvent.Activity_Design_Contest_Reward.Trigger();
                    // On success the box opens locally and the home board tip is refreshed; a
                    // failed reply leaves the box as is. An already claimed reward matches neither
                    // check, so nothing happens.
                    Client.Ins.NewNetWork.Req("Design.GetDailyReward", null, false, ret =>
                    {
                        if (ret.Success)
                        {
                            GetDailyReward();
                            //刷新首页活动状态
                            HomeMainBoard.Ins.HideHomeStarBtnTip(false);
                        }
                    }, true, false);
                }
            });
        }

        //获取了从服务器每日奖励
        void GetDailyReward()
        {
            // Only Type 3 rows make up the daily box; each RewardID is repeated RewardCount times,
            // e.g. IDs [5, 9] with counts [2, 1] give [5, 5, 9].
            foreach (var item in Client.Ins.HomeStarDesign.StarRankRewardList.Values)
            {
                if (item.Type == 3)
                {
                    var data = item;
                    var rewards = new List<int>();
                    for (int i = 0; i < data.RewardID.Count; i++)
                    {
                        for (int j = 0; j < data.RewardCount[i]; j++)
                        {
                            rewards.Add(data.RewardID[i]);
                        }              
                    }
                    ShowGetRewardInShopDialog.Show(rewards);
                    boxRewardNode.SetActive(false);
                    boxPlayRewardNode.SetActive(false);
                    boxOpenRewardNode.SetActive(true);
                }
            }
        }
        
        //打开装潢-按钮
        public void OnBtnStarDesignClick()
        {
            ClickAllToHidePreView();
            Client.Ins.HomeStarDesign.IsCanDesiRoom(isCan =>
            {
                if (isCan)
                {
                    //消耗钻石进入装修界面
                    int needDiamond = 0;
                    // Fewer than three attempts cost 0 diamonds; SpendDiamond(0) is still called,
                    // and loading starts only if it returns true.
                    if (Client.Ins.HomeStarDesign.DesignTimes >= 3)
                    {
                        needDiamond = ((Client.Ins.HomeStarDesign.DesignTimes - 2) * 50) <= 300
                            ? (Client.Ins.HomeStarDesign.DesignTimes - 2) * 50
                            : 300;
                    }
                    if (Client.Ins.Player.SpendDiamond(needDiamond))
                    {
                        Debug.Log("加载活动赛题"+ Client.Ins.HomeStarDesign.CurActivityID);
                        StatEvent.Activity_Design_Contest_Start?.Trigger("design_contest_daily_times",Client.Ins.HomeStarDesign.DesignTimes);
                        // Steps the menu back before the loading dialog starts the design scene.
                        UIMod<ModMenu>.Ins.BackTo();
                        LoadingDialog.OnShow();
                        LoadingDialog.Ins.StartLoad("HomeStarDesignScene", LoadingScene.HomeStarDesignScene, isSuccess =>
                        {
                        }, 1, true);
                    }
                }
                else
                {
                    CommonTip.Show("HomeStar_DesignOver".T());
                }
            });
        }

        //查看奖励-按钮
        public void LookRewardBox()
        {
            // Unlike GetDailyReward, IDs and counts stay in parallel lists for the preview.
            List<int> listItemID = new List<int>();
            List<int> listItemNum = new List<int>();
            foreach (var item in Client.Ins.HomeStarDesign.StarRankRewardList.Values)
            {
                if (item.Type == 3)
                {
                    var data = item;
                    for (int i = 0; i < data.RewardID.Count; i++)
                    {
                        listItemID.Add(data.RewardID[i]);
                        listItemNum.Add(data.RewardCount[i]);
                    }              
                }
            }
            // Any open preview shrinks and is destroyed first; the new one is created only in the
            // callback, so two previews never overlap.
            HideRewardBoxMap(() =>
             {
                 ItemSpriteMap = TipsManager.Ins.CreateTips("TipsPrefab/HomeStarBoxRewardPreView", boxRewardNode.transform);
                 ItemSpriteMap.transform.localPosition = new Vector3(-20f, 50f, 0);
                 // Pops to 1.2 scale over 0.3 s, then settles back to 1 in 0.05 s.
                 Twe = ItemSpriteMap.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.3f).OnComplete(() =>
                 {
                     ItemSpriteMap.transform.DOScale(new Vector3(1f, 1f, 1f), 0.05f);
                 });
                 ItemSpriteMap.GetComponent<ItemSpriteMapTips>().BindData_BoxPreView(listItemID, listItemNum, ShowTimes
                     , () =>
                     {
                         // The tip's close callback hides it with the same shrink animation.
                         HideRewardBoxMap();
                     });
             });
        }

        void HideRewardBoxMap(Action cb=null)
        {
            // Unity treats a destroyed object as equal to null, so once the shrink finishes the
            // next call takes the else branch.
            if (ItemSpriteMap != null)
            {
                // Killing the pop-in tween stops it scaling up while the shrink runs.
                Twe?.Kill();
                ItemSpriteMap.transform.DOScale(new Vector3(0, 0, 0), 0.3f).OnComplete(() =>
                {
                    Destroy(ItemSpriteMap);
                    cb?.Invoke();
                });
            }
            else
            {
                cb?.Invoke();
            }
        }

        //还原所有弹出去的自弹图
        public void ClickAllToHidePreView()
        {
            HideRewardBoxMap();
        }

        /// <summary>
        /// Handle of the endless reward-light rotation, kept so StopLightActionSingle can end it.
        /// </summary>
        private DG.Tweening.Core.TweenerCore<Quaternion, Vector3, QuaternionOptions> _tweSingle;

        public void LightActionSingle(Transform gameObject)
        {
            // Spins a full turn with linear ease and endless incremental loops; ChangeEndValue
            // sets the duration to 10, so the light turns once every 10 seconds until it is
            // killed.
            _tweSingle = gameObject.DORotate(new Vector3(0, 0, -360), 1, RotateMode.FastBeyond360).SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Incremental).Pause()
                .ChangeEndValue(new Vector3(0, 0, -360), 10, true).Play();
        }

        public void StopLightActionSingle()
        {
            _tweSingle?.Kill();
        }

        //开始倒计时
        private bool IsStartCountDown = false;
        //赛季倒计时
        private long seaCount;
        
        void StartTimeCountDown()
        {
            // Update does nothing until this flag is set.
            IsStartCountDown = true;
            // seaCount holds the remaining season time in seconds, and Update counts it down.
            seaCount = Client.Ins.HomeStarDesign.SeasonRemainTime;
            DailyCountDown();
            //赛季倒计时两小时后的出现
            if (Client.Ins.HomeStarDesign.RankTwoHours <= 0)
            {
                // Set only when not already positive, to the remaining-season value two hours
                // earlier, e.g. 90000 s gives 82800.
                Client.Ins.HomeStarDesign.RankTwoHours = seaCount - 2 * 3600;
            }
        }

        private void Update()
        {
            if (!IsStartCountDown)
            {
                return;
            }
            // Accumulates frame time so seaCount drops by one about each second; a frame longer
            // than a second still counts as only one tick.
            timer -= Time.deltaTime;
            
            if (timer <= 0)
            {
                seaCount--;
                timer = 1;

                // When the season ends, the countdown stops and the screen closes without the
                // popup animation.
                if (seaCount <= 0)
                {
                    IsStartCountDown = false;
                    ClickCloseTimeOn(() =>
                    {
                        Client.Ins.HomeStarDesign.isTomorrow = true;
                    });
                }

                //如果一天结束前关闭所有界面
                if (seaCount > 0
                    && seaCount % (24 * 60 * 60) == 0)
                {
                    // Closes on each exact day boundary, e.g. at 172800 s or 86400 s left; unlike
                    // the season end, the countdown flag stays set.
                    ClickCloseTimeOn(() =>
                    {
                        Client.Ins.HomeStarDesign.isTomorrow = true;
                        //明天首页按钮是否需要跳出明天的活动
                        HomeMainBoard.Ins.HideHomeStarBtnTip(true);
                    });
                }
                // Refreshes the daily clock on every tick.
                DailyCountDown();
            }
        }

        private void SeasonCountDown()
        {
            // Formats the whole remaining season time, not just the time within the day.
            seasonCountDown.text = SUtility.Kit_Num_Total_Hours_Min_Sec_Auto(seaCount,false);
        }

        //每天结算时间刷新
        private void DailyCountDown()
        {
            // Shows the time to the next day boundary by dropping whole days, e.g. 90061 s left
            // gives 3661 s, shown as 01:01:01.
            TimeSpan ts = TimeSpan.FromSeconds(seaCount % (24 * 60 * 60));
            seaQueCountDown.text =  $"{ts.Hours:D2}:{ts.Minutes:D2}:{ts.Seconds:D2}";
        }

        //关闭
        public void ClickClose()
        {
            Glass.SetActive(false);
            // Going back, stopping the light and the close sound happen only after the popup close
            // animation.
            EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
            {
                UIMod<ModMenu>.Ins.Back();
                StopLightActionSingle();
                AudioManager.Ins.CloseDialogAudioClip();
                
            });
        }

        //关闭并执行
        public void ClickCloseTimeOn(Action callBack)
        {
            // Closes at once without the popup animation, then runs the callback.
            Glass.SetActive(false);
                UIMod<ModMenu>.Ins.Back();
                StopLightActionSingle();
                callBack?.Invoke();
        }

        /// <summary>
        /// Numbers index Client.Ins.Icon and strings load as web images; other JSON types only log
        /// an error. A null image returns at once.
        /// </summary>
        public void LoadAvatar(Image image, JToken avatar)
        {
            if (image == null)
            {
                return;
            }

            if (avatar.IsNumber)
            {
                image.sprite = Client.Ins.Icon[avatar.OptInt()]?.GetIcon();
            }
            else if (avatar.IsString)
            {
                Client.Ins.Player.LoadWebImage(avatar.AsString(), image);
            }
            else
            {
                Debug.LogError($"{avatar} 头像格式不正确 type {avatar.Type}");
            }
        }
    }
}
