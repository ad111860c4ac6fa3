namespace Allavik.Pattern.Mvvm.ApplicationServices {
	/// <summary>
	/// Windows 파일 열기 대화 상자를 나타냅니다.
	/// </summary>
	public interface IOpenFileDialog : IFileDialog {
		/// <summary>
		/// 여러 파일을 선택할 수 있는지 여부를 나타내는 값을 가져오거나 설정합니다.
		/// </summary>
		bool AllowMultipleSelection {
			// When this is false, FileNames is expected to hold at most one entry.
			get;
			set;
		}

		/// <summary>
		/// 읽기 전용 파일을 선택할 수 있는지 여부를 나타내는 값을 가져오거나 설정합니다. (읽기 전용 파일 허용). 
		/// </summary>
		bool ReadOnlyChecked {
			// This only has an effect when ShowReadOnly shows the box.
			get;
			set;
		}

		/// <summary>
		/// 읽기 전용 상자가 표시되는지 여부를 나타내는 값을 가져오거나 설정합니다.
		/// </summary>
		bool ShowReadOnly {
			get;
			set;
		}
	}
}
