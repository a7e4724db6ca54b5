namespace ChibiDracula.Logic.Path
{
	/// <summary>
	/// Generic interface for any node we can use to pathfinding.
	/// </summary>
	/// <typeparam name="TUserContext">The object what we will use for IsWalkable evaluation </typeparam>
    public interface IPathNode<TUserContext>
    {
		/// <summary>
		/// Determines whether this instance is walkable for the specified inContext argument.
		/// </summary>
		/// <returns><c>true</c> if this instance is walkable; otherwise, <c>false</c>.</returns>
		/// <param name="inContext">Walkable will evaluate based on this argument.</param>
		bool IsWalkable(TUserContext inContext);
    }
}
