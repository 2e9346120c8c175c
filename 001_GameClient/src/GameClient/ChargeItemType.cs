namespace GameClient
{
    /// <summary>
    /// State of one slot of the first-charge and limited packs. The hot-fix dialog names the same
    /// states NotCanGet/CanGet/Received(Bought)/Locked, and passes the number to a button's
    /// state index, so NotCanGet, CanGet and Received are 0, 1 and 2.
    /// </summary>
    public enum ChargeItemType
    {
        cannot = 0,     //不可领取
        can = 1,        //可领取
        haveGet = 2,    //已领取
        show = 3,       //未购买，仅展示

        NotCanGet = cannot,
        CanGet = can,
        Received = haveGet,
        Bought = haveGet,
        Locked = show,
    }
}
