namespace LanvaTo
{
    /// <summary>
    /// The editions, as CommonData.AppMode holds them.
    /// </summary>
    public enum ProjectTypes
    {
        Sudoku = 0,
        iClass = 1
    }
}
