using System;
using System.Runtime.Serialization;
using System.Threading;

namespace Allavik.Pattern.Mvvm {
	/// <summary>
	/// Represents idle.
	/// This class cannot be inherited.
	/// </summary>
	[Serializable]
	public sealed class IdleProgressMonitor : IProgressMonitor, ISerializable {
		/// <summary>
		/// Single shared instance; the private constructor keeps it the only one.
		/// </summary>
		private static readonly IdleProgressMonitor instance = new IdleProgressMonitor();

		/// <summary>
		/// Gets instance for <see cref="IdleProgressMonitor"/>.
		/// </summary>
		public static IdleProgressMonitor Instance {
			get { return instance; }
		}

		private IdleProgressMonitor() {

		}

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
			if (info == null) {
				throw Error.ArgumentNull("info");
			}
			// Serializes as the helper type, which resolves back to Instance on deserialization,
			// so the singleton survives a round trip.
			info.SetType(typeof(SerializationHelper));
		}

		#region IProgressMonitor

		/// <inheritdoc/>
		public object Header { get; set; }

		/// <inheritdoc/>
		public CancellationToken CancellationToken {
			// Never cancelled, and Report discards values, so work given this monitor runs to
			// completion unobserved.
			get { return CancellationToken.None; }
		}

		/// <inheritdoc/>
		public void Report(object value) {

		}
		#endregion

		/// <summary>
		/// This class cannot be inherited.
		/// </summary>
		[Serializable]
		public sealed class SerializationHelper : IObjectReference {
			object IObjectReference.GetRealObject(StreamingContext context) {
				return Instance;
			}
		}
	}
}
