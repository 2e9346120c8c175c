namespace GameClient
{
    /// <summary>
    /// The month card states (ShopModule.GetMonthSCardState/GetMonthBCardState) under the names
    /// the pass and month-card dialogs use: not bought is MonthCardState.canBuy.
    /// </summary>
    public static class EPackagePurchaseState
    {
        public const MonthCardState Havent_Buy = MonthCardState.canBuy;
    }
}
