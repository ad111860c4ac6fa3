namespace Allavik.Pattern.Mvvm.ApplicationServices {
	/// <summary>
	/// Windows 파일 저장 대화 상자를 나타냅니다.
	/// </summary>
	public interface ISaveFileDialog : IFileDialog {
		/// <summary>
		/// 선택한 파일을 만들지 여부를 결정합니다.
		/// </summary>
		bool CreatePrompt {
			// When set, the user is asked before a file that does not exist is created.
			get;
			set;
		}

		/// <summary>
		/// 대화 상자에 기존 파일 이름(이 경우 확인 메시지 표시)이 입력된 경우 파일 대화 상자에서 경고 표시 여부를 결정합니다.
		/// </summary>
		bool OverwritePrompt {
			// The mock save dialog sets this to true by default.
			get;
			set;
		}
	}
}
