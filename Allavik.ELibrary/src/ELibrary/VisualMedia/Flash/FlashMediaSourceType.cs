/*
 * Flash media source kinds: nothing loaded yet, a byte array or a Uri.
 */
namespace Allavik.ELibrary.VisualMedia.Flash
{
	using System;
	using System.Diagnostics.CodeAnalysis;

	public enum FlashMediaSourceType
	{
		Unloaded
		, ByteArray
		, Uri
	}
}
