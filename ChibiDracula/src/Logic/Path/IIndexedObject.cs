namespace ChibiDracula.Logic.Path
{
	/// <summary>
	/// Simple interface that provides an index.
	/// </summary>
    public interface IIndexedObject
    {
		/// <summary>
		/// Gets or sets the index.
		/// </summary>
		/// <value>The index.</value>
		int Index { get; set; }
    }
}
