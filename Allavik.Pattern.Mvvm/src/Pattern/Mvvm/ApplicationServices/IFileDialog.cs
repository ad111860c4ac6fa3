using System.Collections.Generic;

namespace Allavik.Pattern.Mvvm.ApplicationServices {
	/// <summary>
	/// Windows 파일 대화 상자를 나타냅니다.
	/// </summary>
	public interface IFileDialog {
		/// <summary>
		/// 파일 대화 상자가 파일 이름에 확장자를 자동으로 추가하는지 여부를 나타내는 값을 가져오거나 설정합니다.
		/// </summary>
		bool AddExtension {
			get;
			set;
		}

		/// <summary>
		/// 파일 대화 상자에서 기존 파일 이름만 반환할지 여부를 나타내는 값을 가져오거나 설정합니다.
		/// </summary>
		bool CheckFileExists {
			get;
			set;
		}

		/// <summary>
		/// 파일 대화 상자에 존재하지 않는 경로가 지정되면 경고가 표시되는지 여부를 나타내는 값을 가져오거나 설정합니다.
		/// </summary>
		bool CheckPathExists {
			get;
			set;
		}

		/// <summary>
		/// 파일 대화 상자에 나타나는 파일 형식 목록을 결정할 때 사용되는 확장을 가져오거나 설정합니다.
		/// </summary>
		string DefaultExt {
			get;
			set;
		}

		/// <summary>
		/// 파일 대화 상자가 바로 가기 파일의 파일 이름을 반환할지 아니면 바로 가기 파일에서 연결된 파일의 파일 이름을 반환할지 여부를 나타내는 값을 가져오거나 설정합니다.
		/// </summary>
		bool DereferenceLinks {
			get;
			set;
		}

		/// <summary>
		/// 대화 상자를 통해 선택되는 파일의 파일 이름을 가져오거나 설정합니다.
		/// </summary>
		string FileName {
			get;
			set;
		}
		/// <summary>
		/// 대화 상자를 통해 선택되는 파일의 파일 이름을 가져옵니다.
		/// </summary>
		IEnumerable<string> FileNames {
			// FileNames covers multiple selection; an implementation may return a single entry
			// even when nothing was chosen.
			get;
		}

		/// <summary>
		/// 대화 상자에 있는 옵션들을 지정합니다(예: "Text files(*.txt)|*.txt|All files(*.*)|*.*"). 자세한 내용은 <see cref="Microsoft.Win32.FileDialog.Filter"/> 속성을 참조하세요.
		/// </summary>
		string Filter {
			// The filter uses "label|pattern" pairs joined by "|", so it must have an even number
			// of parts.
			get;
			set;
		}

		/// <summary>
		/// 현재 선택된 파일 필터의 인덱스를 가져오거나 설정합니다.
		/// </summary>
		int FilterIndex {
			// This selects an entry in Filter, counted by label and pattern pairs.
			get;
			set;
		}

		/// <summary>
		/// 파일 대화 상자에서 초기 디렉터리를 가져오거나 설정합니다.
		/// </summary>
		string InitialDirectory {
			get;
			set;
		}

		/// <summary>
		/// 화면에 표시되지 않도록 선택된 파일의 파일 이름을 가져옵니다.
		/// </summary>
		string SafeFileName {
			// This is the name without its directory part, unlike FileName.
			get;
		}

		/// <summary>
		/// 화면에 표시되지 않도록 선택된 파일의 파일 이름을 가져옵니다.
		/// </summary>
		IEnumerable<string> SafeFileNames {
			get;
		}

		/// <summary>
		/// 대화 상자의 제목을 가져오거나 설정합니다.
		/// </summary>
		string Title {
			get;
			set;
		}

		/// <summary>
		/// 잘못된 파일 이름과 경로 이름을 허용할지 여부를 나타내는 값을 가져오거나 설정합니다.
		/// </summary>
		bool ValidateNames {
			get;
			set;
		}

		/// <summary>
		/// 파일 대화 상자를 표시합니다.
		/// </summary>
		/// <returns>대화 상자의 결과입니다.</returns>
		bool? Show();
	}
}
