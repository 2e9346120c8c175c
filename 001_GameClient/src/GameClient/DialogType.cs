namespace GameClient
{
    /// <summary>
    /// Priority group of a dialog in the dialog queue (DialogQueueModule.Sort shows GrowUp, then
    /// First, Second and Guide). The hot-fix part names two groups differently: Normal is First
    /// and House is Second.
    /// </summary>
    public enum DialogType
    {
        None = 0,
        GrowUp = 1,
        First = 2,
        Second = 3,
        Guide = 4,
        Normal = First,
        House = Second,
    }
}
