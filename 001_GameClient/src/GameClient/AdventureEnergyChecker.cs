/*
 * Adds the amounts carried by stamina-refresh events to the "AdventureEnergy" stat. It also
 * decides whether the daily task is shown, based on the calendar day the sub-island was unlocked.
 */
using System;

namespace GameClient
{
    public class AdventureEnergyChecker : TaskChecker
    {
        public override int TaskProgress
        {
            get { return GetStat<int>("AdventureEnergy"); }
        }

        protected override ClientEvent[] EventEnums
        {
            get { return new[] { SubPlayerModule.EventOnRefreshStamina }; }
        }

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            if (args.Length > 0)
            {
                // The cast unboxes, so args[0] must be a boxed int. For example, progress 5 and an
                // event carrying 3 store 8.
                SetStat("AdventureEnergy", (TaskProgress + (int)args[0]));
                base.OnEvent(clientEvents, args);
            }

        }

        public override bool CheckDynamicDailyTaskShow()
        {
            bool isShow = false;
            // A stamp of zero or less keeps the task hidden. Otherwise it shows from the day after
            // unlock: an unlock yesterday at 23:00 gives one day and shows, while an unlock today
            // gives zero days and hides.
            if (Client.Ins.Player.unlockSubIslandTime > 0)
            {
                var unlockTime = SUtility.Stamp_StampToTime(Client.Ins.Player.unlockSubIslandTime).Date; 
                var ts = DateTime.Today - unlockTime;
                isShow = ts.Days >= 1 && DateTime.Today > unlockTime;
            }
            return isShow;
        }
    }
}
