namespace GameClient
{
    /// <summary>
    /// Store product kind ("type" of the product info).
    /// </summary>
    public enum IAPProductType
    {
        Consumable = 0,
        NonConsumable = 1,
        Subscription = 2,
    }
}
