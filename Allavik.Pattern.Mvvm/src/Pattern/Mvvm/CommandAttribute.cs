using System;

namespace Allavik.Pattern.Mvvm {
	/// <summary>
	/// <see cref="System.Windows.Input.ICommand"/> 속성이 담을 명령의 이름을 지정합니다.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public sealed class CommandAttribute : Attribute {
		/// <summary>
		/// 명령 이름을 가져오거나 설정합니다.
		/// </summary>
		public string CommandName { get; set; }
	}
}
