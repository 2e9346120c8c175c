/*
 * Counts market purchases of one item id, read from the task parameter, under the stat key
 * PurchaseMarket_{id}.
 */
using System;

namespace GameClient
{
    public class PurchaseMarketChecker : TaskChecker
    {
        int itemId;
        public override int TaskProgress => GetStat<int>($"PurchaseMarket_{itemId}");
        public override void SetTaskParam(string paramStr)
        {
            // A null parameter converts to 0, and a non-numeric one throws FormatException.
            itemId = Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] {TaskEvent.EventOnPurchaseMarket};

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // Each matching EventOnPurchaseMarket adds one, whatever else the event carries.
            if (itemId == Convert.ToInt32(args[0]))
            {
                SetStat($"PurchaseMarket_{itemId}", TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
