using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;

namespace Allavik.Pattern.Mvvm {
	/// <summary>
	///     ViewModelCommand 실행 오류에 대한 예외입니다.
	/// </summary>
	[Serializable]
	public class ViewModelCommandException : AggregateException {
		#region Constant

		/// <summary>
		/// These key strings name the entries written by GetObjectData and read back by the
		/// serialization constructor, so changing any value makes data serialized under the old key
		/// unreadable.
		/// </summary>
		const string viewModelNameName = "ViewModelName";
		const string commandNameName = "CommandNameName";
		const string commandIdName = "CommandIdName";
		const string executionIdName = "ExecutionIdName";

		#endregion

		#region Field

		string viewModelName;
		string commandName;
		/// <summary>
		/// -1 is kept when no identifier was supplied, which lets a reader tell an unset identifier
		/// from a real one.
		/// </summary>
		int commandId = -1;
		long executionId = -1;

		#endregion

		#region Constructor

		/// <summary>
		///     <see cref="ViewModelCommandException" /> 클래스의 새 인스턴스를 초기화합니다.
		/// </summary>
		public ViewModelCommandException() {
		}

		/// <summary>
		///     명령 실행 오류에 대한 예외 메시지를 만듭니다.
		/// </summary>
		/// <param name="context">
		///     명령 문맥입니다.
		/// </param>
		/// <param name="parameter">
		///     매개 변수입니다.
		/// </param>
		/// <returns>
		///     예외 메시지입니다.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		///     <paramref name="context" />이(가) <c>null</c>입니다.
		/// </exception>
		static string GetMessage(CommandContext context, object parameter) {
			// The check comes first because every later argument is read through context.Command.
			if(context == null) throw Error.ArgumentNull("context");
			// The order of the arguments sets the placeholder indices {0} to {4} in the
			// CommandExecuteError resource: view model name, command name, command id, execution
			// id, then parameter.
			return string.Format(Properties.Resources.CommandExecuteError, context.Command.ViewModel.Name, context.Command.Name, context.Command.Id, context.ExecutionId, parameter);
		}

		/// <summary>
		///     명령 문맥으로 <see cref="ViewModelCommandException" /> 클래스의 새 인스턴스를 초기화합니다.
		/// </summary>
		/// <param name="context">
		///     명령 문맥입니다.
		/// </param>
		/// <param name="parameter">
		///     매개 변수입니다.
		/// </param>
		/// <param name="innerException">
		///     내부 예외입니다.
		/// </param>
		internal ViewModelCommandException(CommandContext context, object parameter, Exception innerException)
			: base(GetMessage(context, parameter), innerException) {
			viewModelName = context.Command.ViewModel.Name;
			commandName = context.Command.Name;
			commandId = context.Command.Id;
			executionId = context.ExecutionId;
		}

		/// <summary>
		///     <see cref="ViewModelCommandException" /> 클래스의 새 인스턴스를 초기화합니다.
		/// </summary>
		/// <param name="message">
		///     예외 메시지입니다.
		/// </param>
		public ViewModelCommandException(string message) : base(message) { }

		/// <summary>
		///     <see cref="ViewModelCommandException" /> 클래스의 새 인스턴스를 초기화합니다.
		/// </summary>
		/// <param name="message">
		///     예외 메시지입니다.
		/// </param>
		/// <param name="innerException">
		///     내부 예외입니다.
		/// </param>
		public ViewModelCommandException(string message, Exception innerException)
			: base(message, innerException) { }

		/// <summary>
		///     직렬화하여 <see cref="ViewModelCommandException" /> 클래스의 새 인스턴스를 초기화합니다.
		/// </summary>
		/// <param name="info">
		///     개체를 비직렬화하는 데 필요한 데이터가 들어 있는 <see cref="SerializationInfo" />입니다.
		/// </param>
		/// <param name="context">
		///     원본이나 대상에 대한 컨텍스트 정보를 포함하는 <see cref="StreamingContext" />입니다.
		/// </param>
		/// <exception cref="ArgumentNullException">
		///     <paramref name="info" />이(가) <c>null</c>입니다.
		/// </exception>
		/// <exception cref="SerializationException">
		///     className이 <c>null</c>이거나 <see cref="Exception.HResult" />이(가)
		///     0입니다.
		///     <para>
		///         -또는-
		///     </para>
		///     <para>
		///         className을 찾을 수 없거나, 유형의 기존 버전을 로드할 수 없습니다.
		///     </para>
		/// </exception>
		protected ViewModelCommandException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
			// The values are read with the same keys and types they were written with; reading
			// commandId with GetInt64 or executionId with GetInt32 would break the round trip.
			viewModelName = info.GetString(viewModelNameName);
			commandName = info.GetString(commandNameName);
			commandId = info.GetInt32(commandIdName);
			executionId = info.GetInt64(executionIdName);
		}

		/// <summary>
		///     직렬화 정보 <see cref="SerializationInfo" />와 관련된 <see cref="ViewModelCommandException" />
		///     에 <see cref="ViewModelCommandException" /> 인스턴스에 대한 개체 데이터를 설정합니다.
		/// </summary>
		/// <param name="info">
		///     개체를 직렬화하거나 비직렬화하는 데 필요한 데이터가
		///     들어 있는 <see cref="SerializationInfo" />입니다.
		/// </param>
		/// <param name="context">
		///     원본이나 대상에 대한 컨텍스트 정보를 포함하는 <see cref="StreamingContext" />입니다.
		/// </param>
		/// <exception cref="ArgumentNullException">
		///     <paramref name="info" />이(가) <c>null</c>입니다.
		/// </exception>
		/// <exception cref="SecurityException">
		///     호출자에게 필요한 권한이 없습니다.<br /> <strong>관련 권한:</strong>
		///     <see cref="SecurityPermission" />을(를) 보호된 수준에서 처리하기 위해
		///     <see cref="SecurityPermission" />
		/// </exception>
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			// The base data is written first so the AggregateException state, including inner
			// exceptions, survives the round trip along with the four extra values.
			base.GetObjectData(info, context);
			info.AddValue(viewModelNameName, viewModelName);
			info.AddValue(commandNameName, commandName);
			info.AddValue(commandIdName, commandId);
			info.AddValue(executionIdName, executionId);
		}

		#endregion

		#region Property

		/// <summary>
		/// This is null unless the instance was built from a command context or by deserialization
		/// from data that held a name.
		/// </summary>
		public string ViewModelName {
			get { return viewModelName; }
		}

		public string CommandName {
			get { return commandName; }
		}

		/// <summary>
		/// This is -1 unless the instance was built from a command context or restored from
		/// serialized data.
		/// </summary>
		public int CommandId {
			get { return commandId; }
		}

		/// <summary>
		/// 명령 실행 식별자를 가져옵니다.
		/// </summary>
		/// <value>
		///     명령 실행 식별자입니다.
		/// </value>
		public long ExecutionId {
			get { return executionId; }
		}

		#endregion
	}
}
