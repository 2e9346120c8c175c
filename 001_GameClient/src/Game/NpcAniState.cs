namespace Game
{
    /// <summary>
    /// Animation states of a side-island NPC. The story step NpcPlayAni names the state by number
    /// ("npcId,state").
    /// </summary>
    public enum NpcAniState
    {
        idle = 0,
        walk = 1,
        attack = 2,
        angry = 3,
        action1 = 4,
        action2 = 5,
        action3 = 6,
        action4 = 7,
        action5 = 8,
        hit = 9,
        angryIdle = 10,
        walk2 = 11,
    }
}
