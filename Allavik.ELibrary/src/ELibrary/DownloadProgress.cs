/*
 * Holds one snapshot of a download's state, built through the static factories, each of which sets
 * a status and only the size, received count or description that status uses. Display properties
 * turn these into text. Byte counts share one unit, picked lazily from the total. Ratio and
 * percentage are empty unless a nonzero total is known. Equality compares status, size and
 * received count.
 */
using System;
using Allavik.Properties;

namespace Allavik.ELibrary
{
	public struct DownloadProgress : IEquatable<DownloadProgress>
	{
		public static DownloadProgress Preparing = new DownloadProgress () {
			Process = DownloadProgressStatus.Preparing,
			Size = null,
			Received = null,
		};

		/// <summary>
		/// Size is null when the total length is unknown, which leaves Ratio and Percentage null.
		/// </summary>
		public static DownloadProgress Downloading (long? size, long received)
		{
			return new DownloadProgress () {
				Process = DownloadProgressStatus.Downloading,
				Size = size,
				Received = received,
			};
		}
		public static DownloadProgress Processing (string desc)
		{
			return new DownloadProgress () {
				Process = DownloadProgressStatus.Processing,
				ProcessDescription = desc,
			};
		}
		public static DownloadProgress Failed (string message)
		{
			return new DownloadProgress () {
				Process = DownloadProgressStatus.Failed,
				ProcessDescription = message,
			};
		}
		public static DownloadProgress DeviceNotFound ()
		{
			return new DownloadProgress () {
				Process = DownloadProgressStatus.DeviceNotFound,
			};
		}
		/// <summary>
		/// Size stays null here, so the display unit is picked from Received and no ratio or
		/// percentage is shown.
		/// </summary>
		public static DownloadProgress Completed (long received)
		{
			return new DownloadProgress () {
				Process = DownloadProgressStatus.Completed,
				Size = null,
				Received = received,
			};
		}

		public static DownloadProgress Cancelled (long? size, long? received)
		{
			return new DownloadProgress () {
				Process = DownloadProgressStatus.Cancelled,
				Size = size,
				Received = received,
			};
		}

		public DownloadProgressStatus Process { get; private set; }
		public long? Size { get; private set; }
		public long? Received { get; private set; }
		public string ProcessDescription { get; private set; }

		const long kbyte = 1024L;
		const long mbyte = 1048576L;
		const long gbyte = 1073741824L;
		const long tbyte = 1099511627776L;
		/// <summary>
		/// Cached on first use of Formatter, so size and received text are formatted in the same
		/// unit.
		/// </summary>
		Func<long, string> formatter;

		/// <summary>
		/// The unit comes from Size, or from Received when Size is null, and each test is strict.
		/// For example, Size 5,000,000 exceeds mbyte (1,048,576), so Size shows "4.8 MB" and
		/// Received 1,048,576 shows "1.0 MB", while exactly 1024 bytes shows "1024 B".
		/// </summary>
		Func<long, string> Formatter
		{
			get {
				if (formatter == null) {
					long max;
					if (Size == null && Received == null) {
						formatter = n => string.Empty;
					} else {
						max = Size == null ? Received.Value : Size.Value;
						if (max > tbyte) {
							formatter = n => string.Format ("{0:0.0} TB", n * 1.0 / tbyte);
						} else if (max > gbyte) {
							formatter = n => string.Format ("{0:0.0} GB", n * 1.0 / gbyte);
						} else if (max > mbyte) {
							formatter = n => string.Format ("{0:0.0} MB", n * 1.0 / mbyte);
						} else if (max > kbyte) {
							formatter = n => string.Format ("{0:0.0} KB", n * 1.0 / kbyte);
						} else {
							formatter = n => string.Format ("{0} B", n);
						}
					}
				}
				return formatter;
			}
		}

		/// <summary>
		/// A zero Size gives null rather than dividing by zero. A null Received with a known Size
		/// also yields null, through lifted nullable arithmetic.
		/// </summary>
		public double? Ratio {
			get {
				return (Size != null && Size != 0) ? ((1.0 * Received) / Size) : null;
			}
		}

		public double? Percentage {
			get {
				return (Size != null && Size != 0) ? ((100.0 * Received) / Size) : null;
			}
		}

		/// <summary>
		/// Processing, Failed and DeviceNotFound have no resource string and show their enum name.
		/// ProcessDescription is not used here.
		/// </summary>
		public string ProcessDisplayText {
			get {
				switch (Process) {
				case DownloadProgressStatus.Preparing:
					return Resources.DownloadProcessPrepare;
				case DownloadProgressStatus.Downloading:
					return Resources.DownloadProcessDownload;
				case DownloadProgressStatus.Completed:
					return Resources.DownloadProcessComplete;
				case DownloadProgressStatus.Cancelled:
					return Resources.DownloadProcessCancel;
				default:
					return Process.ToString ();
				}
			}
		}

		public string SizeDisplayText {
			get {
				if (Size == null) {
					return string.Empty;
				} else {
					return Formatter.Invoke (Size.Value);
				}
			}
		}

		public string ReceivedDisplayText {
			get {
				if (Received == null) {
					return string.Empty;
				} else {
					return Formatter.Invoke (Received.Value);
				}
			}
		}

		/// <summary>
		/// For example, Received 1,048,576 of Size 5,000,000 gives 0.2097…, shown as "0.21".
		/// </summary>
		public string RatioDisplayText {
			get {
				if (Ratio == null) {
					return string.Empty;
				} else {
					return string.Format ("{0:0.00}", Ratio);
				}
			}
		}

		public string PercentageDisplayText {
			get {
				if (Percentage == null) {
					return string.Empty;
				} else {
					return string.Format ("{0:0.0}%", Percentage);
				}
			}
		}

		/// <summary>
		/// ProcessDescription is not compared, so two Failed values with different messages are
		/// equal.
		/// </summary>
		public bool Equals (DownloadProgress other)
		{
			return Process == other.Process &&
				Size == other.Size &&
				Received == other.Received;
		}

		public override bool Equals (object obj)
		{
			if (!(obj is DownloadProgress))
				return false;
			return Equals ((DownloadProgress)obj);
		}

		/// <summary>
		/// Combines exactly the fields Equals compares, so equal values hash alike.
		/// </summary>
		public override int GetHashCode ()
		{
			return
				Process.GetHashCode () ^
				Size.GetHashCode () ^ Received.GetHashCode ();
		}

		public static bool operator == (DownloadProgress a, DownloadProgress b)
		{
			return a.Equals (b);
		}

		public static bool operator != (DownloadProgress a, DownloadProgress b)
		{
			return !a.Equals (b);
		}

		static string GetSizeDisplayText(long size)
		{
			return string.Format("{0}B", size);
		}
	}
}
