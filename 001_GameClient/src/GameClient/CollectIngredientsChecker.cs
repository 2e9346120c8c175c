/*
 * Counts collect events for one ingredient item in "CollectIngredients_{itemId}". Each matching
 * event adds exactly one, whatever else it carries.
 */
namespace GameClient
{
    public class CollectIngredientsChecker : TaskChecker
    {
        private int itemId;

        public override int TaskProgress
        {
            get { return GetStat<int>(string.Format("CollectIngredients_{0}", itemId)); }
        }

        public override void SetTaskParam(string paramStr)
        {
            itemId = System.Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums
        {
            get { return new[] { TaskEvent.EventOnCollectIngredients }; }
        }

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // Only args[0] is compared against itemId. Events for other items are dropped before
            // the base handler.
            if (itemId == System.Convert.ToInt32(args[0]))
            {
                SetStat(string.Format("CollectIngredients_{0}", itemId), (TaskProgress + 1));
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
