namespace LanvaTo.Controls.NineListView
{
    /// <summary>
    /// Layout of the tiles of one level in the nine grid: where the row that is not full goes.
    /// </summary>
    public enum NineType
    {
        // The short row is the last one.
        NINE_SPLIT_BOTTOM_SINGLE = 0,
        // The short row is the first one.
        NINE_SPLIT_TOP_SINGLE = 1
    }
}
