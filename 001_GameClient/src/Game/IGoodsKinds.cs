namespace Game
{
    // Kinds of board goods (marker interfaces tested with "is").

    /// <summary>箱子: opening gives rewards.</summary>
    public interface IBox
    {
    }

    /// <summary>果实</summary>
    public interface IFruit
    {
    }

    /// <summary>种子袋</summary>
    public interface ISeed
    {
    }

    /// <summary>可收割的作物</summary>
    public interface ICropAble
    {
    }

    /// <summary>障碍物 (stumps): never merged.</summary>
    public interface IObstacle
    {
    }

    /// <summary>建筑: gets BeforeClick when produced by a merge.</summary>
    public interface IBuild
    {
    }

    /// <summary>
    /// Goods a worker builds: Build starts (or, with a fast worker, shortens) the build until
    /// nextTime.
    /// </summary>
    public interface IBuildable
    {
        bool IsBuildable();
        bool IsBuildFinished();
        bool IsBuilding();
        void Build(long nextTime, long BuildTime, bool IsBuilding);
    }

    /// <summary>
    /// Floating goods (bubbles, stars, gift packs) that fly to a board cell.
    /// </summary>
    public interface IFly
    {
        void FlyToItem(GridItem gridItem);
    }

    /// <summary>
    /// A home object that shines when the design contest scores it.
    /// </summary>
    public interface IShine
    {
        void Shine(float shineTime, float delayTime, ShineType shineType, float score, bool needNumber);
    }

    /// <summary>
    /// A state of SimpleFSM.
    /// </summary>
    public interface IState
    {
        void OnEnter();
        void OnExit();
        void OnUpdate();
    }
}
