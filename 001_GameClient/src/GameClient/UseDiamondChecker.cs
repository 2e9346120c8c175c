/*
 * Totals the diamonds spent, adding the amount from each EventOnUseDiamond event to the UseDiamond
 * stat.
 */
using System;

namespace GameClient
{
    public class UseDiamondChecker : TaskChecker
    {
        public override int TaskProgress => GetStat<int>("UseDiamond");

        protected override ClientEvent[] EventEnums => new[] {TaskEvent.EventOnUseDiamond};

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // Amounts of 0 or less are skipped. For example, 20 stored plus a spend of 5 gives 25.
            if (Convert.ToInt32(args[0]) > 0)
            {
                SetStat("UseDiamond", TaskProgress + Convert.ToInt32(args[0]));
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
