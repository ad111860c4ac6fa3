/*
 * Contract for a media item that reports its Duration as a TimeSpan.
 */
namespace Allavik.ELibrary.WindowsMedia
{
	using System;

	public interface IMediaItem
	{
		TimeSpan Duration { get; }
	}
}
