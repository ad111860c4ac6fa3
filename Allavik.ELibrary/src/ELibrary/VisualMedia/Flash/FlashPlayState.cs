namespace Allavik.ELibrary.VisualMedia.Flash
{
	/// <summary>
	/// The play state of the Flash player; Undefined is first, so it is the default value.
	/// </summary>
	public enum FlashPlayState
	{
		Undefined
		, Stopped
		, Paused
		, Playing
	}
}
