namespace GameClient
{
    /// <summary>
    /// Kind of a row of the Item table (column "ItemType"). The number is also the item's ID in
    /// the Item table and the reward key of the config tables: Gold is 1 and Diamond 2, and the
    /// task icons of the "Task" atlas are named by the same numbers (Key 3, Stamina 4, Exp 5,
    /// Wood 6, Stone 7, DecoratePoint 11, SubStamina 12, VIPExp 16).
    /// </summary>
    public enum ItemType
    {
        Unknown = 0,
        Gold = 1,           //金币
        Diamond = 2,        //钻石
        CurrencyKey = 3,    //钥匙
        Stamina = 4,        //体力
        Exp = 5,            //经验
        Wood = 6,
        Stone = 7,
        Candy = 8,
        Wheat = 9,
        Strawberry = 10,
        DecoratePoint = 11, //装饰点
        SubStamina = 12,    //副岛体力
        Corn = 13,
        Tomato = 14,
        DrawTicket = 15,    //抽卡券
        VIPExp = 16,
        DrawCardTicket = DrawTicket,
    }
}
