/*
 * Counts completed adventure exchanges in the "AdventureExchange" stat, one per event. The daily
 * task shows only once a calendar day has passed since the sub-island unlock.
 */
namespace GameClient
{
    public class AdventureExchangeChecker : TaskChecker
    {
        public override int TaskProgress
        {
            get { return GetStat<int>("AdventureExchange"); }
        }

        protected override ClientEvent[] EventEnums
        {
            get { return new[] { TaskEvent.EventCompleteAdventureExchange }; }
        }

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // No argument is read, so every event of this kind counts as exactly one.
            SetStat("AdventureExchange", (TaskProgress + 1));
            base.OnEvent(clientEvents, args);
        }

        public override bool CheckDynamicDailyTaskShow()
        {
            bool isShow = false;
            // An unset stamp keeps the task hidden. Because whole dates are compared, an unlock at
            // any hour yesterday already qualifies today.
            if (Client.Ins.Player.unlockSubIslandTime > 0)
            {
                var unlockTime = SUtility.Stamp_StampToTime(Client.Ins.Player.unlockSubIslandTime).Date;
                var ts = System.DateTime.Today - unlockTime;
                isShow = ts.Days >= 1 && System.DateTime.Today > unlockTime;
            }
            return isShow;
        }
    }
}
