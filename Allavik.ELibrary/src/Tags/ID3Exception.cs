/*
 * An exception that records the ID of the frame involved and a severity level; the two-argument
 * constructor uses an empty frame ID, and both values are fixed at construction.
 */
using System;

namespace Tags
{
	public class ID3Exception : Exception
	{
		private string _FrameID;
		private ExceptionLevels _Level;
		
		public ID3Exception (string message, string FrameID, ExceptionLevels ExceptionLevel) : base(message)
		{
			_FrameID		= FrameID;
			_Level			= ExceptionLevel;
		}

		public ID3Exception (string message, ExceptionLevels ExceptionLevel) : this(message, "", ExceptionLevel)
		{
		}

		public string FrameID
		{
			get{return _FrameID;}
		}

		public ExceptionLevels Level
		{
			get{return _Level;}
		}
	}
}
