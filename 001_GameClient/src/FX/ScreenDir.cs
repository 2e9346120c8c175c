namespace FX
{
    /// <summary>
    /// Quarter of the screen a point lies in.
    /// </summary>
    public enum ScreenDir
    {
        upperLeft,
        upperRight,
        lowerLeft,
        lowerRight,
    }
}
