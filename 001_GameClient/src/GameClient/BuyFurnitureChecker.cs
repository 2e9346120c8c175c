/*
 * Counts furniture purchases for one configured index. Each event whose first argument equals the
 * index set by SetTaskParam adds one to "BuyFurniture_{index}", and TaskProgress reads that stat.
 */
namespace GameClient
{
    public class BuyFurnitureChecker : TaskChecker
    {
        private int Index;

        public override int TaskProgress
        {
            get { return GetStat<int>(string.Format("BuyFurniture_{0}", Index)); }
        }

        public override void SetTaskParam(string paramStr)
        {
            // Convert.ToInt32 throws on non-numeric text, so the task parameter must be an integer
            // string.
            Index = System.Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums
        {
            get { return new[] { TaskEvent.EventBuyFurniture }; }
        }

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            if (System.Convert.ToInt32(Index) == System.Convert.ToInt32(args[0]))
            {
                SetStat(string.Format("BuyFurniture_{0}", Index), (TaskProgress + 1));
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
