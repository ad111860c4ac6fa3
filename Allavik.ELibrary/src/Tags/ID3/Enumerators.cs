/*
 * ID3 options: filter modes, versions, text encodings, timestamp units and a step direction.
 */
namespace Tags.ID3
{
	using System;

	public enum FilterTypes
	{
		 NoFilter
		,LoadFiltersOnly
		,NotLoadFilters
	}

	/// <summary>
	/// Masks in a 16-bit frame flag field: the first three in the high byte, the last three in the
	/// low byte.
	/// </summary>
	[Flags]
	public enum FrameFlags
	{
		TagAlterPreservation	= 0x8000
		,FileAlterPreservation	= 0x4000
		,ReadOnly				= 0x2000
		,Compression			= 0x80
		,Encryption				= 0x40
		,GroupingIdentity		= 0x20
	}

	public enum ID3Versions
	{
		 ID3v1
		,ID3v2
	}

	[Flags]
	public enum ID3v2HeaderFlags
	{
		Unsynchronisation		= 0x80
		,ExtendedHeader			= 0x40
		,Experimental			= 0x20
	}

	public enum IncrementDecrement
	{
		 Dcrement
		,Increment
	}

	public enum TextEncodings
	{
		Ascii
		,UTF_16
		,UTF_16BE
		,UTF8
	}

	public enum TimeStamps
	{
		MpegFrame			= 0x1 
		,Milliseconds
	}
}
