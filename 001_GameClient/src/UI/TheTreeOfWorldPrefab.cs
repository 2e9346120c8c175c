/*
 * Drives the world tree activity panel. Before the player owns the world tree it shows a task
 * list; afterwards it shows a ranking view with growth progress, stage reward chests and the
 * player's own rank. Refresh reads the countdowns and progress and starts an asynchronous ranking
 * load whose callback fills the list and the player's own row. It then picks the panel and either
 * fills the chest states and rank badge or rebuilds the task list. Update ticks the countdowns
 * once per second and goes back when the active one runs out. Chest and rank-reward previews share
 * one popup object, and each new preview first shrinks and destroys the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FX;
using OSA;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Update;
using XUI;
using GameClient;
using Game;
using Utility = GameClient.Utility;

namespace UI
{
    /// <summary>
    /// Holds one player's ranking entry.
    /// </summary>
    public class PlayerRankData
    {
        public int ID;
        public string Name;
        public XPlugin.Data.Json.JToken Avatar;
        public int Score;
        public int Rank;
        public bool isReceived;
    }

    public class TheTreeOfWorldPrefab :ActivityPrefab
    {
        [RenameAttr("排行阶段")]
        public Transform RankTransform;
        [RenameAttr("任务阶段")]
        public Transform TaskTransform;
        [RenameAttr("进度条")]
        public RectTransform ScheduleValue;
        [RenameAttr("进度背景")]
        public RectTransform ScheduleBG;
        
        
        
        [Header("排行榜")]
        public Transform Rank_Content;
        [RenameAttr("排行宝箱管理")]
        public Transform ScheduleBoxMgr;
        [RenameAttr("没有玩家进入排行榜")]
        public Transform NoPlayerEnter;
        [RenameAttr("排行榜列表")]
        public SimpleScroller OSA_Rank;
        public Transform OSA_RankNode;
        public Text Text_Time2;
        [RenameAttr("在排行内")]
        [Header("自己的数据")]
        public Transform InRank;
        [RenameAttr("在排行外")]
        public Transform OutRank;
        [RenameAttr("玩家头像")]
        public Image My_HeadImg;
        [RenameAttr("玩家排名图片")]
        public Image RankImg;
        [RenameAttr("排名背景")]
        public Image RankBG;
        [RenameAttr("我的排名")]
        public Text Text_My_Rank;
        [RenameAttr("名字")]
        public Text Text_My_Name;
        [RenameAttr("积分")]
        public Text Text_My_Score;
        [RenameAttr("上榜所需积分")]
        public Text Text_Need_Score;
        [RenameAttr("奖励已领取")]
        public Image RewardsReceived;
        [RenameAttr("奖励未领取")]
        public Image RewardsNotReceived;
        public GameObject VIP;
        public Text TxtVip;

        [Header("任务")]
        public Transform Content;
        public GameObject TaskItem;
        public Text Text_Time;
        [RenameAttr("全屏遮罩")]
        public Transform ClickAll;
        [RenameAttr("没有培育出")]
        public Transform NoCultivate;
        
        [Header("段位")]
        public Image ImgRank;
        [Header("段位")]
        public Image ImgRankSub;
        public Text TxtRank;
        
        /// <summary>
        /// Second counters loaded from the module in GetWorldTreeInfo and decremented by Update;
        /// which one is counted and shown depends on the branch order in Update and
        /// RefreshLeftTime.
        /// </summary>
        private int _timeLeftToSettle;
        private int _timeLeftToNextSchedule;
        private int _timeStaySettle;
        private int HourTime;
        private int Day;
        /// <summary>
        /// Set on the first expiry so that Back is called only once, even though Update keeps
        /// ticking.
        /// </summary>
        private bool isClose;
        /// <summary>
        /// Passed unchanged to every reward preview binding.
        /// </summary>
        private int ShowTimes = 5;
        
        /// <summary>
        /// Share of the progress bar for each tree level; eight levels fill it (8 × 0.125 = 1).
        /// </summary>
        private const float cWorldTreeScheduleUnit = 0.125f;

        public override void Refresh()
        { 
            // Must run first: it loads the countdowns and progress and starts the ranking request
            // that the rank view uses.
            GetWorldTreeInfo();
            CheckShowTaskOrRanking();

            if (Client.Ins.MergeForest.IsHaveWorldTree)
            {
                RefreshRewardBoxState();
                ShowRewardBoxJump();
                    
                RefreshRankUI();
            }
            else
            {
                InitialViewInfo();
            }
        }

        private void OnEnable()
        {
            // Listens for rank-chest clicks only while the panel is enabled; OnDisable removes the
            // same handler, so a hidden panel opens no previews.
            TheTreeOfWorldModule.EventTreeRankReward.Register(EventTreeRankReward);
        }

        private void OnDisable()
        {
            TheTreeOfWorldModule.EventTreeRankReward.Remove(EventTreeRankReward);
        }

        private void GetWorldTreeInfo()
        {
            TheTreeOfWorldModule theTreeOfWorldModule = Client.Ins.WorldTree;
            _timeLeftToSettle = theTreeOfWorldModule.TimeLeftToSettle;
            // Seconds until the current settlement period ends, measured against the server clock
            // and truncated to int.
            _timeStaySettle = (int)(theTreeOfWorldModule.CurScheduleSettleEndTime - Utility.Ins.ServerTime);
            _timeLeftToNextSchedule = theTreeOfWorldModule.TimeLeftToPreHeatEnd;
                
            RefreshLeftTime();
            InitWorldTreeGrowProgress();
                
            // The ranking data arrives later; when it does, the callback fills the list and the
            // player's own row, so these views are empty or stale until then.
            theTreeOfWorldModule.LoadRankingData(() =>
            {
                RefreshRankingView();
                RefreshSelfRankingShow();
            });
        }
        
        /// <summary>
        /// 刷新排行榜界面
        /// </summary>
        private void RefreshRankingView()
        {
            // Skips the list while the ranking scroller is inactive, for example while the task
            // panel is showing.
            if (!OSA_Rank.isActiveAndEnabled)
                return;
            
            var list = Client.Ins.WorldTree.RankingData;
            NoPlayerEnter.gameObject.SetActive(list.Count == 0);
            
            // With no entries, only the empty notice is shown and the scroller keeps its previous
            // data.
            if (list.Count > 0)
            {
                OSA_Rank.SetDatas(list);
            }
        }

        private void RefreshSelfRankingShow()
        {
            // Ranks 1 to 3 use a medal sprite named "Rank" plus the rank; any other value,
            // including 0, is shown as a number.
            if (Client.Ins.WorldTree.SelfRankingData.Rank <= 3 && Client.Ins.WorldTree.SelfRankingData.Rank > 0)
            {
                RankImg.gameObject.SetActive(true);
                Text_My_Rank.gameObject.SetActive(false);
                RankBG.gameObject.SetActive(false);
                RankImg.sprite = Utility.Ins.GetGameSpriteByResourcesName("Rank" + Client.Ins.WorldTree.SelfRankingData.Rank);
            }
            else
            {
                RankImg.gameObject.SetActive(false);
                Text_My_Rank.gameObject.SetActive(true);
                RankBG.gameObject.SetActive(true);
                Text_My_Rank.text = Client.Ins.WorldTree.SelfRankingData.Rank.ToString();
            }
            
                
            // Always uses the in-rank row; the out-of-rank row is hidden whatever the rank is.
            OutRank.gameObject.SetActive(false);
            InRank.gameObject.SetActive(true);
                
            Text_My_Score.text = Client.Ins.WorldTree.SelfRankingData.Score.ToString();
            // Collected and uncollected rewards use separate images, and each picks its sprite by
            // rank.
            if (Client.Ins.WorldTree.SelfRankingData.isReceived)
            {
                RewardsReceived.gameObject.SetActive(true);
                RewardsNotReceived.gameObject.SetActive(false);
                LoadReceiveRewardImg(Client.Ins.WorldTree.SelfRankingData.Rank,RewardsReceived);
            }
            else
            {
                RewardsReceived.gameObject.SetActive(false);
                RewardsNotReceived.gameObject.SetActive(true);
                LoadRewardImg(Client.Ins.WorldTree.SelfRankingData.Rank,RewardsNotReceived);
            }
                
            Text_My_Name.text = Client.Ins.Player.Me.Name;
            Client.Ins.Player.Me.LoadAvatar(My_HeadImg);
            TxtVip.text = string.Format("VIP{0}", Client.Ins.Player.Me.VipLevel.Data.Level);
            // The VIP badge appears only for a level above 0.
            VIP.SetActive(Client.Ins.Player.Me.VipLevel.Data.Level>0);
        }

        /// <summary>
        /// 刷新列表
        /// </summary>
        public void InitialViewInfo()
        {
            NoCultivate.gameObject.SetActive(false);
            // Clears the previously instantiated task items so that repeated Refresh calls do not
            // stack them.
            Content.DestroyAllChildren();
            
            if(Client.Ins.WorldTree.IsWorldTreeGrowStop())    //树苗生长完毕（最后一期结束）：显示结束界面
            {
                Debug.LogError("显示结束界面");
                NoCultivate.gameObject.SetActive(true);
            }
            else
            {
                // One item is instantiated per task, in the order SortTheTreeOfWorldTask returns
                // them.
                var sortedTasks = Client.Ins.WorldTree.SortTheTreeOfWorldTask();
                for (int i = 0; i < sortedTasks.Count; i++)
                {
                    GameObject taskItem = Instantiate(TaskItem, Content);
                    taskItem.GetComponent<TheTreeTaskItem>().RefreshView(sortedTasks[i]);
                }
            }
            
        }

        public void RefreshRankUI()
        {
            WorldTreeRank curRank = Client.Ins.WorldTree.CurRank;
            var rankData = Client.Ins.WorldTree.GetRankDataByRank(curRank);
            // Sprites in the WorldTreeRank atlas are named by the enum's integer value: one for
            // the main rank and one for the full rank.
            ImgRank.sprite = UResources.Load<Atlas>("Atlas/WorldTreeRank").GetSprite($"{(int)rankData.RankMain}");
            ImgRankSub.sprite = UResources.Load<Atlas>("Atlas/WorldTreeRank").GetSprite($"{(int)rankData.Rank}");
            // The text is the localized main-rank name followed by the sub number.
            TxtRank.text = $"{LocalizedUtil.T($"WorldTreeRank_{(int)rankData.RankMain}")}{rankData.RankSub}";
            // Supreme1 shows only the main-rank name, with no sub image and no number.
            if (rankData.Rank == WorldTreeRank.Supreme1)
            {
                ImgRankSub.gameObject.SetActive(false);
                TxtRank.text = TxtRank.text = LocalizedUtil.T($"WorldTreeRank_{(int)rankData.RankMain}");
            }
        }

        /// <summary>
        /// 刷新这一期宝箱的点击状态
        /// </summary>
        private void RefreshRewardBoxState()
        {
            // Rebuilds the state list when it is empty or its count differs from the current
            // reward list, because the loop below indexes it by chest child.
            if (Client.Ins.WorldTree.RewardsCollectState.Count == 0 ||
                Client.Ins.WorldTree.RewardsCollectState.Count != Client.Ins.WorldTree.CurGrowRewardDataList.Count)
            {
                Client.Ins.WorldTree.ResetGrowRewardBoxState();
            }

            // Per chest, state 2 shows only child 2, state 1 shows children 0 and 1, and any other
            // value shows only child 1. The state list needs at least as many entries as
            // ScheduleBoxMgr has children.
            for (int i = 0; i < ScheduleBoxMgr.childCount; i++)
            {
                if (Client.Ins.WorldTree.RewardsCollectState[i] == 2)
                {
                    ScheduleBoxMgr.GetChild(i).GetChild(2).gameObject.SetActive(true);
                    ScheduleBoxMgr.GetChild(i).GetChild(1).gameObject.SetActive(false);
                    ScheduleBoxMgr.GetChild(i).GetChild(0).gameObject.SetActive(false);
                }
                else if (Client.Ins.WorldTree.RewardsCollectState[i] == 1)
                {
                    ScheduleBoxMgr.GetChild(i).GetChild(2).gameObject.SetActive(false);
                    ScheduleBoxMgr.GetChild(i).GetChild(1).gameObject.SetActive(true);
                    ScheduleBoxMgr.GetChild(i).GetChild(0).gameObject.SetActive(true);
                }
                else
                {
                    ScheduleBoxMgr.GetChild(i).GetChild(2).gameObject.SetActive(false);
                    ScheduleBoxMgr.GetChild(i).GetChild(1).gameObject.SetActive(true);
                    ScheduleBoxMgr.GetChild(i).GetChild(0).gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 领取生长玩法的奖励
        /// </summary>
        public void GetBoxRewards(int index)
        {
            // CanCollectBoxRewards refreshes and re-reads the state on every call, so each of the
            // checks below sees the current value.
            if (CanCollectBoxRewards(index) == 0)
            {
                //玩家未达到领取条件：可查看本次生长玩法的奖励
                LookRewardBox(index + 1);
            }

            // On a claim, the rewards from ClickBoxGetRewards are shown and added through
            // AddBubbleItemList. The chests and red point are then refreshed, and a stat event is
            // sent with the stage name and the season start time.
            if (CanCollectBoxRewards(index) == 1)
            {
                //玩家可领取本次奖励
                List<int> rewards = Client.Ins.WorldTree.ClickBoxGetRewards(); 
                Game.ShowGetRewardInShopDialog.Show(rewards);
                Client.Ins.MergeForest.AddBubbleItemList(rewards);
                RefreshRewardBoxState();
                Client.Ins.WorldTree.SetWorldTreeRedPoint();
                StatEvent.World_Tree_Stage_Chest_Open.Trigger("world_tree_stage",GetStatStageByIndex(index),"world_tree_task_season_id",SUtility.Stamp_StampToTime(Client.Ins.WorldTree.CurScheduleStartTime).ToString());
            }
            else
            {
                //玩家已领取或活动已结束，不可领奖
                Debug.Log("未达到领取状态");
                // State 0 also lands in this branch after the preview above, but only state 2
                // closes an open preview.
                if (CanCollectBoxRewards(index) == 2)
                {
                    HideRewardBoxMap();
                }
            }
        }

        /// <summary>
        /// 检查玩家可否领取本期宝箱奖励
        /// </summary>
        /// <param name="index">宝箱的index</param>
        /// <returns>0：未达到领取条件；1：可领取；2：已领取或已过期无法领取</returns>
        private int CanCollectBoxRewards(int index)
        {
            // Recomputes every chest state before reading, so the answer reflects the latest
            // progress.
            Client.Ins.WorldTree.RefreshRewardsCollectState();
            return Client.Ins.WorldTree.RewardsCollectState[index];
        }

        /// <summary>
        /// 检查任务按钮可不可用
        /// </summary>
        private void CheckShowTaskOrRanking()
        {
            // Owning the tree zeroes the saved count under "TreeTaskRewardCount" and swaps the
            // task panel for the ranking panel.
            if (Client.Ins.MergeForest.IsHaveWorldTree)
            {
                //已拥有世界树：将任务奖励红点置空
                PlayerPrefs.SetInt("TreeTaskRewardCount", 0);
                RankTransform.gameObject.SetActive(true);
                TaskTransform.gameObject.SetActive(false);
            }
            else
            {
                RankTransform.gameObject.SetActive(false);
                TaskTransform.gameObject.SetActive(true);
            }
        }

        #region 排行榜界面

        /// <summary>
        /// 显示奖励图片
        /// </summary>
        private void LoadRewardImg(int Rank,Image Img = null)
        {
            // Ranks 1 to 5 each have their own sprite ID; every other rank, including 0, shares
            // the last one.
            if (Rank == 1)
            {
                Img.sprite = Utility.Ins.GetSpriteByResourcesID(300604);
            }
            else if (Rank == 2)
            {
                Img.sprite = Utility.Ins.GetSpriteByResourcesID(300605);
            }
            else if (Rank == 3)
            {
                Img.sprite = Utility.Ins.GetSpriteByResourcesID(300606);
            }
            else if (Rank == 4)
            {
                Img.sprite = Utility.Ins.GetSpriteByResourcesID(300607);
            }
            else if (Rank == 5)
            {
                Img.sprite = Utility.Ins.GetSpriteByResourcesID(300608);
            }
            else
            {
                Img.sprite = Utility.Ins.GetSpriteByResourcesID(300609);
            }
            Img.SetNativeSize();
        }
        
        /// <summary>
        /// 显示已领取奖励图片
        /// </summary>
        private void LoadReceiveRewardImg(int Rank,Image Img = null)
        {
            // Uses the same rank mapping as LoadRewardImg, but with the collected-reward sprite
            // set.
            if (Rank == 1)
            {
                Img.sprite = Utility.Ins.GetSpriteByResourcesID(300614);
            }
            else if (Rank == 2)
            {
                Img.sprite = Utility.Ins.GetSpriteByResourcesID(300615);
            }
            else if (Rank == 3)
            {
                Img.sprite = Utility.Ins.GetSpriteByResourcesID(300616);
            }
            else if (Rank == 4)
            {
                Img.sprite = Utility.Ins.GetSpriteByResourcesID(300617);
            }
            else if (Rank == 5)
            {
                Img.sprite = Utility.Ins.GetSpriteByResourcesID(300618);
            }
            else
            {
                Img.sprite = Utility.Ins.GetSpriteByResourcesID(300619);
            }
            Img.SetNativeSize();
        }

        /// <summary>
        /// 计算进度大小
        /// </summary>
        private void InitWorldTreeGrowProgress()
        {
           
            var worldTreeLevel = Client.Ins.WorldTree.GetWorldTreeLevel();
            // Completed levels plus the fraction of the next level. For example, level 3 with a
            // score of 50 out of 100 needed gives dis 0.375, point 0.5 and moveDistance 0.4375.
            float dis = cWorldTreeScheduleUnit * worldTreeLevel;
            float point = 1f * Client.Ins.WorldTree.SelfRankingData.Score / Client.Ins.WorldTree.GetCurrentLevelScore(worldTreeLevel + 1);
            float moveDistance = dis + point * cWorldTreeScheduleUnit;

            // Clamped so the bar never exceeds full width, as happens from level 8 onward.
            if (moveDistance >= 1f)
            {
                moveDistance = 1f;
            }

            // The width is that fraction of the background width minus 15; the bar's current
            // height is kept.
            ScheduleValue.sizeDelta = new Vector2(moveDistance * (ScheduleBG.sizeDelta.x - 15), ScheduleValue.rect.height);

        }

        #endregion


        public void ClickOnBtnDescribe()
        {
            TheTreeDescribeDialog.Show();
        }

        /// <summary>
        /// 第N期宝箱:查看预览信息
        /// </summary>
        /// <param name="level">宝箱的期数</param>
        public void LookRewardBox(int level)
        {
            // level is 1-based, so the popup is anchored to chest child level - 1.
            var viewBoxRewards = Client.Ins.WorldTree.GetBoxRewardForView(level);
            // Closes any open preview first and builds the new one only in the callback, after the
            // old one is destroyed, so only one popup exists at a time.
            HideRewardBoxMap(() =>
            {
                ItemSpriteMap = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/BoxRewardPreView", ScheduleBoxMgr.GetChild(level -1));
                // Grows to 1.2 over 0.3 s, then settles to 1; only then is the full-screen mask
                // enabled, which closes the popup on click.
                Twe = ItemSpriteMap.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.3f).OnComplete(() =>
                {
                    ItemSpriteMap.transform.DOScale(new Vector3(1, 1, 1), 0.05f);
                    ClickAll.gameObject.SetActive(true);
                });
                var preViewDt = ItemSpriteMap.GetComponent<ItemSpriteMapTips>();
                preViewDt.BindData_BoxPreView(viewBoxRewards.ItemID, viewBoxRewards.NumMin, ShowTimes, () => { HideRewardBoxMap(); });
            });
        }

        /// <summary>
        /// 排行榜最后一期奖励宝箱
        /// </summary>
        public void EventTreeRankReward(ClientEvent clientEvent, object[] args)
        {
            // The event args must be the reward data first and the clicked box's transform second.
            WorldTreeRewardData worldTreeRewardData = (WorldTreeRewardData) args[0];
            Transform boxNode = (Transform) args[1];
            LookRewardBoxRank(worldTreeRewardData, boxNode);
        }

        /// <summary>
        /// 排行榜最后一期奖励宝箱
        /// </summary>
        public void LookRewardBoxRank(WorldTreeRewardData worldTreeRewardData, Transform rankBox)
        {
            HideRewardBoxMap(() =>
            {
                ItemSpriteMap = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/BoxRewardPreView", OSA_RankNode);
                // A sorting override at order 1000 on the UGUI layer draws the popup above the
                // ranking list it is parented under.
                Canvas inR = ItemSpriteMap.AddComponent<Canvas>();
                inR.overrideSorting = true;
                inR.sortingLayerName = "UGUI";
                inR.sortingOrder = 1000;
                // Parented under OSA_RankNode but placed at the clicked box's world position.
                ItemSpriteMap.transform.position = rankBox.position;

                Twe = ItemSpriteMap.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.3f).OnComplete(() =>
                {
                    ItemSpriteMap.transform.DOScale(new Vector3(1, 1, 1), 0.05f);
                    ClickAll.gameObject.SetActive(true);
                });
                var preViewDt = ItemSpriteMap.GetComponent<ItemSpriteMapTips>();

                // Items and coins are appended in the same order to both lists, so entry i of the
                // IDs pairs with entry i of the amounts.
                var tempList = new List<int>();
                var tempList2 = new List<int>();
                tempList.AddRange(worldTreeRewardData.ItemID);
                tempList.AddRange(worldTreeRewardData.CoinType);
                tempList2.AddRange(worldTreeRewardData.NumMin);
                tempList2.AddRange(worldTreeRewardData.CoinNum);
                preViewDt.BindData_BoxPreView(tempList, tempList2, ShowTimes, () => { HideRewardBoxMap(); });
            });
        }

        /// <summary>
        /// 显示可领取的宝箱
        /// </summary>
        private void ShowRewardBoxJump()
        {
            // Claimable chests (state 1) are raised to y 80 with a light effect and animation; all
            // others sit at y 88 with child 0 hidden.
            for (int i = 0; i < Client.Ins.WorldTree.RewardsCollectState.Count; i++)
            {
                if (Client.Ins.WorldTree.RewardsCollectState[i] == 1)
                {
                    ScheduleBoxMgr.GetChild(i).GetChild(0).gameObject.SetActive(true);
                    EffectManager.Ins.LightActionSingle(ScheduleBoxMgr.GetChild(i).GetChild(0));
                    ScheduleBoxMgr.GetChild(i).SetLocalPositionY(80);
                    ScheduleBoxMgr.GetChild(i).GetChild(1).GetComponent<Animation>().Play();
                }
                else
                {
                    ScheduleBoxMgr.GetChild(i).GetChild(0).gameObject.SetActive(false);
                    ScheduleBoxMgr.GetChild(i).SetLocalPositionY(88);
                }
            }
        }

        public void Update()
        {
            // Accumulates frame time and runs the countdown body once per second; any time beyond
            // 1 s is dropped when timer resets.
            timer += Time.deltaTime;
            if (timer >= 1)
            {
                timer = 0;

                //活动计时
                if (_timeLeftToSettle >= 0)
                {
                    // The counters are tried in order: the settle countdown while it is 0 or more,
                    // then the stay-settle countdown, then, once settled, the time to the next
                    // period. For example, with settle at 1, the next tick makes it 0 and goes
                    // back.
                    _timeLeftToSettle--;
                    if (_timeLeftToSettle <= 0 && !isClose)
                    {
                        isClose = true;
                        XUI.UIMod<ModMenu>.Ins.Back();
                    }
                }
                else if(_timeStaySettle >= 0)
                {
                    _timeStaySettle--;
                    if (_timeStaySettle <= 0 && !isClose)
                    {
                        isClose = true;
                        XUI.UIMod<ModMenu>.Ins.Back();
                    }
                }
                else if(Client.Ins.WorldTree.IsSettled)
                {
                    // The next-period countdown ticks only after the module reports settlement.
                    _timeLeftToNextSchedule--;
                    if (_timeLeftToNextSchedule <= 0 && !isClose)
                    {
                        isClose = true;
                        XUI.UIMod<ModMenu>.Ins.Back();
                    }
                }

                // Both time labels are redrawn from the counters every second.
                RefreshLeftTime();
            }
        }

        private void RefreshLeftTime()
        {
            long activityLeftTime;
            // After settlement, with the settle countdown below zero, shows the stay-settle time
            // while it is positive and otherwise the time to the next period; in all other cases
            // shows the settle countdown.
            if (Client.Ins.WorldTree.IsSettled && _timeLeftToSettle < 0) //为活动结算完成的最后时间
            {
                activityLeftTime = _timeStaySettle > 0 ? _timeStaySettle : _timeLeftToNextSchedule;
            }
            else
            {
                activityLeftTime = _timeLeftToSettle;
            }

            Text_Time.text = SUtility.Kit_Num_Total_Hours_Min_Sec_Auto(Convert.ToInt64(activityLeftTime), false);
            Text_Time2.text = SUtility.Kit_Num_Total_Hours_Min_Sec_Auto(Convert.ToInt64(activityLeftTime), false);
        }

        #region 奖励预览弹框

        GameObject ItemSpriteMap;
        private Tweener Twe;
        private float timer = 0;

        private void HideRewardBoxMap(Action cb = null)
        {
            // Kills the opening tween so it cannot rescale the popup while it shrinks. The popup
            // is then destroyed after a 0.3 s shrink and cb runs. With no popup, cb runs at once.
            if (ItemSpriteMap != null)
            {
                Twe?.Kill();

                ItemSpriteMap.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).OnComplete(() =>
                {
                    Destroy(ItemSpriteMap);
                    cb?.Invoke();
                });
            }
            else
            {
                cb?.Invoke();
            }

            // The mask is hidden right away, not after the shrink.
            ClickAll.gameObject.SetActive(false);
        }

        /// <summary>
        /// 点击其他地方时，关闭预览界面
        /// </summary>
        public void ClickAllToHidePreView()
        {
            HideRewardBoxMap();
        }
        #endregion
        
        
        
        private string GetStatStageByIndex(int index)
        {
            // Converts the 0-based chest index into a 1-based stage name; for example, 0 gives
            // "Stage1".
            index += 1;
            return "Stage" + index;
        }
    }
}
