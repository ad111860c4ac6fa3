using System;
using System.Runtime.Serialization;

namespace Allavik.Pattern.Mvvm {
	/// <summary>
	///     읽기 전용 인스턴스 속성에 대한 예외입니다.
	/// </summary>
	[Serializable]
	public class PropertyReadOnlyException : Exception {
		#region Constant

		/// <summary>
		/// The serialization key for propertyName must stay the same in GetObjectData and the
		/// serialization constructor.
		/// </summary>
		const string propertyNameName = "PropertyName";

		#endregion

		#region Field

		string propertyName;

		#endregion

		#region Constructor

		/// <summary>
		///     <see cref="PropertyReadOnlyException" /> 클래스의 새 인스턴스를 초기화합니다.
		/// </summary>
		public PropertyReadOnlyException() { }

		/// <summary>
		///     <see cref="PropertyReadOnlyException" /> 클래스의 새 인스턴스를 초기화합니다.
		/// </summary>
		/// <param name="propertyName">
		///     속성 이름입니다.
		/// </param>
		/// <exception cref="ArgumentNullException">
		///     <paramref name="propertyName" />이(가) <c>null</c>입니다.
		/// </exception>
		public PropertyReadOnlyException(string propertyName)
			: base(string.Format(Properties.Resources.PropertyReadOnly, propertyName)) {
			// The message is already formatted by the base call before this check runs, so a null
			// name still reaches string.Format first and is only rejected afterwards.
			if(propertyName == null) throw Error.ArgumentNull("propertyName");
			// Only this constructor sets the name; the other public constructors leave
			// PropertyName null.
			this.propertyName = propertyName;
		}

		/// <summary>
		///     <see cref="PropertyReadOnlyException" /> 클래스의 새 인스턴스를 초기화합니다.
		/// </summary>
		/// <param name="message">
		///     예외 메시지입니다.
		/// </param>
		/// <param name="innerException">
		///     현재 예외의 원인이 되는 예외입니다.
		/// </param>
		public PropertyReadOnlyException(string message, Exception innerException)
			: base(message, innerException) { }

		/// <summary>
		///     직렬화하여 <see cref="PropertyReadOnlyException" /> 클래스의 새 인스턴스를 초기화합니다.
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
		protected PropertyReadOnlyException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
			// The property name is restored under the same key used in GetObjectData.
			propertyName = info.GetString(propertyNameName);
		}

		/// <summary>
		///     <see cref="PropertyReadOnlyException" /> 개체에 대한 데이터를 설정합니다.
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
		///     호출자에게 필요한 권한이 없습니다.
		/// </exception>
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			// The base exception state must be written too, or the message and inner exception are
			// lost on deserialization.
			base.GetObjectData(info, context);
			info.AddValue(propertyNameName, propertyName);
		}

		#endregion

		#region Property

		/// <summary>
		///     속성 이름을 가져옵니다.
		/// </summary>
		/// <value>
		///     속성 이름입니다.
		/// </value>
		public string PropertyName {
			// This is null when the instance was made by the parameterless constructor or the
			// message constructor.
			get { return propertyName; }
		}

		#endregion
	}
}
