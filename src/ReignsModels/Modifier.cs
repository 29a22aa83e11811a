namespace ReignsModels
{
    /// <summary>
    /// How strongly an answer moves one faction; NEUTRAL is the default, so slots the JSON leaves
    /// out change nothing.
    /// </summary>
    public enum Modifier
    {
        LOWEST = -2,
        LOW = -1,
        NEUTRAL = 0,
        MORE = 1,
        MOST = 2
    }
}
