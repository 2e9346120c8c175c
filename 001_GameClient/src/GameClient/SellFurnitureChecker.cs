/*
 * Tracks how often furniture with the configured index is sold, keeping the count under
 * SellFurniture_{index}.
 */
using System;

namespace GameClient
{
    public class SellFurnitureChecker : TaskChecker
    {
        private int Index;
        public override int TaskProgress => GetStat<int>($"SellFurniture_{Index}");

        public override void SetTaskParam(string paramStr)
        {
            Index = Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] {TaskEvent.EventSellFurniure};

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // Only sales whose first argument equals Index are counted. For example, Index 4 with
            // progress 2 becomes 3 after an event carrying 4, and the base handler runs only in
            // that case.
            if (Convert.ToInt32(Index) == Convert.ToInt32(args[0]))
            {
                SetStat($"SellFurniture_{Index}", TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
