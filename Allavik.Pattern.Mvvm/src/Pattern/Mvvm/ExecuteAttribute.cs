using System;
using System.Diagnostics.CodeAnalysis;

namespace Allavik.Pattern.Mvvm {
    /// <summary>
    /// ViewModel에 포함된 멤버 메서드 중 비동기 동작으로 설정해야 하는 메서드에 명시적으로 선언해야 하는 속성입니다.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    [SuppressMessage("Microsoft.Design", "CA1019:DefineAccessorsForAttributeArguments", Justification = "특성(Attribute)에 대한 구성은 Fluent 방식을 지향합니다.")]
    public sealed class ExecuteAttribute : Attribute {
        #region Property

        /// <summary>
        /// 해당 메서드와 연결되는 명령의 이름을 가져오거나 설정합니다.
        /// </summary>
        public string CommandName { get; set; }

        /// <summary>
        /// 해당 메서드에 대한 비동기 응용에 대한 모드를 가져오거나 설정합니다.
        /// </summary>
        public AsyncMode AsyncMode { get; set; }


        #endregion
    }
}
