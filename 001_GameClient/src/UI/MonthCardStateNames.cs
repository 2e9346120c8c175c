using GameClient;

namespace UI
{
    /// <summary>
    /// The month card states (ShopModule.GetMonthSCardState/GetMonthBCardState) under the names
    /// the pass and month-card dialogs use: not bought is MonthCardState.canBuy.
    /// </summary>
    public static class MonthBuyCardState
    {
        public const MonthCardState NoBuy = MonthCardState.canBuy;
    }

    public static class MonthCardTypesEnum
    {
        public const MonthCardState Close = MonthCardState.canBuy;
    }
}
