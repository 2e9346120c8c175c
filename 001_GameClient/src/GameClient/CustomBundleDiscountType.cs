namespace GameClient
{
    /// <summary>
    /// Discount step of the custom bundle (saved as "LastType"); the names follow the
    /// 1Discount/3Discount/5Discount columns of LimitDiscounts.
    /// </summary>
    public enum CustomBundleDiscountType
    {
        None = 0,
        One = 1,
        Three = 3,
        Five = 5,
    }
}
