/*
 * Holds a typed list of exceptions backed by CollectionBase's inner list, plus an exception that
 * carries a GUID string and an ExceptionLevels value alongside its message; both values are
 * read-only after construction.
 */
using System;

namespace Tags
{
	public class ExceptionCollection : System.Collections.CollectionBase
	{
		public ExceptionCollection ()
		{
		}

		public void Add (Exception item)
		{
			this.InnerList.Add (item);
		}

		public Exception[] ToArray()
		{
			return (Exception[])InnerList.ToArray (typeof(Exception));
		}
	}

	public class ASFException : Exception
	{
		private string _GUID;
		private ExceptionLevels _Level;
		
		public ASFException (string message, string GUID, ExceptionLevels Level)
			: base(message)
		{
			this._GUID = GUID;
			_Level = Level;
		}

		public ExceptionLevels Level
		{
			get{return _Level;}
		}

		public string GUID
		{
			get{return this._GUID;}
		}
	}
}
