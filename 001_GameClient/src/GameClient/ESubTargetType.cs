namespace GameClient
{
    /// <summary>
    /// Column "Con_type" of Land2Conditions: what a side-island task target counts.
    /// </summary>
    public enum ESubTargetType
    {
        Clean = 1,      //清除障碍
        GetBuild = 2,   //修建建筑
        GetItem = 3,    //获得道具
        Use = 4,        //使用道具
        Arrive = 5,     //到达地点
        Satisfy = 6,    //满足角色需求
        Anger = 7,      //平息怒火
    }

    /// <summary>
    /// Column "Record" of Land2Conditions: None counts from the moment the task opens, All also
    /// counts what was done before.
    /// </summary>
    public enum ESubTargetRecord
    {
        None = 0,
        All = 1,
    }

    /// <summary>
    /// Column "Task_class" of Land2Task.
    /// </summary>
    public enum ESubTaskClass
    {
        Main = 1,
        Branch = 2,
    }
}
