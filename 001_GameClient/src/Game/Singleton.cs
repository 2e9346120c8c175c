namespace Game
{
    /// <summary>
    /// The same singleton reached as Game.Singleton&lt;T&gt;. Statics live in the global base, so both
    /// names share one instance per T.
    /// </summary>
    public class Singleton<T> : global::Singleton<T> where T : global::Singleton<T>
    {
    }
}
