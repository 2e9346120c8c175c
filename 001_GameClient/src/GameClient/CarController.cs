namespace GameClient
{
    /// <summary>
    /// Both enums here start at Lock = 0, so a new or unset value reads as locked.
    /// </summary>
    public enum TerrainBuildingState
    {
        Lock      = 0,     //锁住的
        Unlock    = 1,     //可用的
        HaveNPC   = 2,     //被占用的
        Locked = Lock,
    }

    public enum TerrainBuildingProduceState
    {
        Lock      = 0,     //NPC没有工作
        Ready     = 1,     //NPC可以工作
        CD        = 2,     //NPC在冷却中
    }

    public enum OrderCharacterState
    {
        Free      = 0,     //空闲状态
        Ready     = 1,     //等待状态 有订单了
        Produce   = 2,     //生产状态
        Finish    = 3,     //完全完成状态
    }
}
