using System;
using System.Linq;
using Game;
using GameClient;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The main screen's task list: a task's details and target, its done dialog paying its rewards,
    /// and the notice of the next task.</summary>
    public class Start_MainTaskTests : IDisposable
    {
        [Fact]
        public void ATaskDoneOnTheBoardPaysItsRewards_AndTheNextTaskIsAnnounced()
        {
            IslandStart.Boot();
            IslandStart.PastTutorial();
            TaskItem Row() => IslandStart.Rows<TaskItem>(UI.MainDialog.Ins.mainTask).FirstOrDefault(r => r._taskInfo != null);
            Assert.True(IslandStart.Until(() => Row() != null), "no task listed");
            var task = Row()._taskInfo;
            Assert.Equal(1, task.Data.ID);
            Assert.Equal("0/3", Row().Amount.text);

            Row().OnClickCheck();
            Assert.True(IslandStart.Until(() => TaskInfoDialog.Ins != null), "no task details");
            Assert.Equal("0/3", TaskInfoDialog.Ins.TaskAmount.text);
            Assert.Equal("Get new pieces", TaskInfoDialog.Ins.Text_TaskContent.text);
            // Its tip shows the candy crop's series; the mask closes it.
            const string Info = "Canvas/GameArea/SafeArea/Menu/Group/TaskInfoDialog(Clone)/";
            LandmarkStart.Tap(TouchScreen.Find(Info + "TaskTip"), () => TaskInfoDialog.Ins.TipContent.childCount == 4 && TaskInfoDialog.Ins.TouchMask.activeSelf, "the tip showed no pieces");
            LandmarkStart.Tap(TouchScreen.Find(Info + "TouchMask"), () => !TaskInfoDialog.Ins.TouchMask.activeSelf, "the tip never closed");
            TaskInfoDialog.Ins.OnClickFind();
            Assert.True(IslandStart.Until(() => TaskInfoDialog.Ins == null), "the details stayed");

            // Three pieces come off the board (as a chop's drops raise it).
            long coins = IslandStart.Coins;
            int Exp() => Client.Ins.Experience.PreLevelAllExp() + (int)Client.Ins.Experience.CurrentLevelReceivedExp();
            int exp = Exp();
            for (int i = 0; i < 2; i++) TaskEvent.EventOnCreatPiece.Trigger(830101);
            // The row's count moves with the task's, as its details show it.
            Assert.Equal("2/3", Row().Amount.text);
            TaskEvent.EventOnCreatPiece.Trigger(830101);
            Assert.True(IslandStart.Shows(() => UI.TaskDoneDialog.Ins != null), "no done dialog");
            UI.TaskDoneDialog.Ins.CloseOnClick();
            Assert.Equal(TaskState.Rewarded, task.State);
            // 50 coins and 10 exp (which may bring a level and its own coins); the exp is paid once, when its effect lands.
            Assert.True(IslandStart.Until(() => IslandStart.Coins >= coins + 50), "task 1 coins were never paid");
            Assert.True(IslandStart.Until(() => Exp() >= exp + 10), "task 1 exp was never paid");
            StartWorld.Pump(() => false, 60);
            Assert.Equal(exp + 10, Exp());
            Assert.True(IslandStart.Shows(() => UI.NewTaskDialog.Ins != null), "no new task notice");
            UI.NewTaskDialog.Ins.CloseOnClick();
            Assert.True(IslandStart.Until(() => Row() != null && Row()._taskInfo.Data.ID == 2), "task 2 never listed");
            // Task 1's coins finish task 2; after its done dialog and task 3's notice task 3 is listed once.
            Assert.True(IslandStart.Shows(() => UI.TaskDoneDialog.Ins != null), "no done dialog for task 2");
            UI.TaskDoneDialog.Ins.CloseOnClick();
            Assert.True(IslandStart.Shows(() => UI.NewTaskDialog.Ins != null), "no notice of task 3");
            UI.NewTaskDialog.Ins.CloseOnClick();
            Assert.True(IslandStart.Until(() => UI.NewTaskDialog.Ins == null && Row()?._taskInfo.Data.ID == 3), "task 3 never listed");
            Assert.Single(IslandStart.Rows<TaskItem>(UI.MainDialog.Ins.mainTask));
            Assert.True(IslandStart.Until(() => Exp() >= exp + 25), "task 2 exp was never paid");

            IslandStart.Restart();
            // Tasks 1 and 2 stay rewarded, their exp (10 and 15) paid once; the list goes on from task 3.
            Assert.Equal(TaskState.Rewarded, Client.Ins.Tasks.GetTaskInfo(2).State);
            Assert.Equal(exp + 25, Exp());
            Assert.True(IslandStart.Until(() => Row() != null && Row()._taskInfo.Data.ID >= 3), "no later task listed after a restart");
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }

    /// <summary>The daily tasks, opened by main task 9 (two chops), from the task list's daily button: each goal done the way play does it, its reward
    /// claimed from its row; with all claimed, today's tile takes its VIP exp from the server.</summary>
    public class Start_DailyTaskTests : IDisposable
    {
        /// <summary>What play does towards a daily goal (the events the coin pickup, the spend, the chop and the order raise).</summary>
        static void Play(TaskInfo task)
        {
            int goal = (int)task.Goal;
            switch (task.Data.TaskType)
            {
                case TaskType.CollectCoin:
                    Client.Ins.Player.AddCoinFly(goal);
                    break;
                case TaskType.UseCoin:
                    Client.Ins.Player.AddCoinFly(goal);
                    Assert.True(Client.Ins.Player.SpendCoin(goal));
                    break;
                default:
                    var ev = task.Data.TaskType == TaskType.HitTree ? TaskEvent.EventHitTree : TaskEvent.EventOnCompleteOrder;
                    for (int i = 0; i < goal; i++)
                        foreach (int param in Client.Ins.Tasks.GetDoingTaskAnyParam(task.Data.TaskType)) ev.Trigger(param);
                    break;
            }
        }

        const string Daily = "Canvas/GameArea/SafeArea/Menu/Group/MainDialog(Clone)/mainTask/DailyTask";
        static readonly string[] Popups = { "Canvas/ModTask/TaskDoneDialog(Clone)/btnContinue", "Canvas/GameArea/SafeArea/Menu/Group/LevelUpgradeDialog(Clone)/BtnContinue", "Canvas/ModTask/NewTaskDialog(Clone)/Mask" };

        /// <summary>Taps the daily button until the dialog is up. Main task 10 (collect coins) may end as the coins land or as
        /// the button is tapped: its done dialog and notice are closed and the shop guide it starts ended, as the player past it.</summary>
        static void OpenDaily(Func<bool> open)
        {
            Assert.True(StartWorld.Wait(() =>
            {
                if (open()) return true;
                if (TouchScreen.Busy) return false;
                string popup = Array.Find(Popups, p => TouchScreen.Find(p) != null);
                if (popup == null && DailyTaskDialog.Ins != null) return false;
                if (popup == null)
                {
                    foreach (var guide in Client.Ins.Guide.guides) guide.StopGuide();
                    UI.ModJumpGuide.Ins.BackTo(null, true);
                }
                TouchScreen.Tap(TouchScreen.Find(popup ?? Daily));
                return false;
            }), "no daily tasks\n" + TouchScreen.Describe());
        }

        [Fact]
        public void EachGoalDoneAndClaimed_ThenTodaysTileTakesItsVipExp()
        {
            // Main tasks 1 to 5 were done (as their claims leave the save: task 3's three chops counted); task 9
            // (chop five times) is next.
            LandmarkStart.BootPastTutorial();
            for (int id = 1; id <= 5; id++) Client.Ins.Tasks.GetTaskInfo(id).State = TaskState.Rewarded;
            NormalTaskStat.Create().SetStat("HitTree_0", 3);
            Start_BoardTests.Restart();
            var task9 = Client.Ins.Tasks.GetTaskInfo(9);
            Assert.Equal(TaskState.Doing, task9.State);
            Assert.Null(TouchScreen.Find(Daily));

            // The two stumps in view chopped; task 9's done dialog opens the daily tasks.
            foreach (int cell in new[] { 683, 684 })
            {
                Assert.True(StartWorld.Wait(() => Client.Ins.Worker.worksQuene.Count > 0), "no worker free");
                Start_BoardTests.Tap(TouchScreen.PathOf(Start_BoardTests.ChopBar(Start_BoardTests.At(cell)).NoTime.gameObject));
            }
            Assert.True(StartWorld.Wait(() => TouchScreen.Find(Popups[0]) != null), "task 9's done dialog never showed");
            string shown;
            while ((shown = Array.Find(Popups, p => TouchScreen.Find(p) != null)) != null)
            {
                Start_BoardTests.Tap(shown);
                Assert.True(StartWorld.Wait(() => TouchScreen.Find(shown) == null), shown + " never closed");
            }
            Assert.Equal(TaskState.Rewarded, task9.State);
            Assert.True(TouchScreen.Find(Daily) != null, "no daily button");
            // Task 10 (done by the rewards' coins) starts the shop guide, the level the exp brought the friend guide:
            // ended, as the player past them.
            foreach (var guide in Client.Ins.Guide.guides) guide.StopGuide();
            UI.ModJumpGuide.Ins.BackTo(null, true);
            OpenDaily(() => DailyTaskDialog.Ins != null);
            // The help explains them; its back button returns to them.
            LandmarkStart.Tap(DailyTaskDialog.Ins.transform.Find("BtnHelp").gameObject, () => DailyTaskHelpDialog.Ins != null, "no help");
            LandmarkStart.Tap(DailyTaskHelpDialog.Ins.transform.Find("Main/BtnClose").gameObject, () => DailyTaskHelpDialog.Ins == null, "the help stayed");
            var rows = IslandStart.Rows<DailyTaskItem>(DailyTaskDialog.Ins).Where(r => r.taskInfo != null).ToArray();
            Assert.Equal(3, rows.Length);
            var today = IslandStart.Rows<DailyRewardItem>(DailyTaskDialog.Ins).Last(t => t.TodayTitle.activeSelf);
            // Today's tile can't be taken before every task is claimed.
            Assert.False(Client.Ins.Tasks.GetDailyReward());

            // The goals are done on the board, the dialog closed; reopened, each row offers its reward.
            var tasks = rows.Select(r => r.taskInfo).ToList();
            DailyTaskDialog.Ins.OnClickBack();
            Assert.True(IslandStart.Until(() => DailyTaskDialog.Ins == null), "the dialog stayed");
            foreach (var task in tasks) Play(task);
            OpenDaily(() => DailyTaskDialog.Ins != null && IslandStart.Rows<DailyTaskItem>(DailyTaskDialog.Ins).Count(r => r.taskInfo != null) == 3);
            today = IslandStart.Rows<DailyRewardItem>(DailyTaskDialog.Ins).Last(t => t.TodayTitle.activeSelf);
            foreach (var task in tasks)
            {
                var row = IslandStart.Rows<DailyTaskItem>(DailyTaskDialog.Ins).Last(r => r.taskInfo == task);
                Assert.True(row.Btn_Receive.activeSelf, task.Data.TaskType + " not done");
                long coins = IslandStart.Coins, diamonds = IslandStart.Diamonds;
                row.OnClickReceive();
                Assert.Equal(TaskState.Rewarded, task.State);
                Assert.True(IslandStart.Coins > coins || IslandStart.Diamonds > diamonds);
                // The main screen's daily count follows each claim.
                Assert.Equal(tasks.Count(t => t.State == TaskState.Rewarded) + "/3", UI.MainDialog.Ins.mainTask.DailyTaskPrg.text);
            }
            Assert.True(DailyTaskDialog.Ins.TaskFinish.activeSelf);
            Assert.True(today.CanReceiveTitle.activeSelf);

            // The tile's "X5" is the VIP exp the server gives.
            int vipExp = Client.Ins.Player.Me.VipLevel.Exp, tileExp = int.Parse(today.TxtExpNum.text.Substring(1));
            Assert.True(tileExp > 0);
            today.Btn_Reward.onClick.Invoke();
            Assert.True(IslandStart.Until(() => today.Finish.activeSelf), "today's tile was never taken");
            Assert.Equal(vipExp + tileExp, (int)Client.Ins.Player.Me.VipLevel.Exp);
            lock (GameServer.Store.Lock)
                Assert.NotEmpty(GameServer.Store.Get(Client.Ins.Player.ID).DailyTaskDays);

            IslandStart.Restart();
            Assert.All(tasks, t => Assert.Equal(TaskState.Rewarded, Client.Ins.Tasks.DailyTaskList.Single(d => d.Data.ID == t.Data.ID).State));
            Assert.True(Client.Ins.Tasks.DetectDailyRewardFinish());
            Assert.True(Client.Ins.Tasks.GetDailyFinishReward);
            Assert.Equal(vipExp + tileExp, (int)Client.Ins.Player.Me.VipLevel.Exp);
            Assert.True(IslandStart.Until(() => UI.MainDialog.Ins?.mainTask.DailyTaskPrg.text == "3/3"), "the daily count after a restart");
        }

        public void Dispose()
        {
            StartWorld.Quit();
        }
    }
}
