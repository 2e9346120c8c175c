/*
 * Totals the coins spent, adding the amount from each EventOnUseCoin event to the UseCoin stat.
 */
using System;

namespace GameClient
{
    public class UseCoinChecker : TaskChecker
    {
        public override int TaskProgress => GetStat<int>("UseCoin");

        protected override ClientEvent[] EventEnums => new[] {TaskEvent.EventOnUseCoin};

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // Zero or negative amounts are ignored. For example, progress 100 and a spend of 30
            // store 130.
            if (Convert.ToInt32(args[0]) > 0)
            {
                SetStat("UseCoin", TaskProgress + Convert.ToInt32(args[0]));
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
