/*
 * Sums the coin amounts from collect events into the "CollectCoin" stat rather than counting the
 * events.
 */
namespace GameClient
{
    public class CollectCoinChecker : TaskChecker
    {
        public override int TaskProgress
        {
            get { return GetStat<int>("CollectCoin"); }
        }

        protected override ClientEvent[] EventEnums
        {
            get { return new[] { TaskEvent.EventOnCollectCoin }; }
        }

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // Zero or negative amounts are skipped, so the stat never decreases here. For example,
            // progress 10 and an event of 25 store 35.
            if (System.Convert.ToInt32(args[0]) > 0)
            {
                SetStat("CollectCoin", (TaskProgress + System.Convert.ToInt32(args[0])));
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
