namespace GameClient
{
    /// <summary>
    /// Unknow is -1, so default(TaskType) is CreatPiece (0), not Unknow. Numbers are not in
    /// declaration order (UseMonument2 is 18, Upgrade4 is 39); 0 to 44 are all taken, so the next
    /// free one is 45. Dialog and home actions sit apart at 10000 and above.
    /// </summary>
    public enum TaskType
    {
        Unknow = -1,
        CreatPiece=0,//合成碎片
        CollectCoin=1,  //收集金币
        UseDiamond=2,  //使用钻石
        ClearFog = 3,//清除
        OpenChest=4,//开宝箱
        HitTree=5,  //树伐木量
        KillTree=6,  //直接剔除
        UseMine=7,  //移动采掘器
        CompleteOrder=8,//订单
        MergeFive = 9,//合成5次
        UseWorker = 10,//使用小人
        UseMonument1 = 11,//修复黑白心
        UseMonument2 = 18,//修复尖塔
        UseMonument3 = 40,//修复孤塔
        UseMonument4 = 41,//修复坠星
        CollectIngredients = 12,//集配食材
        UseCoin=13,  //使用消耗金币  
        PurchaseMarket=14,//兑换
        Merge = 15,//合成消耗行动力
        Upgrade1 = 16,//升级角色公会 除开新手引导
        Upgrade2 = 17,//升级角色时尚 除开新手引导 
        Upgrade3 = 19,//解锁类剧情 
        Upgrade4 = 39,//升级角色壁炉 
        CatchStars = 20,//捕获星星
        CompleteTask = 21,//完成 节日任务 xmas
        UseHealth = 22,//消耗体力
        UpgradeManor = 23,//升级领地
        DecorativeWall = 24,//装饰墙纸
        DecorativeFloor = 25,//装饰地板
        UnlockWall = 26,//解锁墙纸
        UnlockRegular = 27,//解锁常规
        BuyFurniture = 28,//购买家具
        DecorativeRegular = 29,//装饰常规
        UnlockFloor = 30,//解锁地板
        SellFurniture = 31,//出售家具
        AddFriends = 32,//添加好友
        VisitFriends = 33,//访问好友
        DecorateManor = 34,//装饰领地
        GetFloorDecorations    =35,//收集地板            
        GetWallDecorations     =36,//收集墙纸            
        GetRegularDecorations  =37,//收集常规         
        GetFreeDecorations     =38,//收集免费
        AdventureExchange = 42,//fairy_gift缤纷之路换取数量
        StarDesign = 43,//活动星光
        AdventureEnergy = 44,//缤纷之路能量
        OpenFriendDialog = 10000,//打开好友界面
        BackToSelfHome = 10001,//回自己家
        MergeCrop = 45,//合成农作物（世界树任务）
        MergeSundries = 46,//合成杂物（世界树任务）
        ResetMergeSundries = 47,//重置合成杂物（世界树任务）
    }      
}
