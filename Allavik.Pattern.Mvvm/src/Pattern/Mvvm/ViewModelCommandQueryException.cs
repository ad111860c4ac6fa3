using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;

namespace Allavik.Pattern.Mvvm {
	/// <summary>
	///     ViewModelCommand 질의에 대한 실행 오류 예외입니다.
	/// </summary>
	[Serializable]
	public class ViewModelCommandQueryException : AggregateException {
		#region Constant

		/// <summary>
		/// These keys must match the ones read in the serialization constructor. The values are
		/// separate from the ones in ViewModelCommandException.
		/// </summary>
		const string viewModelNameName = "ViewModelName";
		const string commandNameName = "CommandNameName";
		const string commandIdName = "CommandIdName";
		const string commandQueryIdName = "CommandQueryIdName";

		#endregion

		#region Field

		string viewModelName;
		string commandName;

		/// <summary>
		/// -1 marks an identifier that was not supplied; the context constructor or deserialization
		/// replaces it.
		/// </summary>
		int commandId = -1;
		long commandQueryId = -1;

		#endregion

		#region Constructor

		/// <summary>
		///     <see cref="ViewModelCommandQueryException" /> 클래스의 새 인스턴스를 초기화합니다.
		/// </summary>
		public ViewModelCommandQueryException() {
		}

		/// <summary>
		///     명령 질의 오류에 대한 예외 메시지를 만듭니다.
		/// </summary>
		/// <param name="context">
		///     명령 질의 문맥입니다.
		/// </param>
		/// <param name="parameter">
		/// 매개 변수입니다.
		/// </param>
		/// <returns>
		/// 예외 메시지입니다.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		///     <paramref name="context" />이(가) <c>null</c>입니다.
		/// </exception>
		static string GetMessage(CommandQueryContext context, object parameter) {
			// The check comes first because the format call reads through
			// context.Command.ViewModel.
			if(context == null) throw Error.ArgumentNull("context");

			// The argument order sets the CommandQueryError placeholders {0} to {4}: view model
			// name, command name, command id, query id, then parameter.
			return string.Format(Properties.Resources.CommandQueryError, context.Command.ViewModel.Name, context.Command.Name, context.Command.Id, context.CommandQueryId, parameter);
		}

		/// <summary>
		///     명령 문맥으로 <see cref="ViewModelCommandQueryException" /> 클래스의 새 인스턴스를 초기화합니다.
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
		internal ViewModelCommandQueryException(CommandQueryContext context, object parameter, Exception innerException)
			: base(GetMessage(context, parameter), innerException) {
			viewModelName = context.Command.ViewModel.Name;
			commandName = context.Command.Name;
			commandId = context.Command.Id;
			commandQueryId = context.CommandQueryId;
		}

		/// <summary>
		///     <see cref="ViewModelCommandQueryException" /> 클래스의 새 인스턴스를 초기화합니다.
		/// </summary>
		/// <param name="message">
		///     예외 메시지입니다.
		/// </param>
		public ViewModelCommandQueryException(string message)
			: base(message) { }

		/// <summary>
		///     <see cref="ViewModelCommandQueryException" /> 클래스의 새 인스턴스를 초기화합니다.
		/// </summary>
		/// <param name="message">
		///     예외 메시지입니다.
		/// </param>
		/// <param name="innerException">
		///     내부 예외입니다.
		/// </param>
		public ViewModelCommandQueryException(string message, Exception innerException)
			: base(message, innerException) { }

		/// <summary>
		///     직렬화하여 <see cref="ViewModelCommandQueryException" /> 클래스의 새 인스턴스를 초기화합니다.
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
		protected ViewModelCommandQueryException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
			// Each value is read with the same key and the same width it was written with: Int32
			// for the command id and Int64 for the query id.
			viewModelName = info.GetString(viewModelNameName);
			commandName = info.GetString(commandNameName);
			commandId = info.GetInt32(commandIdName);
			commandQueryId = info.GetInt64(commandQueryIdName);
		}

		/// <summary>
		///     직렬화 정보 <see cref="SerializationInfo" />와 관련된 <see cref="ViewModelCommandQueryException" />
		///     에 <see cref="ViewModelCommandQueryException" /> 인스턴스에 대한 개체 데이터를 설정합니다.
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
			// The base state is written before the extra fields so the inner exceptions and
			// message round trip as well.
			base.GetObjectData(info, context);
			info.AddValue(viewModelNameName, viewModelName);
			info.AddValue(commandNameName, commandName);
			info.AddValue(commandIdName, commandId);
			info.AddValue(commandQueryIdName, commandQueryId);
		}

		#endregion

		#region Property

		/// <summary>
		/// This is null unless built from a query context or restored from serialized data.
		/// </summary>
		public string ViewModelName {
			get { return viewModelName; }
		}

		public string CommandName {
			get { return commandName; }
		}

		/// <summary>
		/// This is -1 unless built from a query context or restored from serialized data.
		/// </summary>
		public int CommandId {
			get { return commandId; }
		}

		/// <summary>
		///     명령 조회 식별자를 가져옵니다.
		/// </summary>
		/// <value>
		///     명령 조회 식별자입니다.
		/// </value>
		public long CommandQueryId {
			get { return commandQueryId; }
		}

		#endregion
	}
}
