namespace Game
{
    /// <summary>
    /// States of the SimpleFSM characters.
    /// </summary>
    public enum CharacterAnimStateType
    {
        Idle = 0,
        IdleMove = 1,
        Eat = 2,
        Produce = 3,
    }

    /// <summary>
    /// Animator states of the board monsters.
    /// </summary>
    public enum MonsterStates
    {
        Idle = 0,
        Angry = 1,
        AngryIdle = 2,
        Hit = 3,
    }

    /// <summary>
    /// State of a board worker (saved as "State").
    /// </summary>
    public enum WorkerState
    {
        Init = 0,
        Idle = 1,
        Working = 2,
    }
}
