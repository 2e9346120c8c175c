/*
 * Counts friend-add events for one configured index. SetTaskParam parses the index, OnEvent adds
 * one to the stat "AddFriends_{index}" when the event's first argument matches, and TaskProgress
 * reads that stat back.
 */
namespace GameClient
{
    public class AddFriendsChecker : TaskChecker
    {
        private int Index;

        public override int TaskProgress
        {
            get
            {
                return GetStat<int>(string.Format("AddFriends_{0}", Index));
            }
        }

        public override void SetTaskParam(string paramStr)
        {
            Index = System.Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums
        {
            get { return new[] { TaskEvent.EventAddFriends }; }
        }

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // Events for other indices touch neither the stat nor the base handler. args must hold
            // at least one value convertible to int.
            if (System.Convert.ToInt32(Index) == System.Convert.ToInt32(args[0]))
            {
                SetStat(string.Format("AddFriends_{0}", Index), TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
