namespace BigHead
{
    /// <summary>
    /// Anything an EntityGroup holds, keyed by an int id.
    /// </summary>
    public interface IEntity
    {
    }

    /// <summary>
    /// Entity group ids; EntityGroup names a group after its id.
    /// </summary>
    public enum EntityGroupType
    {
    }
}
