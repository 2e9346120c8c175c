/*
 * Shared game enums for telemetry modules, purchases, merge-board items, stories, tasks, islands
 * and the world-tree event, plus one enum in the SubItem namespace. Most members carry explicit
 * numbers, and several enums reuse the same numbers under different names. A value cast from one
 * enum to another therefore keeps its number, and may land on an unrelated or undefined member.
 * Members without a number count up from the one before, so for those the order is part of the
 * value.
 */
namespace GameClient
{
    //观测模块类型
    public enum ObserveType
    {
        /// <summary>
        /// These members have no explicit numbers, so each takes its position counted from 0:
        /// Subisland is 0, Home_Friend is 10 and Main_VIP is 36. Inserting or reordering a member
        /// shifts every later value, which changes any number already stored or sent for them.
        /// </summary>
        Subisland = 0,
        SubPlayer,
        SubStory,
        SubStamina,
        SubTask,
        SubBag,
        SubExShopItem, //商店
        SubGuide,
        Mail,
        Home,
        Home_Friend,
        Main_Analytcs,
        Main_Game,
        Main_Item,
        Main_Bag,
        Main_Experience,
        Main_Player,
        Main_Guide,
        Main_SpriteMap,
        Main_MergeForest,
        Main_Worker,
        Main_Reward,
        Main_TerrainBuilding,
        Main_Order,
        Main_Book,
        Main_Box,
        Main_Build,
        Main_Tasks,
        Main_Shop,
        Main_MapLockCond,
        Main_MineralDep,
        Main_Physical, //体力
        Main_Flotage, //BUFF
        Main_Activity,
        Main_PassCardModule,
        Main_WorldTree,
        Main_VIP,
    }

    /// <summary>
    /// Coin is 1001 both here and in MergeForestItemType. Diamond, however, is 1000 here and 1002
    /// there, so (MergeForestItemType)ItemTypeIAP.Diamond gives 1000, which no MergeForestItemType
    /// member defines.
    /// </summary>
    public enum ItemTypeIAP
    {
        Diamond = 1000,
        Coin = 1001,
        RemoveADS = 5000,
        WeeklyVip = 6000,
    }

    public enum LevelType
    {
        Normal = 0,
        Picture = 1,
        Challenge = 2,
    }

    /// <summary>
    /// Values cluster by number, not by declaration order. In 8101–8504 the hundreds digit picks
    /// the form: 81xx pot or seed, 82xx stump, 83xx wood or build, 84xx box, 85xx pot stump. The
    /// last digit picks the family: 1 tree, 2 Mermaid, 3 Cinderella, 4 Frog. For example,
    /// BoxCinderella is 8403 and StumpFrog is 8204.
    /// </summary>
    public enum MergeForestItemType
    {
        None = 0,
        Coin = 1001,
        Diamond = 1002,
        RemainsCoin = 1003,
        SeedTreeStump = 8501,
        TreeStump = 8201,
        GuideTreeStump = 8299,
        TreeSeed = 8101,
        Wood = 8301,
        WoodBox = 8401,
        PotMermaidStump = 8502,
        StumpMermaid = 8202,
        PotMermaid = 8102,
        BuildMermaid = 8302,
        BoxMermaid = 8402,
        PotStumpCinderella = 8503,
        StumpCinderella = 8203,
        PotCinderella = 8103,
        BuildCinderella = 8303,
        BoxCinderella = 8403,
        PotStumpFrog = 8504,
        StumpFrog = 8204,
        PotFrog = 8104,
        BuildFrog = 8304,
        BoxFrog = 8404,
        Superdebris = 1501,
        FastWorkerToken = 1601,
        FastWorker = 1602,
        Seed = 1401,
        BoxTreasure = 1402,
        FreeBox = 1403,
        TokenBox = 1404,
        BoxchipAdornmentNormal = 5001,
        BoxchipAdornmentRare = 5002,
        BoxAdornmentNormal = 5101,
        BoxAdornmentRare = 5102,
        /// <summary>
        /// Crop items follow a similar scheme: 11xx crop, 12xx fruit, 13xx wither, with the last
        /// digit naming the plant (1 Candy, 2 Wheat, 3 Strawberry, 4 Corn, 5 Tomato). So CropCorn
        /// 1104 plus 200 gives WitherCorn 1304.
        /// </summary>
        WitherCandy = 1301,
        CropCandy = 1101,
        FruitCandy = 1201,
        WitherWheat = 1302,
        CropWheat = 1102,
        FruitWheat = 1202,
        WitherStrawberry = 1303,
        CropStrawberry = 1103,
        FruitStrawberry = 1203,
        WitherCorn = 1304,
        CropCorn = 1104,
        FruitCorn = 1204,
        WitherTomato = 1305,
        CropTomato = 1105,
        FruitTomato = 1205,
        /// <summary>
        /// Character tokens use 8000–8004, and the matching characters use 8900–8904 in the same
        /// order (SnowWhite, Pinocchio, Mermaid, Cinderella, FrogPrince). Each character is
        /// therefore its token plus 900.
        /// </summary>
        SnowWhiteToken = 8000,
        SnowWhite = 8900,
        Pinocchio = 8901,
        PinocchioToken = 8001,
        Mermaid = 8902,
        MermaidToken = 8002,
        Cinderella = 8903,
        CinderellaToken = 8003,
        FrogPrince = 8904,
        FrogPrinceToken = 8004,
        Token_Normal = 8099,
        MaterialWood = 5201,
        MaterialStone = 5202,
        TreeMine = 80,
        WeakTreeMine = 81,
        WorldTree = 3002,
        WorldTreeSeed = 3001,
        WorldTreeWither = 3003,
        Nutrients = 3004,
        Weeder = 3005,
        HomeGroupBuild = 1405,
        PropHammer = 1502,
        Box_Normal = 1406,
        Box_Green = 1407,
        Box_Blue = 1408,
        Box_Purple = 1409,
        Box_Gift = 1410,
        Box_Gift_Big = 1411,
        Box_Or = 1412,
        Box_Master = 1413,
        Box_Super_Hero_Fire = 1414,
        Box_Super_Hero_Water = 1415,
        /// <summary>
        /// Fruit_Apple through Fruit_Peach (1206–1210) continue the 12xx fruit block after
        /// FruitTomato 1205, but have no 11xx or 13xx partners.
        /// </summary>
        Fruit_Apple = 1206,
        Fruit_Carambola = 1207,
        Fruit_Cherry = 1208,
        Fruit_Orange = 1209,
        Fruit_Peach = 1210,
        /// <summary>
        /// Token_Fruit is 8100, one below TreeSeed 8101, and Token_Normal is 8099; both lie outside
        /// the 8000–8004 token run.
        /// </summary>
        Token_Fruit = 8100,
        BoxTreasureEpic = 1416,
        BoxTreasureRed = 1417,
        BoxTreasureGold = 1418,
        BoxTreasureDiamond = 1419,
    }

    /// <summary>
    /// The values 0–4 rise in the order Lock, UnLock, Repair, Mining, Reward, so numeric
    /// comparisons follow that order.
    /// </summary>
    public enum MineralDepState
    {
        Lock = 0,
        UnLock = 1,
        Repair = 2,
        Mining = 3,
        Reward = 4,
    }

    public enum MonthCradFrom
    {
        Main=1,
        MonthCard=2,
    }

    public enum PellatiaAdType
    {
        Install=1,//广告 安装
        View=2,//广告  观看
    }

    /// <summary>
    /// Every member has an explicit number running from 0 to 49 without gaps. Members can be
    /// reordered without changing any value, and NULL, being 0, is the default of an unset field.
    /// </summary>
    public enum ProductEnum
    {
        NULL = 0,
        forest_diamond_pack_1 =1,
        forest_diamond_pack_2 =2,
        forest_diamond_pack_3 =3,
        forest_diamond_pack_4 =4,
        forest_diamond_pack_5 =5,
        forest_diamond_pack_6 =6,
        forest_special_offer_9_99 =7,
        forest_limited_pack_4_99 =8,
        forest_pass_vip_3_99 =9,
        forest_pass_svip_7_99 =10,
        SevenDayGift_12_99 = 11,
        SevenDayGift_9_99 = 12,
        SevenDayGift_8_99 = 13,
        SevenDayGift_6_99 = 14,
        IceGiftPack =15, //冰雪礼包special_offer_special
        forest_diamond_pack_first_1 =16,
        forest_diamond_pack_first_2 =17,
        forest_diamond_pack_first_3 =18,
        forest_diamond_pack_first_4 =19,
        forest_diamond_pack_first_5 =20,
        forest_diamond_pack_first_6 =21,
        forest_diamond_pack_initial_first_1 =22,
        forest_discount_pack_1 =23,
        forest_discount_pack_2 =24,
        forest_discount_pack_3 =25,
        forest_discount_pack_4 =26,
        forest_discount_pack_5 =27,
        forest_discount_pack_6 =28,
        forest_discount_pack_7 = 29,
        forest_discount_pack_8 = 30,
        forest_discount_pack_9 = 31,
        forest_discount_initial_pack_1 =32,
        forest_discount_initial_pack_2 =33,
        forest_discount_initial_pack_3 =34,
        forest_discount_initial_pack_4 =35,
        forest_select_pack_4_99 =36,
        forest_select_pack_5_99 =37,
        forest_select_pack_7_99 =38,
        forest_select_pack_1_99 =39,
        forest_select_pack_2_99 =40,
        forest_select_pack_3_99 =41,
        forest_select_pack_19_99 =42,
        forest_select_pack_39_99 =43,
        forest_select_pack_72_99 =44,   
        /// <summary>
        /// The initial discount packs are 32–35 and 45; the numbers 36–44 belong to the select
        /// packs in between.
        /// </summary>
        forest_discount_initial_pack_5 = 45,
        forest_monthlycard_bundle_pack =46,
        forest_continuous_recharge_pack1 = 47,
        forest_continuous_recharge_pack2 = 48,
        FirstChargeImprove = 49,
    }

    public enum SubItemType
    {
        DramaProp = 1,  //剧情道具
        Resource  = 2,  //资源类型
        Prop      = 3,  //常用道具
        RebirthItem = 4,  //复活道具
        Bait      = 5,   //鱼饵
        Fish      = 6,   //鱼
        Shell     = 7,   //贝壳
    }

    public enum ProductType
    {
        Coin = 0,// 金币
        Diamond = 1,
        SpecialGift = 2,// 限时礼包
        SuperGift = 3,// 超值礼包
        WeekVip = 4,// 周卡
        Old = 5,// 老礼包
    }

    /// <summary>
    /// These values repeat MergeForestItemType numbers, so a cast keeps the number and takes that
    /// enum's name for it. For example, (MergeForestItemType)ResourceType.Tree is TreeStump (8201),
    /// and WitheredWorldTree maps to WorldTreeWither (3003).
    /// </summary>
    public enum ResourceType
    {
        Tree = 8201,
        Mermaid = 8202,
        Cinderella = 8203,
        PoolFlog = 8204,
        WitheredStrawberryTree = 1301,
        WitheredCornTree = 1302,
        WitheredWheatTree = 1303,
        WitheredPotatoTree = 1304,
        WitheredTomatoTree = 1305,
        WitheredWorldTree = 3003,
    }

    /// <summary>
    /// Members are numbered 1–29 without gaps. Since 0 is not defined, default(StoryActionType)
    /// names no action.
    /// </summary>
    public enum StoryActionType
    {
        CharacterFadeInMove = 1,    //角色淡入移动

        Chat = 2,    //聊天展示

        CameraMove = 3,    //摄像机移动

        CameraZoom = 4,    //摄像机缩放

        GetMission = 5,    //获取任务

        BreakCloud = 6,    //云层打开

        CharacterFadeInMoveFadeOut = 7,    //角色淡入移动淡出
        
        CharacterFadeIn = 8,    //人物淡入

        ItemFadeIn = 9,    //物品淡入
        
        CharacterShowDialogWithItem = 10,    //角色说话+物品
        
        HelperTrigger = 11,    //小助手气泡

        BuildProduce = 12,    //建筑制作

        CharacterFadeOut = 13,    //角色淡出

        CharacterMoveFadeOut = 14,    //角色移动淡出

        CharacterMove = 15,    //角色移动

        ItemDisappear = 16,    //物品消失

        ArrowAppear = 17,    //显示箭头-物件上

        NpcPlayAni = 18,    //NPC播放动画
        
        CameraMoveShowImg = 19,

        GetItem = 20,
        
        NpcPlayAniNotWait = 21,    //NPC播放动画不等待

        CameraShake = 22,    //摄像机震动

        PassZipLine = 23,

        BreakStone = 24,    //破坏石头物件

        UnlockMapArea = 25,    //解锁地图区域
        
        CharacterFaceTo = 26,    //角色朝向
        
        ArrowShowOnUI = 27,    //显示箭头-UI上
        
        DestroyBuild = 28,    //替换建筑

        ShowSatisfyBubble = 29,    //显示需求气泡动画
    }

    public enum ActionTriggerType
    {
        AllActionFinished = 1,
        TaskComplete = 2,
        DialogStart = 3,
        DialogEnd = 4,
        UserActionStart = 5,
        UserActionEnd = 6,
    }

    /// <summary>
    /// Both this enum and DramaTriggerType use 1 for StoryEnd and 2 for TaskEnd, so a cast between
    /// them maps StoryEnd to StoryEnd. Only DramaTriggerType names 0, as Null.
    /// </summary>
    public enum SubGuideTriggerType
    {
        StoryEnd = 1,    //一定剧情
        TaskEnd = 2,  //一定任务
    }
    
    public enum ObstacleState
    {
        CanCut = 0,     //能剪除
        WillCanCut = 1,     //能剪除
        Hide = 2,       //隐藏障碍
        /// <summary>
        /// Normal is another name for CanCut (0), so it is also the default of an unset
        /// ObstacleState.
        /// </summary>
        Normal = CanCut,
    }

    public enum ObstacleInfoType
    {
        Normal = 0,      //障碍类型普通障碍
        Bonfire = 1,      //障碍类型篝火事件类型
        AdTreasure = 2,    //广告宝箱
    }
    
    public enum DramaTriggerType
    {
        Null = 0,
        StoryEnd = 1,    //一定剧情
        TaskEnd = 2,  //一定任务
    }
    
    /// <summary>
    /// storyEnd is 6 here, while StoryEnd is 1 in DramaTriggerType and SubGuideTriggerType. A cast
    /// from those enums therefore gives storyFirstStart, not storyEnd.
    /// </summary>
    public enum SubStoryTriggerType//剧情触发类型
    {
        storyFirstStart = 1, // 剧情首次开始
        breakObstacle = 2,  // 破坏障碍
        arrivePosition = 3, // 抵达指定坐标
        completeTask = 4, // 完成任务
        characterFuryUpon = 5, // 角色怒火已满
        storyEnd = 6, // 一定剧情
        getItem = 7, //获得道具
        guideEnd=8, //新手指引结束
        repairBuild =9,//修复建筑
    }

    public enum SubIslandWinType
    {
        StoryEnd = 1,    //一定剧情
    }

    public enum SubIslandItemType
    {
        energy = 1,//体力
    }

    public enum SubIslandBuildType
    {
        NormalBuild = 0,    //正常建筑物
        NeedDestroyBuild = 1,   //需破坏类型
        HalfBuild = 2,      //半破损建筑
        ProductBuild=3,//制作型建筑
        SwitchBuild=4,//开关建筑
        CanChangeBuild=5,//可交换建筑
        AutoBuild=6,//玩家自动获取材料建筑
        treasureChest=7,//宝箱
        AdTreasureChest=8,//广告宝箱
    }

    /// <summary>
    /// DynamicDailyTask is 99, apart from the 1–5 run, so a range check over 1–5 does not include
    /// it.
    /// </summary>
    public enum TaskMode
    {
        MainTask = 1,
        CircularTask = 2,
        DailyTask = 3,
        Decorate = 4,
        HomeCircularTask = 5,
        DynamicDailyTask = 99,
    }

    /// <summary>
    /// The numbers rise Locked 0, Doing 1, Completed 2, Rewarded 3, Failed 4, so a test such as
    /// state &gt;= Completed is also true for Failed.
    /// </summary>
    public enum TaskState
    {
        Locked = 0,
        Doing = 1,
        Completed = 2,
        Rewarded = 3,
        Failed = 4,
    }

    public enum TopTaskState
    {
        NORMAL = 0,
        RECEIVED = 1,
        TODAY = 2,
        TODAYRECEIVED = 3,
    }

    public enum UnlockType
    {
        Free = 1,
        Buy = 2,
        MonthCard = 3,
    }

    public enum VIPPackageItemType
    {
        Currency = 1,
        NormalItem = 2,
        TrimItem = 3,
        AvatarBG = 4,
    }

    /// <summary>
    /// Monday is 1 and Sunday is 7, unlike System.DayOfWeek, where Sunday is 0. So
    /// (Week)DayOfWeek.Sunday gives 0, which no member defines, while Monday through Saturday cast
    /// to the matching names.
    /// </summary>
    public enum Week
    {
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3,
        Thursday = 4,
        Friday = 5,
        Saturday = 6,
        Sunday = 7,
    }

    /// <summary>
    /// Members 1–7 are the plain ranks, and the two-digit members follow rank × 10 + step. Thus
    /// value / 10 gives the rank and value % 10 the step: Expert3 is 43, giving rank 4 (Expert) and
    /// step 3. Supreme1 is 70, which decodes to step 0, and values such as 16–20 or 66–69 are not
    /// defined.
    /// </summary>
    public enum WorldTreeRank
    {
        Newbie = 1,        //新手
        Experienced = 2,   //老手
        Elite = 3,          //精英
        Expert = 4,         //专家
        Master = 5,         //高手
        Legend = 6,         //传奇      最多五阶
        Supreme = 7,        //至尊      固定0阶



        //伪段位用来兼容旧客户端
        Newbie1 = 11,        //新手
        Newbie2 = 12,        //新手
        Newbie3 = 13,        //新手
        Newbie4 = 14,        //新手
        Newbie5 = 15,        //新手

        Experienced1 = 21,   //老手
        Experienced2 = 22,   //老手
        Experienced3 = 23,   //老手
        Experienced4 = 24,   //老手
        Experienced5 = 25,   //老手

        Elite1 = 31,          //精英
        Elite2 = 32,          //精英
        Elite3 = 33,          //精英
        Elite4 = 34,          //精英
        Elite5 = 35,          //精英

        Expert1 = 41,         //专家
        Expert2 = 42,         //专家
        Expert3 = 43,         //专家
        Expert4 = 44,         //专家
        Expert5 = 45,         //专家

        Master1 = 51,         //高手
        Master2 = 52,         //高手
        Master3 = 53,         //高手
        Master4 = 54,         //高手
        Master5 = 55,         //高手

        Legend1 = 61,         //传奇
        Legend2 = 62,         //传奇
        Legend3 = 63,         //传奇
        Legend4 = 64,         //传奇
        Legend5 = 65,         //传奇

        Supreme1 = 70, 
    }

    public enum WorldTreeTaskTypes   
    {
        AnyMerge            = 1,//合成道具100个（任意物品）
        CutTree             = 2,//剪除一颗树
        CollectCoin         = 3,//收取1000个金币
        MergeFive           = 4,//在合成棋盘上横向或纵向合成5种不同的道具（仅铲子合成可以）
        OpenBox             = 5,//开启3个箱子
        EatFood             = 6,//使用食物100个（树精、树桩）
        UseWorker           = 7,//使用3个小人
        CollectFruit        = 8,//成功收取60个果实
        MergeCrop           = 9,//成功合成6个农作物
        CaptureStar         = 10,//捕获1个星星
    }
    
    /// <summary>
    /// The grouped values put the base reward's number in the tens place. The 1x grow rewards sit
    /// under CultivateRewards (1) and the 3x rank rewards under RankRewards (3), so value / 10 maps
    /// 12 back to 1 and 32 back to 3.
    /// </summary>
    public enum WorldTreeRewardsType
    {
        CultivateRewards = 1,       //养育奖励
        CollectRewards = 2,         //采集任务奖励
        RankRewards = 3,            //排行奖励
        CutRewards = 4,             //剪除奖励
        BuildRewards = 5,           //建造奖励

        GrowRewardsTwoDay = 11,     //2天养育
        GrowRewardsThreeDay = 12,   //3天养育
        GrowRewardsFiveDay = 13,    //5天养育

        RankRewardsTwoDay = 31,    //2天排行
        RankRewardsThreeDay = 32,   //3天排行
        RankRewardsFiveDay = 33,    //5天排行
    }
}

namespace SubItem
{
    /// <summary>
    /// This enum is declared in the SubItem namespace rather than GameClient, so callers need that
    /// namespace. Stamina is 0 and thus the default value.
    /// </summary>
    public enum SubExShopItemType
    {
        Stamina = 0,//体力
        Basic = 1,//低级工钱
        Standard = 2,//中级工钱
        Premium = 3,//高级工钱
    }
}
