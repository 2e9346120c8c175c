/*
 * Leads the player from the daily-task panel in the main task view to the find button of one daily
 * task item. Step 0 turns daily tasks on, shows and initialises the panel, and highlights it. Step
 * 1 opens DailyTaskDialog if needed and highlights the find button of its GuideDailyItem. Step 2
 * finishes the guide inline instead of calling EndGuide, firing the tutorial step event with "20"
 * and setting the queue's gudieTask flag. OpenGuide only sets IsActive, and ShopGuide ends the
 * guide and saves without touching the queue.
 */
using UnityEngine;
using XUI;

namespace GameClient
{
    // 每日任务引导
    public class Guide7 : BaseGuide
    {
        public static string GuideName => "7";

        public Guide7() { GuideKey = GuideName; }

        public override void CheckGuide()
        {
            IsActive = true;
            switch (Step)
            {
                case 0:
                    Client.Ins.Tasks.OpenDailyTask = true;
                    Client.Ins.Tasks.mainTask.DailyTask.SetActive(true);
                    // The panel is activated before InitDailyTask runs and before its position is
                    // read for the mask.
                    Client.Ins.Tasks.mainTask.InitDailyTask();
                    GameObject target = Client.Ins.Tasks.mainTask.DailyTask;
                    BlackTipMask.Show(GetUGUIPos(target), 1);
                    TipsManager.Ins.InitArrowUI(target.transform, 7, 0,false,-8,-183);
                    break;
                case 1:
                    if (!SingleUiBehaviour<DailyTaskDialog>.Ins)
                        DailyTaskDialog.Show();
                    // Also reads GuideDailyItem.taskInfo.Data, so that item must be set once the
                    // dialog is open.
                    Debug.Log(string.Format("GuideDailyItem: {0},ID:{1}",SingleUiBehaviour<DailyTaskDialog>.Ins.GuideDailyItem.Text_goal.text, SingleUiBehaviour<DailyTaskDialog>.Ins.GuideDailyItem.taskInfo.Data.ID));
                    GameObject target2 = SingleUiBehaviour<DailyTaskDialog>.Ins.GuideDailyItem.Btn_Find.gameObject;
                    BlackTipMask.Show(GetUGUIPos(target2), 0.55f);
                    TipsManager.Ins.InitArrowUI(target2.transform, 7, 0,false,30,-132);
                    break;
                case 2:
                    TaskEvent.TutorialStep?.Trigger("20");
                    // Step is raised directly rather than through UpStep. Going from 2 to 3 means
                    // any later CheckGuide falls into the default branch and calls EndGuide.
                    Step++;
                    IsActive = false;
                    IsEnd = true;
                    Game.GameManager.Ins.ClearItemMoveStateInGuide(true);
                    // gudieTask is set before TryDequeue so that this dequeue sees it.
                    Client.Ins.DialogQueue.gudieTask = true;
                    Client.Ins.DialogQueue.TryDequeue();
                    break;
                default:
                    EndGuide();
                    break;
            }
        }

        public override void EndGuide()
        {
            base.EndGuide();
            IsActive = false;
            IsEnd = true;
            Game.GameManager.Ins.ClearItemMoveStateInGuide(true);
            Client.Ins.DialogQueue.TryDequeue();
        }
        public void OpenGuide()
        {
            IsActive = true;
        }
        public void ShopGuide()
        {
            IsActive = false;
            IsEnd = true;
            Client.Ins.SaveLocalGameData(false);
        }
    }
}
