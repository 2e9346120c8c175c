/*
 * Defines two fixed-value task checkers, a task definition built from one table row, and the
 * shared events that task code raises and listens to. The TaskData constructor reads each column,
 * using a default value for most optional fields. It maps the TaskType text to an enum member by
 * name and splits the Currency text into RewardItemInfo entries. TaskEvent holds one static
 * ClientEvent object per notification, so a sender and its listeners must use the same field to
 * reach each other.
 */
using System;
using System.Collections.Generic;

namespace GameClient
{
    /// <summary>
    /// Always reports a progress of 0 against a goal of 1, so progress never equals the goal.
    /// </summary>
    public class NullTaskChecker : TaskChecker
    {

        public override int TaskProgress { get { return 0; } }
        public override int TaskGoal { get { return 1; } }
    }
    /// <summary>
    /// Always reports a progress of 1 against a goal of 1, so progress already equals the goal.
    /// </summary>
    public class DefaultTaskChecker : TaskChecker
    {
        public override int TaskProgress { get { return 1; } }

        public override int TaskGoal { get { return 1; } }
    }
    /// <summary>
    /// One task definition, filled in a single pass by the constructor from one row of a table
    /// reader. Its fields are public and are not checked after loading.
    /// </summary>
    public class TaskData
    {
        public int ID;
        public int Icon;
        public TaskMode TaskMode;          //特殊任务种类 = -1普通任务 1.每日 0.主线
        /// <summary>
        /// Declared nullable, but the constructor assigns it from OptInt(0), which returns an int,
        /// so it is never null once built from a reader.
        /// </summary>
        public int? RequireTaskID;   //前置任务id
        public string ShowType;    //表现层-镜头移动 = "CameraMove" 
        public string ShowParam;   //表现层-["建筑id",偏移x,偏移y,"等待时间"] = "[100001,1,1,10]"
        //新引导手指下降文本id
        public int ShowGoal;

        public TaskType TaskType;          //任务项种类
        public string TaskParam;           //完成条件
        /// <summary>
        /// Stored as an anti-cheat cint. The constructor assigns it a plain int from OptInt, so the
        /// type accepts an implicit conversion from int.
        /// </summary>
        public XPlugin.Security.AntiCheatValue.cint TaskNum;  //=IsRepeated==0则单个项目完成数填1 =1则填0
        public int FindParam;              //跳转参数
        public List<RewardItemInfo> RewardList;   //奖励

        public TaskData(XPlugin.Data.JsonLiteDB.JsonLiteDB.TableReader reader)
        {
            // Unlike the other columns, ID is read with AsInt and has no default value.
            ID = reader["ID"].AsInt();
            Icon = reader["Icon"].OptInt(-1);
            // The int is cast straight to TaskMode, so a number in the table that matches no
            // member is kept as an unnamed enum value.
            TaskMode = (TaskMode)reader["TaskMode"].OptInt(-1);
            RequireTaskID = reader["RequireTask"].OptInt(0);
            ShowType = reader["ShowType"].OptString();
            ShowParam = reader["ShowParam"].OptString();
            ShowGoal = reader["ShowGoal"].OptInt(0);
            // A missing TaskType column, or a name matching no member, becomes TaskType.Unknow.
            TaskType = GetTaskTypeEnumValue(reader["TaskType"].OptString());
            TaskParam = reader["TaskParam"].OptString();
            TaskNum = reader["TaskNum"].OptInt(0);
            FindParam = reader["FindParam"].OptInt(0);

            //奖励
            RewardList = new List<RewardItemInfo>();
            // Rewards are written as entries separated by '|', each entry being "typeId#count".
            // For example, "1001#5|1002#20" adds two rewards: (1001, 5) and (1002, 20).
            string item = reader["Currency"].OptString();
            if (!string.IsNullOrEmpty(item))
            {
                // Only text that contains '|' or '#' is parsed. Text with neither separator, or
                // text that is empty, leaves RewardList empty.
                if (item.Contains("|") || item.Contains("#"))
                {//可传多个奖励
                    string[] splits = item.Split('|');
                    foreach (var split in splits)
                    {
                        string[] rewardItem = split.Split('#');
                        // int.Parse throws on text that is not a number, for example when an entry
                        // is empty because of a trailing '|'. An entry without '#' has no second
                        // part, so reading index 1 throws. Any parts after the second '#' are
                        // ignored.
                        int typeId = int.Parse(rewardItem[0]);
                        int typeNum = int.Parse(rewardItem[1]);

                        RewardItemInfo rewardPara = new RewardItemInfo(typeId, typeNum);
                        RewardList.Add(rewardPara);
                    }
                }
            }
        }
        /// <summary>
        /// Scans every TaskType member and returns the first whose name matches keyName exactly,
        /// with case counting. A null or unmatched name falls through to Unknow.
        /// </summary>
        public TaskType GetTaskTypeEnumValue(String keyName)
        {
            TaskType rValue = TaskType.Unknow;

            foreach (TaskType value in Enum.GetValues(typeof(TaskType)))
            {
                // Enum.GetName is called once per member on every scan, so each lookup costs time
                // in line with the number of enum members. It runs once for each loaded row.
                if (Enum.GetName(typeof(TaskType), value) == keyName)
                {
                    rValue = value;
                    break;
                }
            }

            return rValue;

        }
    }

    /// <summary>
    /// Every field is a separate static readonly ClientEvent, created once when the class is first
    /// used and shared by all callers for the life of the program.
    /// </summary>
    public class TaskEvent
    {
        /// <summary>
        /// 主界面任务列表数据初始化完毕
        /// </summary>
        public static readonly ClientEvent EventOnMainBoardTaskSideListChange = new ClientEvent();
        /// <summary>
        /// 在特殊小镇，完成主线任务时候需要发条消息通知完成
        /// </summary>
        public static readonly ClientEvent EventCompleteFlogSpecial = new ClientEvent();
        /// <summary>
        /// 主线任务完成奖励领取,提示界面关闭显示下一个任务
        /// </summary>
        public static readonly ClientEvent EventOnTaskCompleteShow = new ClientEvent();
        /// <summary>
        /// 下一个主线任务环任务事件
        /// </summary>
        public static readonly ClientEvent EventOnMainDestoryCircularTaskShow = new ClientEvent();
        /// <summary>
        ///  任务小镇 -- 弹框选择任务
        /// </summary>
        public static readonly ClientEvent EventAddTaskInDialog = new ClientEvent();
        /// <summary>
        ///  任务小镇 -- 弹框选择任务完成
        /// </summary>
        public static readonly ClientEvent EventAddTaskDoneInDialog = new ClientEvent();

        /// <summary>
        /// From here on the events have no summaries. What each one carries and who raises it is
        /// decided by the code that uses it.
        /// </summary>
        public static readonly ClientEvent EventOnRefreshDailyTaskPrg = new ClientEvent();

        public static readonly ClientEvent EventOnRefreshNewDayDailyTask = new ClientEvent();

        public static readonly ClientEvent EventOnClearDaily = new ClientEvent();


        public static readonly ClientEvent TutorialStep = new ClientEvent();

        public static readonly ClientEvent PieceUnlocked = new ClientEvent();

        public static readonly ClientEvent EventOnCreatPiece = new ClientEvent();

        public static readonly ClientEvent EventOnCollectCoin = new ClientEvent();

        public static readonly ClientEvent EventOnUseCoin = new ClientEvent();

        public static readonly ClientEvent EventOnUseEnergy = new ClientEvent();


        public static readonly ClientEvent EventOnUseDiamond = new ClientEvent();


        public static readonly ClientEvent EventOnPurchaseMarket = new ClientEvent();

        public static readonly ClientEvent EventOnClearFog = new ClientEvent();

        public static readonly ClientEvent EventOnUseWorker = new ClientEvent();

        public static readonly ClientEvent EventOnCompleteOrder = new ClientEvent();

        /// <summary>
        /// EventOnMerge and EventOnMergeFive are separate objects from EventOnMerge2 and
        /// EventOnMergeFive2. A listener on one is not told when the other is raised.
        /// </summary>
        public static readonly ClientEvent EventOnMerge = new ClientEvent();

        public static readonly ClientEvent EventOnMergeFive = new ClientEvent();

        public static readonly ClientEvent EventOnOpenChest = new ClientEvent();

        public static readonly ClientEvent EventOnCollectIngredients = new ClientEvent();

        public static readonly ClientEvent EventOnUpgrade1 = new ClientEvent();

        public static readonly ClientEvent EventOnUpgrade2 = new ClientEvent();

        public static readonly ClientEvent EventOnUpgrade3 = new ClientEvent();

        public static readonly ClientEvent EventOnUpgrade4 = new ClientEvent();

        public static readonly ClientEvent EventOnUseMonument1 = new ClientEvent();

        public static readonly ClientEvent EventOnUseMonument2 = new ClientEvent();

        public static readonly ClientEvent EventOnUseMonument3 = new ClientEvent();

        public static readonly ClientEvent EventOnUseMonument4 = new ClientEvent();

        public static readonly ClientEvent EventOnUpgradeRewardGet = new ClientEvent();

        public static readonly ClientEvent EventOnRepairMine = new ClientEvent();

        public static readonly ClientEvent EventOnUseMine = new ClientEvent();

        public static readonly ClientEvent EventKillTree = new ClientEvent();

        public static readonly ClientEvent EventHitTree = new ClientEvent();

        public static readonly ClientEvent EventCatchStars = new ClientEvent();

        public static readonly ClientEvent EventUpgradeManor = new ClientEvent();

        public static readonly ClientEvent EventDecorativeFloor = new ClientEvent();

        public static readonly ClientEvent EventDecorativeWall = new ClientEvent();

        public static readonly ClientEvent EventUnlockWall = new ClientEvent();

        public static readonly ClientEvent EventUnlockRegular = new ClientEvent();

        public static readonly ClientEvent EventBuyFurniture = new ClientEvent();

        public static readonly ClientEvent EventDecorativeRegular = new ClientEvent();

        public static readonly ClientEvent EventUnlockFloor = new ClientEvent();

        public static readonly ClientEvent EventSellFurniure = new ClientEvent();

        public static readonly ClientEvent EventAddFriends = new ClientEvent();

        /// <summary>
        /// The field is named EvnetVisitFriends, and code must use it by that exact name.
        /// </summary>
        public static readonly ClientEvent EvnetVisitFriends = new ClientEvent();

        public static readonly ClientEvent EventDecorateManor = new ClientEvent();

        public static readonly ClientEvent EventGetFloorDecorations = new ClientEvent();

        public static readonly ClientEvent EventGetWallDecorations = new ClientEvent();

        public static readonly ClientEvent EventGetRegularDecorations = new ClientEvent();

        public static readonly ClientEvent EventGetFreeDecorations = new ClientEvent();

        public static readonly ClientEvent EventOnEatOrder = new ClientEvent();

        public static readonly ClientEvent EventOnMerge2 = new ClientEvent();

        public static readonly ClientEvent EventOnMergeFive2 = new ClientEvent();

        public static readonly ClientEvent EventOnWorkComplete = new ClientEvent();

        /// <summary>
        /// EventOnUseWorker2 is a separate instance from EventOnUseWorker. Raising one does not
        /// raise the other.
        /// </summary>
        public static readonly ClientEvent EventOnUseWorker2 = new ClientEvent();

        public static readonly ClientEvent EventOnFastWorkerFin = new ClientEvent();

        public static readonly ClientEvent EventOnTaskFin = new ClientEvent();

        public static readonly ClientEvent EventOnShopBuy = new ClientEvent();

        public static readonly ClientEvent EventOnFirstTarget = new ClientEvent();

        public static readonly ClientEvent EventCompleteStarDesign = new ClientEvent();

        /// <summary>
        /// Adding a new event means adding another static field here. Both the code that raises it
        /// and the code that listens to it must then refer to that field.
        /// </summary>
        public static readonly ClientEvent EventCompleteAdventureExchange = new ClientEvent();

    }
}
