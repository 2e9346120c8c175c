using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Same names and numbers as TrimCellType.
    /// </summary>
    public enum DecorateCellType
    {
        HaveGet = 0,//已拥有
        NotGet = 1,//未拥有
        Lock = 2,//未解锁
        Common = HaveGet,
    }
    
    
    /// <summary>
    /// Wall, Floor and Table have the same numbers as TrimClassify but not as SellType, where Wall
    /// is 2 and Floor is 4.
    /// </summary>
    public enum DecorateFirstTabType
    {
        Decorate = 0,
        Wall = 1,
        Floor = 2,
        Table = 3,
    }

    /// <summary>
    /// Numbers are explicit and run 0 to 20 without gaps; new labels take 21.
    /// </summary>
    public enum DecorateSecondLabelType
    {
        Wall = 0,//墙壁
        Floor = 1,//地板
        FirePlace = 2,//炉壁
        Sofa = 3,//沙发......
        Door = 4,//门
        Bar = 5,//吧台
        Light = 6,//灯具
        Table = 7,//桌子
        Terrace = 8,//露台
        Stair = 9,//楼梯
        Sofa2 = 10,//沙发
        CookingBench = 11,//烹饪台
        Railing = 12,//栏杆
        CasualTable = 13,//休闲桌
        Billiards = 14,//台球桌
        Stair3 = 15,//3期楼梯
        InstrumentsTable3 = 16,//仪器桌
        BlackBoard3 = 17,//黑板
        CleaningTable3 = 18,//清洁台
        Bathtub5 = 19,//浴缸
        Washstand5 = 20,//盥洗台
    }
}
