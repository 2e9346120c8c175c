/*
 * Trim cell states and trim classes; Ground and Ceiling are other names for Floor (2) and Table
 * (3).
 */
namespace UI
{
    public enum TrimCellType
    {
        HaveGet = 0,//已拥有
        NotGet = 1,//未拥有
        Lock = 2,//未解锁
    }

    public enum TrimClassify
    {
        Wall = 1,
        Floor = 2,
        Table = 3,
        Ground = Floor,
        Ceiling = Table,
    }
}
