namespace Allavik.ELibrary.WindowsMedia
{
	/// <summary>
	/// The play state of the media player. The values follow the player's own numbering, because
	/// MediaPlayer casts the state number of the player's event straight to this type.
	/// </summary>
	public enum PlayState
	{
		Undefined = 0
		, Stopped = 1
		, Paused = 2
		, Playing = 3
		, ScanForward = 4
		, ScanReverse = 5
		, Buffering = 6
		, Waiting = 7
		, MediaEnded = 8
		, Transitioning = 9
		, Ready = 10
		, Reconnecting = 11
	}
}
