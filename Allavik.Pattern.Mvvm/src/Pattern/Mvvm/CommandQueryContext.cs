namespace Allavik.Pattern.Mvvm {
	/// <summary>
	///     명령 질의 문맥에 대한 정보를 제공합니다.
	/// </summary>
	public class CommandQueryContext {
		#region Field

		ViewModelCommand command;
		long commandQueryId;

		#endregion

		#region Constructor

		/// <summary>
		///     <see cref="CommandQueryContext" /> 클래스의 새 인스턴스를 초기화합니다.
		/// </summary>
		/// <param name="command">
		///     명령입니다.
		/// </param>
		/// <param name="commandQueryId">
		///     조회 식별자입니다.
		/// </param>
		internal CommandQueryContext(ViewModelCommand command, long commandQueryId) {
			// Command is never null after construction, so callers can dereference context.Command
			// without a check.
			if(command == null) throw Error.ArgumentNull("command");
			this.command = command;
			// The identifier is stored as given; no range or uniqueness is checked here.
			this.commandQueryId = commandQueryId;
		}

		#endregion

		#region Property

		/// <summary>
		///     명령을 가져옵니다.
		/// </summary>
		/// <value>
		///     <see cref="ViewModelCommand" />
		/// </value>
		public ViewModelCommand Command {
			get { return command; }
		}

		/// <summary>
		///     명령 조회 식별자를 가져옵니다.
		/// </summary>
		/// <value>
		///     조회 식별자입니다.
		/// </value>
		/// <remarks>
		///     <para>
		///         명령 조회 식별자는 명령을 조회하는 식별자입니다.<br /> 대부분의 경우 이 식별자를 사용하는 일은 드물며, 명령이 중복 실행되는 경우만 방지하기 때문에 명령 조회 식별자라는
		///         명칭은 어울리지 않습니다.
		///     </para>
		/// </remarks>
		public long CommandQueryId {
			get { return commandQueryId; }
		}

		#endregion
	}
}
