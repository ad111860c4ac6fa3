namespace Allavik.ELibrary.Models.Service
{
    using System;
    using System.Security;
    using System.Security.Permissions;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    /// <summary>
    /// 로그인 작업 결과를 표현합니다.
    /// </summary>
    [Serializable]
    public class LoginResult
    {
        /// <summary>
        /// These fields are set only in the constructors; the type keeps no state that can change
        /// later.
        /// </summary>
        private bool isSuccessful;
        private string message;

        private IContentRental startupContent;
        private string startupMediaId;

        /// <summary>
        /// 성공 결과를 표현하는 <see cref="LoginResult"/>의 인스턴스를 가져옵니다.
        /// </summary>
        public static LoginResult Successful
        {
            get { return SuccessfulLoginResult.Instance; }
        }

        /// <summary>
        /// 유효하지 않은 사용자 이름 결과를 표현하는 <see cref="LoginResult"/>의 인스턴스를 가져옵니다.
        /// </summary>
        [Obsolete("InvalidUserNameOrPassword 속성으로 대체됩니다.")]
        public static LoginResult InvalidUserName
        {
            get { return InvalidUserNameLoginResult.Instance; }
        }

        /// <summary>
        /// 유효하지 않은 비밀번호 결과를 표현하는 <see cref="LoginResult"/>의 인스턴스를 가져옵니다.
        /// </summary>
        [Obsolete("InvalidUserNameOrPassword 속성으로 대체됩니다.")]
        public static LoginResult InvalidPassword
        {
            get { return InvalidPasswordLoginResult.Instance; }
        }

        /// <summary>
        /// 유효하지 않은 사용자 이름 또는 비밀번호 결과를 표현하는 <see cref="LoginResult"/>의 인스턴스를 가져옵니다.
        /// </summary>
        public static LoginResult InvalidUserNameOrPassword
        {
            get { return InvalidUserNameOrPasswordLoginResult.Instance; }
        }

        /// <summary>
        /// 취소됨 결과를 표현하는 <see cref="LoginResult"/>의 인스턴스를 가져옵니다.
        /// </summary>
        public static LoginResult Cancel
        {
            get { return CancelLoginResult.Instance; }
        }

        /// <summary>
        /// EP를 찾을 수 없음 결과를 표현하는 <see cref="LoginResult"/>의 인스턴스를 가져옵니다.
        /// </summary>
        public static EndpointNotFoundLoginResult EndpointNotFound
        {
            get { return EndpointNotFoundLoginResult.Instance; }
        }

        /// <summary>
        /// <see cref="LoginResult"/> 클래스의 새로운 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="isSuccessful">
        /// 로그인 작업이 성공했는지 여부입니다.
        /// </param>
        /// <param name="message">
        /// 로그인 작업 결과에 대한 메시지입니다.
        /// </param>
        public LoginResult(bool isSuccessful, string message)
        {
            // Both constructors reject a null message, so Message is never null unless a subclass
            // overrides it.
            if (message == null)
            {
                throw Error.ArgumentNull("message");
            }

            this.isSuccessful = isSuccessful;
            this.message = message;

            // Without a startup content or media identifier, login opens nothing by default.
            startupContent = null;
            startupMediaId = null;
        }

        /// <summary>
        /// <see cref="LoginResult"/> 클래스의 새로운 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="message">
        /// 로그인 작업 결과에 대한 메시지입니다.
        /// </param>
        /// <param name="startupContent">
        /// 로그인 작업이 성공했을때 시작할 이북 입니다..
        /// </param>
        /// <param name="startupMediaId">
        /// 로그인 작업이 성공했을때 시작할 미디어 식별자 입니다.
        /// </param>
        public LoginResult(string message, IContentRental startupContent, string startupMediaId)
        {
            if (message == null)
            {
                throw Error.ArgumentNull("message");
            }

            this.isSuccessful = true;
            this.message = message;
            this.startupContent = startupContent;
            this.startupMediaId = startupMediaId;
        }

        /// <summary>
        /// 로그인 작업이 성공했는지 여부를 가져옵니다.
        /// </summary>
        public bool IsSuccessful
        {
            get { return isSuccessful; }
        }

        /// <summary>
        /// 로그인 작업 결과에 대한 메시지를 가져옵니다.
        /// </summary>
        public virtual string Message
        {
            get { return message; }
        }

        /// <summary>
        /// 로그인 작업이 성공했을때 시작할 이북을 가져옵니다.
        /// </summary>
        public IContentRental StartupContent
        {
            get { return this.startupContent; }
        }

        /// <summary>
        /// 로그인 작업이 성공했을때 시작할 미디어 식별자를 가져옵니다.
        /// </summary>
        public string StartupMediaId
        {
            get { return this.startupMediaId; }
        }
    }
}
