/*
 * Shows one world tree task with its reward, progress bar and collect button, and grants the
 * reward on collect. RefreshView stores the task data and sets the bar and the button.
 * CollectRewards checks the network and the task state, marks the task rewarded and adds the
 * reward to the bubble items and to ActivityDialog's shared list. It then shows the reward popup,
 * records a stat event, and refreshes the button and the activity dialog.
 */
using DG.Tweening;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
namespace UI
{
    public class TheTreeTaskItem : MonoBehaviour
    {
        public Image TaskIcon; // 奖励图片
        public Text Text_TaskName; // 任务名
        public Text Text_RewardsAmount; // 奖励数量文本
        public Text Text_Schedule; // 进度条文本
        public Text Text_BtnDescribe; // 领取按钮文本

        public Transform Btn_Collect; // 领取进度按钮

        public RectTransform ScheduleBar; // 进度条
        public RectTransform ScheduleBG;  // 进度条背景

        private int CurrentSchedule;// 当前进度
        private int Schedule;// 总进度(除数)
        private TreeWorldTaskData Data;
        // 刷新UI
        public void RefreshView(TreeWorldTaskData data)
        {
            Data = data;
            TaskIcon.sprite = Utility.Ins.GetSpriteFromID(data.RewardsIcon);
            Text_TaskName.text = LocalizedUtil.T($"WorldTreeTask_{data.ID}");
            Text_RewardsAmount.text = "X" + data.RewardsAmount;
            CurrentSchedule = data.CurrentSchedule(data.ID); // 设置当前任务进度
            Schedule = data.TaskSchedule; // 设置总进度(除数)
            Text_Schedule.text = $"{CurrentSchedule}/{Schedule}"; // 进度条文本
            // Progress is capped at 1, and any nonzero share below 0.06 is raised to 0.06 so a
            // small start stays visible. For example, 1/50 gives 0.02, which is drawn as 0.06.
            float Percentage = (float)CurrentSchedule / Schedule;
            if (Percentage >= 1)
                Percentage = 1;
            if ((Percentage > 0) && (Percentage < 0.06f))
                Percentage = 0.06f;
            // The bar width is that share of the background width; its height is fixed at 33.22.
            float BarHeight = Percentage * ScheduleBG.sizeDelta.x; // 进度条长度 = 当前进度比例 * 背景框长度
            ScheduleBar.sizeDelta = new Vector2(BarHeight, 33.22f); // 设置进度条长度
            SetCollectBtnState();// 设置按钮状态
        }

        // 收集奖励
        public void CollectRewards()
        {
            if (!Utility.IsNetWorkReachable())
            {
                Debug.Log("断网不收集世界树奖励");
                return;
            }
            if (Data.GetCurrentTaskState(Data.ID) != TaskState.Completed)
            {
                Debug.Log("未达到领取条件");
                return;
            }
            // The task is marked rewarded before the reward is granted, so a repeated click fails
            // the completed check above.
            Data.SetTaskState(Data.ID, TaskState.Rewarded);
            for (int i = 0; i < Data.RewardsAmount; i++)
            {
                // The reward id is added once per unit of RewardsAmount, both to the shared list
                // the popup shows and as bubble items.
                ActivityDialog.Ins.RewardsList.Add(Data.TaskRewards);
                Client.Ins.MergeForest.AddBubbleItem(Data.TaskRewards);
            }
            // 弹出并添加获得的资源
            Game.ShowGetRewardInShopDialog.Show(ActivityDialog.Ins.RewardsList);
            //埋点
            int RewardCount = PlayerPrefs.GetInt("TreeTaskRewardCount") + 1;
            // RewardCount is the PlayerPrefs counter plus one and is saved back below, so it
            // counts collects across sessions. The season start stamp is sent as a time string.
            StatEvent.World_Tree_Task_Finish.Trigger("world_tree_task_reward", GetOrdinalNumberByIndex(RewardCount), "world_tree_task_season_id", SUtility.Stamp_StampToTime(Client.Ins.WorldTree.CurScheduleStartTime).ToString());
            PlayerPrefs.SetInt("TreeTaskRewardCount", RewardCount);
            SetCollectBtnState(); // 设置按钮状态
            ActivityDialog.Ins.RefreshCurPrefab();
        }

        // 根据任务状态设置按钮状态
        private void SetCollectBtnState()
        {
            Text_BtnDescribe.text = LocalizedUtil.T("TheTree_Collect_Rewards");
            if (Data.GetCurrentTaskState(Data.ID) == TaskState.Rewarded)
            {
                Btn_Collect.GetComponent<Button>().SetBtnDisableGrey(false, false); //设置按钮灰色
                Text_BtnDescribe.text = LocalizedUtil.T("Received"); //已领取
            }
            else if (Data.GetCurrentTaskState(Data.ID) != TaskState.Completed)
            {
                // A task that is not yet completed keeps the collect label but is greyed out; a
                // completed, unclaimed task leaves the button as it is.
                Btn_Collect.GetComponent<Button>().SetBtnDisableGrey(false, false);
            }
        }

        private string GetOrdinalNumberByIndex(int index)
        {
            string strNumberSuffix = "";
            // The value is raised by one before the suffix is chosen from its last digit, so 1
            // returns "2nd" and 3 returns "4th".
            index++;
            if (index % 10 == 1)
            {
                strNumberSuffix = "st";
            }
            else if (index % 10 == 2)
            {
                strNumberSuffix = "nd";
            }
            else if (index % 10 == 3)
            {
                strNumberSuffix = "rd";
            }
            else
            {
                strNumberSuffix = "th";
            }
            return index + strNumberSuffix;
        }
    }
}
