/*
 * Counts manor upgrades for the index given in the task parameter, keeping the count under
 * UpgradeManor_{index}.
 */
using System;

namespace GameClient
{
    public class UpgradeManorChecker : TaskChecker
    {
        private int Index;
        public override int TaskProgress => GetStat<int>($"UpgradeManor_{Index}");
        public override void SetTaskParam(string paramStr)
        {
            Index = Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] {TaskEvent.EventUpgradeManor};

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // Only events whose first argument converts to Index are counted. Each one adds one,
            // and then the base handler runs.
            if (Convert.ToInt32(Index) == Convert.ToInt32(args[0]))
            {
                SetStat($"UpgradeManor_{Index}", TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
