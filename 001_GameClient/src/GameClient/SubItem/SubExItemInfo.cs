using System.Collections.Generic;

namespace SubItem
{
    /// <summary>
    /// One offer of the side-island exchange shop as drawn for the day: the items to give
    /// (CanchangeItems, each [currency, amount]), the reward ids and whether it was taken.
    /// </summary>
    public class SubExItemInfo
    {
        public List<List<int>> CanchangeItems;
        public List<int> ChangeReward;
        public bool IsExchange;

        public SubExItemInfo(List<List<int>> canchangeItems, List<int> changeReward, bool isExchange)
        {
            CanchangeItems = canchangeItems ?? new List<List<int>>();
            ChangeReward = changeReward ?? new List<int>();
            IsExchange = isExchange;
        }
    }
}
