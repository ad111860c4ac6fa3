namespace Allavik.ELibrary.Views.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Allavik.ELibrary.Views.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 접근권한 오류.
        /// </summary>
        public static string Application_DrmErrorMessageBoxCaption {
            get {
                return ResourceManager.GetString("Application_DrmErrorMessageBoxCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 애플리케이션 오류.
        /// </summary>
        public static string Application_ErrorMessageBoxCaption {
            get {
                return ResourceManager.GetString("Application_ErrorMessageBoxCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to E-Library 로그인에 필요한 정보를 입력해 주세요..
        /// </summary>
        public static string Authentication_LoginBoxGuideMessage {
            get {
                return ResourceManager.GetString("Authentication_LoginBoxGuideMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 로그인.
        /// </summary>
        public static string Authentication_LoginButtonContent {
            get {
                return ResourceManager.GetString("Authentication_LoginButtonContent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to 서비스 로그인.
        /// </summary>
        public static string Authentication_LoginButtonToolTip {
            get {
                return ResourceManager.GetString("Authentication_LoginButtonToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 비밀번호:.
        /// </summary>
        public static string Authentication_PasswordLabel {
            get {
                return ResourceManager.GetString("Authentication_PasswordLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 비밀번호.
        /// </summary>
        public static string Authentication_PasswordWatermarkText {
            get {
                return ResourceManager.GetString("Authentication_PasswordWatermarkText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 로그인 상태 유지.
        /// </summary>
        public static string Authentication_RememberMeContent {
            get {
                return ResourceManager.GetString("Authentication_RememberMeContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 사용자 이름 기억하기.
        /// </summary>
        public static string Authentication_RememberMyNameContent {
            get {
                return ResourceManager.GetString("Authentication_RememberMyNameContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 다른 기기로 사용 중입니다.
        /// </summary>
        public static string Authentication_ReplaceMachineCaption {
            get {
                return ResourceManager.GetString("Authentication_ReplaceMachineCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 현재 E-Library가 다른 기기에서 사용 중입니다. 
        ///사용 중인 기기와 이 기기를 변경하시겠습니까?.
        /// </summary>
        public static string Authentication_ReplaceMachineMessage {
            get {
                return ResourceManager.GetString("Authentication_ReplaceMachineMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 서버 선택:.
        /// </summary>
        public static string Authentication_ServiceLabel {
            get {
                return ResourceManager.GetString("Authentication_ServiceLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 사용자 이름:.
        /// </summary>
        public static string Authentication_UserNameLabel {
            get {
                return ResourceManager.GetString("Authentication_UserNameLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ID.
        /// </summary>
        public static string Authentication_UserNameWatermarkText {
            get {
                return ResourceManager.GetString("Authentication_UserNameWatermarkText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to E-Library 로그인.
        /// </summary>
        public static string Authenticaton_LoginBoxHeader {
            get {
                return ResourceManager.GetString("Authenticaton_LoginBoxHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}권.
        /// </summary>
        public static string Bookshelf_CountMessageFormat {
            get {
                return ResourceManager.GetString("Bookshelf_CountMessageFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 전자책 열기.
        /// </summary>
        public static string Bookshelf_OpenEpubMediaButtonToolTip {
            get {
                return ResourceManager.GetString("Bookshelf_OpenEpubMediaButtonToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PDF 열기.
        /// </summary>
        public static string Bookshelf_OpenPdfMediaButtonToolTip {
            get {
                return ResourceManager.GetString("Bookshelf_OpenPdfMediaButtonToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 플레이어 열기.
        /// </summary>
        public static string Bookshelf_OpenPlayableMediaButtonToolTip {
            get {
                return ResourceManager.GetString("Bookshelf_OpenPlayableMediaButtonToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 나의 서재.
        /// </summary>
        public static string Bookshelf_PageTitle {
            get {
                return ResourceManager.GetString("Bookshelf_PageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}권.
        /// </summary>
        public static string Bookshelf_SearchMessageFormat {
            get {
                return ResourceManager.GetString("Bookshelf_SearchMessageFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to E-LIBRARY.
        /// </summary>
        public static string Bookshelf_SidebarHeaderText {
            get {
                return ResourceManager.GetString("Bookshelf_SidebarHeaderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Epub 전송하기.
        /// </summary>
        public static string Bookshelf_TransferMediaButtonToolTip {
            get {
                return ResourceManager.GetString("Bookshelf_TransferMediaButtonToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 책갈피.
        /// </summary>
        public static string Bookstand_BookmarkTabItemHeader {
            get {
                return ResourceManager.GetString("Bookstand_BookmarkTabItemHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 목차.
        /// </summary>
        public static string Bookstand_DocumentContentsTabItemHeader {
            get {
                return ResourceManager.GetString("Bookstand_DocumentContentsTabItemHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} pg.
        /// </summary>
        public static string Bookstand_PageMatchCountFormat {
            get {
                return ResourceManager.GetString("Bookstand_PageMatchCountFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 로딩중 입니다.
        ///잠시만 기다려 주세요.
        /// </summary>
        public static string Bookstand_PagePreviewLoadingMessage {
            get {
                return ResourceManager.GetString("Bookstand_PagePreviewLoadingMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 검색 중입니다.
        /// </summary>
        public static string Bookstand_SearchingMessage {
            get {
                return ResourceManager.GetString("Bookstand_SearchingMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 검색 결과(의 운단어를 포함한 단어 수).
        /// </summary>
        public static string Bookstand_SearchResultMatchCount {
            get {
                return ResourceManager.GetString("Bookstand_SearchResultMatchCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}건 결과 검색됨.
        /// </summary>
        public static string Bookstand_SearchResultMessageFormat {
            get {
                return ResourceManager.GetString("Bookstand_SearchResultMessageFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 쪽수.
        /// </summary>
        public static string Bookstand_SearchResultPageNumber {
            get {
                return ResourceManager.GetString("Bookstand_SearchResultPageNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to 검색.
        /// </summary>
        public static string Bookstand_SearchTabItemHeader {
            get {
                return ResourceManager.GetString("Bookstand_SearchTabItemHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} 단어.
        /// </summary>
        public static string Bookstand_WordMatchCountFormat {
            get {
                return ResourceManager.GetString("Bookstand_WordMatchCountFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 쪽지함.
        /// </summary>
        public static string CommonMenu_MemoBox {
            get {
                return ResourceManager.GetString("CommonMenu_MemoBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 로그인.
        /// </summary>
        public static string MainWindow_LoginButtonContent {
            get {
                return ResourceManager.GetString("MainWindow_LoginButtonContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 로그아웃.
        /// </summary>
        public static string MainWindow_LogoutButtonContent {
            get {
                return ResourceManager.GetString("MainWindow_LogoutButtonContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to E-LIBRARY.
        /// </summary>
        public static string MainWindow_TitleText {
            get {
                return ResourceManager.GetString("MainWindow_TitleText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 문서내용.
        /// </summary>
        public static string MemoBox_Contents {
            get {
                return ResourceManager.GetString("MemoBox_Contents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 수신일자.
        /// </summary>
        public static string MemoBox_Date {
            get {
                return ResourceManager.GetString("MemoBox_Date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 삭제.
        /// </summary>
        public static string MemoBox_Delete {
            get {
                return ResourceManager.GetString("MemoBox_Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 순번.
        /// </summary>
        public static string MemoBox_Index {
            get {
                return ResourceManager.GetString("MemoBox_Index", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 읽음 여부.
        /// </summary>
        public static string MemoBox_ReadYN {
            get {
                return ResourceManager.GetString("MemoBox_ReadYN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 애플리케이션 알림.
        /// </summary>
        public static string MessageBox_DefaultCaption {
            get {
                return ResourceManager.GetString("MessageBox_DefaultCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 취소.
        /// </summary>
        public static string Progress_CancelButtonText {
            get {
                return ResourceManager.GetString("Progress_CancelButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 검색어 입력.
        /// </summary>
        public static string SearchTextBox_WatermarkText {
            get {
                return ResourceManager.GetString("SearchTextBox_WatermarkText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 서버 또는 디바이스 인증을 실패하였습니다.
        ///다시 인증을 시도하십시오.
        /// </summary>
        public static string ServiceManager_AuthenticationLost {
            get {
                return ResourceManager.GetString("ServiceManager_AuthenticationLost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 클라이언트가 비활성상태입니다.
        ///다시 로그인 시도하십시오.
        /// </summary>
        public static string ServiceManager_ClientActivationLost {
            get {
                return ResourceManager.GetString("ServiceManager_ClientActivationLost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 서버 통신 오류.
        /// </summary>
        public static string ServiceManager_ErrorMessageBoxCaption {
            get {
                return ResourceManager.GetString("ServiceManager_ErrorMessageBoxCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 서비스가 유효하지 않습니다.
        ///다시 선택 하십시오.
        /// </summary>
        public static string ServiceManager_ServiceEndpointNotFound {
            get {
                return ResourceManager.GetString("ServiceManager_ServiceEndpointNotFound", resourceCulture);
            }
        }

        public static string ServiceManager_SupportedDeviceModelsFallbackMessage {
            get {
                return ResourceManager.GetString("ServiceManager_SupportedDeviceModelsFallbackMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to PDF파일만 전송가능합니다..
        /// </summary>
        public static string TransferWindow_CanTransferOnlyPdfBooks {
            get {
                return ResourceManager.GetString("TransferWindow_CanTransferOnlyPdfBooks", resourceCulture);
            }
        }
    }
}
