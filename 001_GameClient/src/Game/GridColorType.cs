namespace Game
{
    /// <summary>
    /// Board cell colours: a light and a deep shade per part of the board (green, yellow, blue and
    /// the 2025 green), their black (masked) forms, and the locked green.
    /// </summary>
    public enum GridColorType
    {
        LockGreen = 0,
        GrassGreen,
        DeepGrassGreen,
        BlackGrassGreen,
        BlackDeepGrassGreen,
        GrassYellow,
        DeepGrassYellow,
        BlackGrassYellow,
        BlackDeepGrassYellow,
        GrassBlue,
        DeepGrassBlue,
        BlackGrassBlue,
        BlackDeepGrassBlue,
        GrassGreen2025,
        DeepGrassGreen2025,
        BlackGrassGreen2025,
        BlackDeepGrassGreen2025,
    }
}
