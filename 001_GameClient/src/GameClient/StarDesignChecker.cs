/*
 * Counts completed star designs under one fixed key and decides whether the daily star design task
 * should be shown.
 */
using System;
using XPlugin;

namespace GameClient
{
    public class StarDesignChecker : TaskChecker
    {
        public override int TaskProgress => GetStat<int>("StarDesign");

        protected override ClientEvent[] EventEnums => new[] {TaskEvent.EventCompleteStarDesign};

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // No parameter filters this checker, so every EventCompleteStarDesign adds one.
            SetStat("StarDesign", TaskProgress + 1);
            base.OnEvent(clientEvents, args);
        }

        public override bool CheckDynamicDailyTaskShow()
        {
            bool red = false;
            // The task shows only from the calendar day after the unlock. Unlocking yesterday
            // gives 1 day and true; unlocking today gives 0 days and false. An UnlockTime of 0 or
            // less never shows the task.
            if (Client.Ins.HomeStarDesign.UnlockTime > 0)
            {
                var unlockTime = SUtility.Stamp_StampToTime(Client.Ins.HomeStarDesign.UnlockTime).Date;
                var days = (DateTime.Today - unlockTime);
                red = days.Days >= 1 && DateTime.Today > unlockTime;
            }

            return red;
        }
    }
}
