namespace Allavik.ELibrary
{
	/// <summary>
	/// Event ids of the application's trace records.
	/// </summary>
	public enum ELibraryTraceId
	{
		/// <summary>
		/// An exception was caught and traced.
		/// </summary>
		Exception = 1,
	}
}
