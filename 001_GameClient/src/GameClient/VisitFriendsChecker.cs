/*
 * Counts friend visits for the index given in the task parameter, storing the count under
 * VisitFriends_{index}.
 */
using System;

namespace GameClient
{
    public class VisitFriendsChecker : TaskChecker
    {
        private int Index;
        public override int TaskProgress => GetStat<int>($"VisitFriends_{Index}");

        public override void SetTaskParam(string paramStr)
        {
            Index = Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] {TaskEvent.EvnetVisitFriends};

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // Only events whose first argument converts to Index are counted. A matching visit
            // adds one before the base handler runs.
            if (Convert.ToInt32(Index) == Convert.ToInt32(args[0]))
            {
                SetStat($"VisitFriends_{Index}", TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
