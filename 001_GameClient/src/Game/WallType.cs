namespace Game
{
    /// <summary>
    /// Kind of a home wall. The number is the one the trim table's WallType column lists for the
    /// walls a trim may go on: 0 floor, 1 front (left) wall, 2 right wall, 3 table top.
    /// </summary>
    public enum WallType
    {
        Floor = 0,
        WallFront = 1,
        WallRight = 2,
        Table = 3,
        Wall = 4,
    }

    /// <summary>
    /// Collision layers of the home grid; the number is the row of HomeManager.HomeCollisionMatrix
    /// (Ground, Edge, Decoration, OutBuilding) and the bit a layer sets in a cell.
    /// </summary>
    public enum HomeCollisionLayer
    {
        TrimDefault = 0,
        DecorateWall = 1,
        Decorate = 2,
        TrimTable = 3,
    }

    /// <summary>
    /// Animation a decoration position plays when its decoration changes.
    /// </summary>
    public enum DecoratePosAnimType
    {
        None = 0,
        Brush = 1,
    }

    /// <summary>
    /// Score kinds a decoration shines for in the design contest.
    /// </summary>
    public enum ShineType
    {
        Base = 0,
        Style = 1,
        Special = 2,
        Prosperity = 3,
    }
}
