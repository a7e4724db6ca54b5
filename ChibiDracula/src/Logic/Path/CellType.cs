namespace ChibiDracula.Logic.Path
{
    /// <summary>
    /// Type of the grid cell.
    /// </summary>
    public enum CellType : int
    {
        Blocked = 0,
        Viewable = 1,
        Walkable = 2
    }
}
