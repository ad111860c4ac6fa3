/*
 * View model for a login page. It lists the services of an IServiceManager taken from
 * ApplicationServiceManager and tracks the chosen service, the user name and two remember flags.
 * Its Login and PasswordBoxTrick commands are tied to methods through CanExecute/Execute
 * attributes, and the password is read from the command parameter's dynamic Password member. Login
 * reads ServerList.xml next to the entry assembly and finds the entry for the selected service.
 * Its ISENCRYPT value decides which boolean is passed to the service manager's Login first; on
 * invalid credentials the other value is tried, and a success writes the working value back to the
 * file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Serialization;
using Allavik.ELibrary.Models.Service;
using Allavik.Pattern.Mvvm;
using Allavik.Pattern.Mvvm.ApplicationServices;

namespace Allavik.ELibrary.ViewModels.Authentication
{
    public class AuthenticationPageModel : PageModel
    {
        #region Constructors

        /// <summary>
        /// Designer-only constructor: it passes a null window, which the next constructor accepts
        /// only in design mode.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public AuthenticationPageModel()
            : this(null)
        {
        }

        public AuthenticationPageModel(MainWindowModel mainWindow)
            : base(mainWindow)
        {
            // A missing window is tolerated only at design time; at run time it throws.
            if (mainWindow == null && !IsInDesignMode)
                throw Error.ArgumentNull("mainWindow");

            var serviceAgency = ApplicationServiceManager.Get<IServiceManager>();

            // In design mode without a service manager the constructor returns early, leaving
            // serviceAgency and selectedService null, so Services yields an empty list.
            if (serviceAgency == null)
            {
                if (IsInDesignMode)
                    return;
                else
                    throw Error.InvalidOperation();
            }

            this.serviceAgency = serviceAgency;
            // Defaults to the first service; with an empty list this stays null, which keeps
            // CanLogin false until a service is chosen.
            this.selectedService = serviceAgency.Services.FirstOrDefault();
        }

        #endregion

        #region The Public Interface

        /// <summary>
        /// These names must match the CommandName in the CanExecute/Execute attributes below, since
        /// that is how the methods are linked to the commands.
        /// </summary>
        public const string PasswordBoxTrickCommandName = "PasswordBoxTrick";

        public const string LoginCommandName = "Login";

        #endregion

        #region The Models

        IServiceManager serviceAgency;

        #endregion

        #region Services

        public IEnumerable<IService> Services
        {
            get
            {
                if (this.serviceAgency == null)
                {
                    if (IsInDesignMode)
                        return Enumerable.Empty<IService>();

                    throw Error.InvalidOperation();
                }

                return this.serviceAgency.Services;
            }
        }

        IService selectedService;

        public IService SelectedService
        {
            get { return this.selectedService; }
            set
            {
                // Compares by reference, so a different but equal service instance still raises a
                // change notification.
                if (ReferenceEquals(this.selectedService, value))
                    return;

                this.selectedService = value;
                OnPropertyChanged(() => this.SelectedService);
            }
        }

        #endregion

        #region UserName

        string userName;

        public virtual string UserName
        {
            get { return this.userName; }
            set
            {
                if (this.userName == value)
                    return;

                this.userName = value;
                OnPropertyChanged(() => this.UserName);
            }
        }

        #endregion

        #region PasswordBoxTrick


        /// <summary>
        /// The parameter is dynamic, so Password is resolved at run time from whatever object the
        /// view passes, typically the password control itself.
        /// </summary>
        [CanExecute(CommandName = PasswordBoxTrickCommandName)]
        bool CanPasswordBoxTrick(dynamic parameter)
        {
            string password = parameter.Password;

            return !string.IsNullOrEmpty(password);
        }

        public ICommand PasswordBoxTrick { get; set; }

        #endregion

        #region Login
        
        [CanExecute(CommandName = LoginCommandName)]
        bool CanLogin(dynamic parameter)
        {
            // Always enabled at design time so the designer shows an active button.
            if (IsInDesignMode)
                return true;

            // Checked before the dynamic Password read, which would otherwise be made on null.
            if (parameter == null)
                return false;
            var username = this.UserName;
            string password = parameter.Password;

            // All three must hold: a selected service, and a user name and password that are not
            // blank or whitespace only.
            return
                this.selectedService != null &&
                !string.IsNullOrWhiteSpace(username) &&
                !string.IsNullOrWhiteSpace(password);
        }

        [Execute(CommandName = LoginCommandName, AsyncMode = AsyncMode.AsyncApplicationBusy)]
        void ExecuteLogin(dynamic parameter)
        {
            if (parameter == null)
                throw Error.ArgumentNull("parameter");

            var username = this.UserName;
            string password = parameter.Password;

            try
            {
                string exePath;
                string fullpath;
                // The list file is resolved relative to the executable: <entry assembly
                // folder>\LaunchInfo\ServerList.xml.
                exePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
                fullpath = System.IO.Path.Combine(exePath, "LaunchInfo", "ServerList.xml");
                FileStream fs = new FileStream(fullpath, FileMode.Open, FileAccess.Read, FileShare.Read);
                // The same serializer later writes the file back, so the saved XML keeps the root
                // name and namespace it was read with.
                var serializer = new XmlSerializer(typeof(ServicesSource), ServicesSource.Namespace);
                ServicesSource ServSource;
                using (fs)
                {
                    ServSource = (ServicesSource)serializer.Deserialize(fs);
                }

                // Matches the file entry by ServiceName against the selected service's Name; the
                // first match wins.
                var serverInfo = ServSource.Services.Where(e => e.ServiceName == this.SelectedService.Name).FirstOrDefault();

                LoginResult loginResult;

                // A blank ISENCRYPT means no setting has been learned yet for this server, so true
                // is tried first and the one that succeeds is recorded.
                if (string.IsNullOrWhiteSpace(serverInfo.IsEncrypt))
                {
                    //처음로그인시 화면암호가져오고 화면암호 true,false로 로그인시킨후 로그인에 성공했으면 true,false 로 소스코드값 설정
                    loginResult = this.serviceAgency.Login(this.selectedService, username, password, true);
                    // Returning here still runs the finally block, so navigation depends only on
                    // whether a current user exists.
                    if (loginResult == null)
                        return;
                    if (loginResult.IsSuccessful)
                        serverInfo.IsEncrypt = "true";
                    // Only an invalid-credentials result triggers the retry with false; other
                    // failures keep the first result. Example: true gives invalid credentials,
                    // false succeeds, so ISENCRYPT becomes "false" and the next login takes the
                    // false-first branch.
                    if (loginResult == LoginResult.InvalidUserNameOrPassword)
                    {
                        loginResult = this.serviceAgency.Login(this.selectedService, username, password, false);
                        if (loginResult != null && loginResult.IsSuccessful)
                            serverInfo.IsEncrypt = "false";
                    }
                    fs.Close();
                    //로그인 성공시 소스파일 거기서도 true, false로 다시 저장
                    if (loginResult != null && loginResult.IsSuccessful)
                    {
                        // FileMode.Create truncates and rewrites the whole list: every entry as
                        // read, plus the one updated flag. FileShare.None keeps others out while
                        // writing.
                        using (FileStream wfs = new FileStream(fullpath, FileMode.Create, FileAccess.ReadWrite, FileShare.None)){
                            serializer.Serialize(wfs, ServSource);
                        }
                    }
                }
                else
                {
                   
                    //soruces값이true면 화면암호true로 로그인, 실패시 false로 로그인
                    if (serverInfo.IsEncrypt.Equals("true", StringComparison.OrdinalIgnoreCase))
                    {
                        // Only "true", in any letter case, selects this branch.
                        loginResult = this.serviceAgency.Login(this.selectedService, username, password, true);
                        if (loginResult == LoginResult.InvalidUserNameOrPassword)
                        {
                            loginResult = this.serviceAgency.Login(this.selectedService, username, password, false);
                            if (loginResult != null && loginResult.IsSuccessful)
                                serverInfo.IsEncrypt = "false";
                        }
                    }
                    //socurces값이 false면 화면암호 false 로 로그인 실패시 true로 로그인
                    else
                    {
                        // Any other non-blank value, such as "false" or a typo, tries false first
                        // and falls back to true.
                        loginResult = this.serviceAgency.Login(this.selectedService, username, password, false);
                        if (loginResult == LoginResult.InvalidUserNameOrPassword)
                        {
                            loginResult = this.serviceAgency.Login(this.selectedService, username, password, true);
                            if (loginResult != null && loginResult.IsSuccessful)
                                serverInfo.IsEncrypt = "true";
                        }
                    }
                    fs.Close();
                    //로그인 성공시 소스파일 거기서도 true, false로 다시 저장
                    if (loginResult != null && loginResult.IsSuccessful)
                    {
                        using(FileStream wfs = new FileStream(fullpath,FileMode.Create, FileAccess.ReadWrite, FileShare.None)){
                            serializer.Serialize(wfs, ServSource);
                        }
                    }
                }
                // After the retry, a remaining invalid-credentials result shows the server's
                // message and stops. Other failures end silently at the next check.
                if (loginResult != null &&loginResult == LoginResult.InvalidUserNameOrPassword)
                {
                    var msgBox = ApplicationServiceManager.Get<IMessageBox>();
                    msgBox.Show(this, loginResult.Message, "전자도서관", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.OK);
                    return;
                }                

                if (loginResult == null || !loginResult.IsSuccessful)
                    return;

                // When the name is not to be remembered, the field is cleared after a successful
                // login.
                if (!RememberMyName)
                    UserName = string.Empty;
                
                // Clearing the password goes through the dynamic parameter, so it works on any
                // object with a settable Password.
                System.Action loginCallback = () => parameter.Password = string.Empty;

                // A DispatcherObject may only be touched on its own thread. This method may run
                // elsewhere, so the clear is marshalled with Invoke, which waits until it is done.
                if (parameter is DispatcherObject)
                {
                    if (parameter.CheckAccess())
                        loginCallback();
                    else
                    {
                        Dispatcher dispatcher = parameter.Dispatcher;
                        dispatcher.Invoke(loginCallback);
                    }
                }
                else
                    loginCallback();
            }
            finally
            {
                // Runs on every exit from the try block, including early returns and exceptions. A
                // set CurrentUser moves the window to the bookshelf page and stores the
                // authentication state.
                if (serviceAgency.CurrentUser != null)
                {
                    Window.CurrentPage = Window.BookshelfPage;

                    var state = new AuthenticationState
                    {
                        ServiceId = serviceAgency.CurrentUser.ServiceId,
                    };

                    // The saved name comes from CurrentUser.Name, not the typed text, which may
                    // already have been cleared above.
                    if (rememberMyName)
                        state.UserName = serviceAgency.CurrentUser.Name;

                    if (rememberMe)
                    {
                        // Any failure to issue a token is swallowed, and the state is still saved
                        // without one.
                        try
                        {
                            state.AuthenticationToken = serviceAgency.IssueAuthenticationToken();
                        }
                        catch
                        {
                        }
                    }

                    AuthenticationState.Set(state);

                   
                }
            }
        }

        public ICommand Login { get; set; }

        #endregion

        #region RememberMyName

        bool rememberMyName;

        public bool RememberMyName
        {
            get { return rememberMyName; }
            set
            {
                if (rememberMyName == value)
                    return;

                rememberMyName = value;
                OnPropertyChanged(() => RememberMyName);

                // Keeps the rule that RememberMe implies RememberMyName: dropping the name also
                // drops RememberMe.
                if (rememberMyName == false)
                    RememberMe = false;
            }
        }

        #endregion

        #region RememberMe

        bool rememberMe;

        public bool RememberMe
        {
            get { return rememberMe; }
            set
            {
                if (rememberMe == value)
                    return;

                rememberMe = value;
                OnPropertyChanged(() => RememberMe);

                // The reverse side of the same rule: enabling RememberMe forces RememberMyName on.
                if (rememberMe)
                    RememberMyName = true;
            }
        }

        #endregion

        /// <summary>
        /// Re-applies the two-flag rule after each notification for either flag, or for an empty
        /// name meaning all properties, so a bulk refresh cannot leave RememberMe on without
        /// RememberMyName.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (string.IsNullOrWhiteSpace(e.PropertyName) || e.PropertyName == PropertyName.Of(() => RememberMyName))
                if (RememberMyName == false)
                    RememberMe = false;

            if (string.IsNullOrWhiteSpace(e.PropertyName) || e.PropertyName == PropertyName.Of(() => RememberMe))
                if (RememberMe)
                    RememberMyName = true;
        }

        /// <summary>
        /// XML shape of the server list file: header strings plus the eLIFServerList array of
        /// entries.
        /// </summary>
        [XmlType(TypeName = "eLIFServerListFile")]
        public class ServicesSource
        {
            [System.Xml.Serialization.XmlElement(ElementName = "TypeVersion")]
            public string TypeVersion { get; set; }
            [System.Xml.Serialization.XmlElement(ElementName = "LastUpdate")]
            public string LastUpdate { get; set; }
            [System.Xml.Serialization.XmlArray(ElementName = "eLIFServerList")]
            public ServiceDescriptor[] Services { get; set; }

            public const string Namespace = "http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Interlock";
        }

        /// <summary>
        /// One server entry. Every field is kept as the raw string from the file, and INamed
        /// returns ServiceName for both Name and DisplayName, which is what the login lookup
        /// compares.
        /// </summary>
        [XmlType(TypeName = "eLIFServerInfo")]
        public class ServiceDescriptor : INamed
        {
            [XmlElement(ElementName = "LIBRARY_CD")]
            public string ServiceId { get; set; }

            [XmlElement(ElementName = "LIBRARYNAME")]
            public string ServiceName { get; set; }

            [XmlElement(ElementName = "LIBRARYURL")]
            public string ServiceURL { get; set; }

            [XmlElement(ElementName = "LIBRARYTYPE")]
            public string ServiceType { get; set; }

            [XmlElement(ElementName = "LIBRARYINSTYPE")]
            public string ServiceInsType { get; set; }

            [XmlElement(ElementName = "PASSWORD_USE_YN")]
            public string AuthenticationRequiresPasswordSource { get; set; }

            [XmlElement(ElementName = "ONCE_SERVICE_YN")]
            public string OnceServiceYN { get; set; }

            [XmlElement(ElementName = "ELIBRARY_IF_URL")]
            public string ServiceIFURL { get; set; }

            [XmlElement(ElementName = "ELIBRARY_IF_VER")]
            public string ServiceVersion { get; set; }

            [XmlElement(ElementName = "ELIBRARY_UPDATE_URL")]
            public string ServiceUpdateURL { get; set; }

            [XmlElement(ElementName = "DEVICE_INFM_URL")]
            public string DeviceModelsSourceUrl { get; set; }

            [XmlElement(ElementName = "ISENCRYPT")]
            public string IsEncrypt { get; set; }

            string INamed.Name { get { return ServiceName; } }

            string INamed.DisplayName { get { return ServiceName; } }

            [XmlIgnore]
            public bool AuthenticationRequiresPassword
            {
                // Only "Y" in either case gives true; null, empty, "N" or any other value gives
                // false.
                get { return !string.IsNullOrEmpty(AuthenticationRequiresPasswordSource) && string.Equals(AuthenticationRequiresPasswordSource, "Y", System.StringComparison.OrdinalIgnoreCase); }
            }
        }
    }
}
