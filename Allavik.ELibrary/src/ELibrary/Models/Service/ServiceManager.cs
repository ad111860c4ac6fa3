namespace Allavik.ELibrary.Models.Service
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.ServiceModel;
    using System.Text;
    using System.Windows;
    using System.Windows.Media;
    using System.Xml.Serialization;
    using Allavik.ELibrary.Models.Components;
    using Allavik.ELibrary.Service;
    using Allavik.ELibrary.Views.Resources;
    using Allavik.Pattern.Mvvm;
    using Allavik.Pattern.Mvvm.ApplicationServices;
    using Image = System.Drawing.Image;

    #endregion

    /// <summary>
    /// The libraries of the launcher's server list, the session with the one signed in to, and
    /// what that session gives: loans, covers, media files, notices and device models.
    /// </summary>
    /// <remarks>
    /// One <see cref="ServiceFrontClient"/> is kept per signed-in session; the service knows the
    /// session by the cookie of its Login answer, so every later call goes through that client.
    /// Members may be called from worker threads, and so PropertyChanged may come from them.
    /// </remarks>
    public class ServiceManager : IServiceManager, IApplicationService
    {
        /// <summary>
        /// Bytes asked for per fragment of a media download.
        /// </summary>
        private const long FragmentLength = 1024 * 1024;

        private readonly object syncRoot = new object();

        private IService[] services;
        private IIdentity currentUser;
        private ServiceFrontClient client;
        private IContentRental[] contentRentals = new IContentRental[0];
        private List<INotification> notifications = new List<INotification>();
        private IDeviceModelDescriptor[] supportedDeviceModels;

        /// <summary>
        /// Reads the server list at once: the login page asks for the services while the main
        /// window is built.
        /// </summary>
        public ServiceManager()
        {
            this.services = ReadServices();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        public IEnumerable<IService> Services
        {
            get { return this.services; }
        }

        public IIdentity CurrentUser
        {
            get { return this.currentUser; }
            private set
            {
                this.currentUser = value;
                this.OnPropertyChanged("CurrentUser");
            }
        }

        public IEnumerable<IContentRental> ContentRentals
        {
            get { return this.contentRentals; }
        }

        /// <summary>
        /// The notices in the order the service sends them (newest first).
        /// </summary>
        public IEnumerable<INotification> Notifications
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.notifications.ToArray();
                }
            }
        }

        /// <summary>
        /// Asked from the service on first use; empty when nobody is signed in or the service
        /// cannot tell (then asked again on the next use).
        /// </summary>
        public IEnumerable<IDeviceModelDescriptor> SupportedDeviceModels
        {
            get
            {
                var models = this.supportedDeviceModels;
                if (models != null)
                {
                    return models;
                }

                var client = this.client;
                if (client == null)
                {
                    return new IDeviceModelDescriptor[0];
                }

                try
                {
                    models = client.GetDeviceModels(string.Empty) ?? new DeviceModelDescriptor[0];
                }
                catch (Exception ex) when (ex is CommunicationException || ex is TimeoutException)
                {
                    Trace.TraceWarning("{0} ({1})", Strings.ServiceManager_SupportedDeviceModelsFallbackMessage, ex.Message);
                    return new IDeviceModelDescriptor[0];
                }

                this.supportedDeviceModels = models;
                this.OnPropertyChanged("SupportedDeviceModels");
                return models;
            }
        }

        #endregion

        #region Services

        /// <summary>
        /// Reads the server list again (the launcher rewrites it before it sends its message).
        /// </summary>
        public void UpdateServices()
        {
            this.services = ReadServices();
            this.OnPropertyChanged("Services");
        }

        /// <summary>
        /// One service per library of <c>LaunchInfo\ServerList.xml</c> beside the exe; none when
        /// the launcher wrote no list.
        /// </summary>
        private static IService[] ReadServices()
        {
            var exePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            var fullpath = Path.Combine(exePath, "LaunchInfo", "ServerList.xml");
            if (!File.Exists(fullpath))
            {
                return new IService[0];
            }

            using (var fs = new FileStream(fullpath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var serializer = new XmlSerializer(typeof(ServicesSource), ServicesSource.Namespace);
                var source = (ServicesSource)serializer.Deserialize(fs);
                return source.Services == null ? new IService[0] : source.Services.ToArray<IService>();
            }
        }

        #endregion

        #region Login and logout

        /// <summary>
        /// Signs in with a password, sent DES-encrypted with the service's key when
        /// <paramref name="isEncrypt"/> is set and as it is otherwise. A wrong user name or
        /// password gives <see cref="LoginResult.InvalidUserNameOrPassword"/> itself.
        /// </summary>
        public LoginResult Login(IService service, string userName, string password, bool isEncrypt = true)
        {
            var descriptor = service as ServiceDescriptor;
            if (descriptor == null)
            {
                return new LoginResult(false, Strings.ServiceManager_ServiceEndpointNotFound);
            }

            var client = CreateClient(descriptor);
            try
            {
                var secret = isEncrypt ? Encrypt(password, client.GetDesKey(), client.GetDesIV()) : password;
                client.Login(userName, secret, App.ClientHash, false);

                return this.StartSession(client, userName, service.ServiceId,
                    () => client.Login(userName, secret, App.ClientHash, true));
            }
            catch (FaultException<InvalidUserName>)
            {
                client.Abort();
                return LoginResult.InvalidUserNameOrPassword;
            }
            catch (FaultException<InvalidPassword>)
            {
                client.Abort();
                return LoginResult.InvalidUserNameOrPassword;
            }
            catch (EndpointNotFoundException)
            {
                client.Abort();
                return LoginResult.EndpointNotFound;
            }
            catch (Exception ex) when (ex is CommunicationException || ex is TimeoutException)
            {
                client.Abort();
                return new LoginResult(false, ex.Message);
            }
        }

        /// <summary>
        /// Signs in with a token of <see cref="IssueAuthenticationToken"/> or a launcher ticket.
        /// When the service names a loan to open, the result carries it.
        /// </summary>
        public LoginResult Login(IService service, string authenticationToken)
        {
            var descriptor = service as ServiceDescriptor;
            if (descriptor == null)
            {
                return new LoginResult(false, Strings.ServiceManager_ServiceEndpointNotFound);
            }

            var client = CreateClient(descriptor);
            try
            {
                var response = client.LoginWithAuthenticationToken(authenticationToken, App.ClientHash, false);

                var result = this.StartSession(client, response.UserId, service.ServiceId,
                    () => response = client.LoginWithAuthenticationToken(authenticationToken, App.ClientHash, true));

                if (result.IsSuccessful && response.StartupRental != null && response.StartupMediaId != null)
                {
                    return new LoginResult(string.Empty, response.StartupRental, response.StartupMediaId);
                }
                return result;
            }
            catch (FaultException<TicketNotFound> ex)
            {
                client.Abort();
                return new LoginResult(false, ex.Message);
            }
            catch (FaultException<InvalidRequest> ex)
            {
                client.Abort();
                return new LoginResult(false, ex.Message);
            }
            catch (EndpointNotFoundException)
            {
                client.Abort();
                return LoginResult.EndpointNotFound;
            }
            catch (Exception ex) when (ex is CommunicationException || ex is TimeoutException)
            {
                client.Abort();
                return new LoginResult(false, ex.Message);
            }
        }

        /// <summary>
        /// Loads the loans and notices of the new session and makes it the current one. When the
        /// account is in use on another machine the user is asked whether to move it here; then
        /// <paramref name="overwriteMachineHash"/> signs in again taking the account over.
        /// </summary>
        private LoginResult StartSession(ServiceFrontClient client, string userName, string serviceId, Action overwriteMachineHash)
        {
            ContentRental[] rentals;
            Notification[] notices;
            try
            {
                rentals = client.GetUserContents(ClientUtcOffset());
            }
            catch (FaultException<PcKeyNotMatched>)
            {
                if (!AskReplaceMachine())
                {
                    LogoutQuietly(client);
                    return LoginResult.Cancel;
                }

                overwriteMachineHash();
                rentals = client.GetUserContents(ClientUtcOffset());
            }
            notices = client.GetNotifications();

            ServiceFrontClient previous;
            lock (this.syncRoot)
            {
                previous = this.client;
                this.client = client;
                this.contentRentals = rentals ?? new ContentRental[0];
                this.notifications = new List<INotification>(notices ?? new Notification[0]);
                this.supportedDeviceModels = null;
            }
            if (previous != null)
            {
                CloseClient(previous);
            }

            this.CurrentUser = new ServiceIdentity(userName, serviceId);
            this.OnPropertyChanged("ContentRentals");
            this.OnPropertyChanged("Notifications");
            return LoginResult.Successful;
        }

        public string IssueAuthenticationToken()
        {
            return this.RequireClient().IssueAuthenticationToken(App.ClientHash);
        }

        /// <summary>
        /// Ends the session; the service's refusal (an expired session, say) does not stop it.
        /// </summary>
        public void Logout()
        {
            ServiceFrontClient client;
            lock (this.syncRoot)
            {
                client = this.client;
                this.client = null;
                this.contentRentals = new IContentRental[0];
                this.notifications = new List<INotification>();
                this.supportedDeviceModels = null;
            }
            if (client != null)
            {
                LogoutQuietly(client);
            }

            this.CurrentUser = null;
            this.OnPropertyChanged("ContentRentals");
            this.OnPropertyChanged("Notifications");
        }

        #endregion

        #region Loans and covers

        public void RefreshContentRentals()
        {
            var client = this.client;
            if (client == null)
            {
                return;
            }

            ContentRental[] rentals;
            try
            {
                rentals = client.GetUserContents(ClientUtcOffset());
            }
            catch (Exception ex)
            {
                if (!this.EndSessionIfLost(client, ex)) throw;
                return;
            }

            this.contentRentals = rentals ?? new ContentRental[0];
            this.OnPropertyChanged("ContentRentals");
        }

        /// <summary>
        /// The cover from the local cache, else from the service (then kept in the cache); a
        /// frozen image, or null when there is none.
        /// </summary>
        public ImageSource GetCoverArt(IContent content)
        {
            var user = this.CurrentUser;
            var client = this.client;
            if (user == null || client == null || content == null)
            {
                return null;
            }

            ContentIdentifier contentId = content.ContentId;
            var key = contentId.Barcode + contentId.SubBarcode;
            var agom = ApplicationServiceManager.Get<IApplicationGlobalObjectManager>();
            var cache = agom == null ? null : agom.Get<CoverImageInfo>();

            if (cache != null && cache.HaveImageInLocal(user.ServiceId, key))
            {
                var cached = cache.GetImage(user.ServiceId, key);
                if (cached != null)
                {
                    return cached;
                }
            }

            try
            {
                var response = ((IServiceFront)client).GetCoverArtStream(new ContentRequest(contentId.Barcode, contentId.Scheme, contentId.SubBarcode));
                using (var memory = new MemoryStream())
                {
                    using (var stream = response.Stream)
                    {
                        stream.CopyTo(memory);
                    }
                    memory.Position = 0;

                    using (var image = Image.FromStream(memory))
                    {
                        if (cache != null)
                        {
                            cache.AddImageToLocal(user.ServiceId, key, image);
                        }
                        return image.CreateBitmapSource();
                    }
                }
            }
            catch (Exception ex) when (ex is CommunicationException || ex is TimeoutException || ex is ArgumentException)
            {
                // No cover (CoverArtNotFound), an unknown content, or bytes that are no image.
                return null;
            }
        }

        /// <summary>
        /// Returns the loan and reloads the loans.
        /// </summary>
        public void ReturnContent(int rentalId, string barcode, string subBarcode)
        {
            this.RequireClient().DoReturnContents(rentalId, barcode, subBarcode);
            this.RefreshContentRentals();
        }

        #endregion

        #region Media

        /// <summary>
        /// The full path of the medium's file in the storage, downloaded first unless the file of
        /// the medium's version is there complete. A download goes on from where an earlier one
        /// stopped. Null when nobody is signed in or the progress is cancelled; failures throw.
        /// </summary>
        public string DownloadMediaIfNeed(IContent content, IMedia media, IProgressMonitor progress)
        {
            if (content == null) throw Error.ArgumentNull("content");
            if (media == null) throw Error.ArgumentNull("media");
            if (progress == null) throw Error.ArgumentNull("progress");

            var user = this.CurrentUser;
            var client = this.client;
            if (user == null || client == null)
            {
                return null;
            }

            var storage = ApplicationServiceManager.Get<IStorageManager>();
            var repository = ApplicationServiceManager.Get<IStateRepository>();
            if (storage == null || repository == null)
            {
                throw Error.InvalidOperation();
            }

            ContentIdentifier contentId = content.ContentId;
            var version = (long?)media.Version;
            var relativePath = Path.Combine(Path.Combine(ContentFolder(user.ServiceId, contentId)),
                ToFileName(Convert.ToString(media.MediaId)) + "." + media.TypeExtension);
            var manifestPaths = this.GetMediaStatePaths(user.ServiceId, content, media, "MediaManifest");
            var manifest = repository.Get<MediaManifest>(manifestPaths) ?? new MediaManifest();

            // The file holds (part of) the version the manifest names; a file of another or an
            // unknown version is downloaded again from the start.
            long written = 0;
            if (storage.FileExists(relativePath) && manifest.MediaVersion == version)
            {
                written = new FileInfo(storage.FullPath(relativePath)).Length;
                if (written == media.Size)
                {
                    return storage.FullPath(relativePath);
                }
            }

            progress.Report(DownloadProgress.Preparing);
            var serviceName = this.GetCurrentServiceName() ?? user.ServiceId;

            while (true)
            {
                if (progress.CancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                var request = new MediaStreamRequest(contentId.Barcode, FragmentLength, Convert.ToString(media.MediaId),
                    written == 0 ? version : manifest.MediaVersion, contentId.Scheme, written, contentId.SubBarcode);
                var response = ((IServiceFront)client).GetMediaFragmentStream(request);

                using (var stream = response.Stream)
                {
                    // The service starts again from 0 when the part on disk is of an older version.
                    if (response.StartPosition != written && response.StartPosition != 0)
                    {
                        throw Error.InvalidMediaStreamResponse(serviceName);
                    }
                    if (response.Length == null || response.StartPosition + response.Length > response.MediaLength)
                    {
                        throw Error.InvalidMediaStreamResponse(serviceName);
                    }

                    written = response.StartPosition;
                    if (manifest.MediaVersion != response.MediaVersion || written == 0)
                    {
                        manifest.MediaVersion = response.MediaVersion;
                        repository.Set(manifest, manifestPaths);
                    }

                    long received;
                    using (var file = storage.OpenFile(relativePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
                    {
                        file.SetLength(written);
                        file.Position = written;
                        stream.CopyTo(file);
                        received = file.Position - written;
                    }
                    if (received != response.Length.Value)
                    {
                        throw Error.InvalidMediaStreamResponse(serviceName);
                    }

                    written += received;
                    progress.Report(DownloadProgress.Downloading(response.MediaLength, written));

                    if (written == response.MediaLength)
                    {
                        return storage.FullPath(relativePath);
                    }
                    if (received == 0)
                    {
                        throw Error.InvalidMediaStreamResponse(serviceName);
                    }
                }
            }
        }

        public bool IsContentUsed(IContent content)
        {
            var user = this.CurrentUser;
            var agom = ApplicationServiceManager.Get<IApplicationGlobalObjectManager>();
            var used = agom == null ? null : agom.Get<UsedContentInfo>();
            if (user == null || used == null || content == null)
            {
                return false;
            }

            ContentIdentifier contentId = content.ContentId;
            return used.IsUsed(user.ServiceId, user.Name, contentId.Barcode + contentId.SubBarcode);
        }

        public void MarkContentAsUsed(IContent content)
        {
            if (content == null) throw Error.ArgumentNull("content");

            var user = this.CurrentUser;
            var agom = ApplicationServiceManager.Get<IApplicationGlobalObjectManager>();
            var used = agom == null ? null : agom.Get<UsedContentInfo>();
            if (user == null || used == null)
            {
                return;
            }

            ContentIdentifier contentId = content.ContentId;
            used.AddContent(user.ServiceId, user.Name, contentId.Barcode + contentId.SubBarcode);
        }

        #endregion

        #region Notifications

        public void MarkNotificationAsRead(INotification notification)
        {
            if (notification == null) throw Error.ArgumentNull("notification");

            var client = this.RequireClient();
            try
            {
                client.MarkNotificationAsRead(notification.NotificationId);
            }
            catch (Exception ex)
            {
                if (!this.EndSessionIfLost(client, ex)) throw;
                return;
            }

            var notice = notification as Notification;
            if (notice != null)
            {
                notice.IsMessageRead = true;
            }
            this.OnPropertyChanged("Notifications");
        }

        public void RemoveNotification(INotification notification)
        {
            if (notification == null) throw Error.ArgumentNull("notification");

            var client = this.RequireClient();
            try
            {
                client.DeleteNotification(notification.NotificationId);
            }
            catch (Exception ex)
            {
                if (!this.EndSessionIfLost(client, ex)) throw;
                return;
            }

            lock (this.syncRoot)
            {
                this.notifications.Remove(notification);
            }
            this.OnPropertyChanged("Notifications");
        }

        #endregion

        #region State paths

        public string[] GetServiceStatePaths(string serviceId, string stateName)
        {
            if (serviceId == null) throw Error.ArgumentNull("serviceId");
            if (stateName == null) throw Error.ArgumentNull("stateName");

            return new[] { "Services", ToFileName(serviceId), ToStateFileName(stateName) };
        }

        public string[] GetContentStatePaths(string serviceId, IContent content, string stateName)
        {
            if (serviceId == null) throw Error.ArgumentNull("serviceId");
            if (content == null) throw Error.ArgumentNull("content");
            if (stateName == null) throw Error.ArgumentNull("stateName");

            ContentIdentifier contentId = content.ContentId;
            return ContentFolder(serviceId, contentId).Concat(new[] { ToStateFileName(stateName) }).ToArray();
        }

        public string[] GetMediaStatePaths(string serviceId, IContent content, IMedia media, string stateName)
        {
            if (serviceId == null) throw Error.ArgumentNull("serviceId");
            if (content == null) throw Error.ArgumentNull("content");
            if (media == null) throw Error.ArgumentNull("media");
            if (stateName == null) throw Error.ArgumentNull("stateName");

            ContentIdentifier contentId = content.ContentId;
            return ContentFolder(serviceId, contentId).Concat(new[] { "Media", ToFileName(Convert.ToString(media.MediaId)), ToStateFileName(stateName) }).ToArray();
        }

        /// <summary>
        /// The folder of a content: its media files and states are kept there.
        /// </summary>
        private static string[] ContentFolder(string serviceId, ContentIdentifier contentId)
        {
            return new[] { "Services", ToFileName(serviceId), "Contents", ToFileName(contentId.Barcode + "_" + contentId.SubBarcode) };
        }

        /// <summary>
        /// A state name without '.' gets the extension ".dat".
        /// </summary>
        private static string ToStateFileName(string stateName)
        {
            return ToFileName(stateName.Contains('.') ? stateName : stateName + ".dat");
        }

        /// <summary>
        /// Replaces the characters a file name cannot have.
        /// </summary>
        private static string ToFileName(string name)
        {
            var invalid = Path.GetInvalidFileNameChars();
            return new string((name ?? string.Empty).Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }

        #endregion

        #region Helpers

        /// <summary>
        /// A client for the service's URL: cookies kept for the session, sizes and timeouts fit
        /// for media downloads.
        /// </summary>
        private static ServiceFrontClient CreateClient(ServiceDescriptor service)
        {
            var url = service.ServiceUrl ?? string.Empty;
            var binding = new BasicHttpBinding(url.StartsWith("https", StringComparison.OrdinalIgnoreCase) ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None)
            {
                AllowCookies = true,
                TransferMode = TransferMode.Streamed,
                MaxReceivedMessageSize = int.MaxValue,
                OpenTimeout = TimeSpan.FromMinutes(1),
                SendTimeout = TimeSpan.FromMinutes(10),
                ReceiveTimeout = TimeSpan.FromMinutes(10),
            };
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;

            return new ServiceFrontClient(binding, new EndpointAddress(url));
        }

        /// <summary>
        /// DES-CBC (PKCS7) of the UTF-8 bytes of the password, in Base64.
        /// </summary>
        private static string Encrypt(string password, byte[] key, byte[] iv)
        {
            using (var des = new DESCryptoServiceProvider())
            using (var encryptor = des.CreateEncryptor(key, iv))
            {
                var bytes = Encoding.UTF8.GetBytes(password);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        /// <summary>
        /// The client's offset from UTC; the service gives the loan dates in this time.
        /// </summary>
        private static TimeSpan ClientUtcOffset()
        {
            return TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
        }

        private static bool AskReplaceMachine()
        {
            var messageBox = ApplicationServiceManager.Get<IMessageBox>();
            return messageBox != null
                && messageBox.Show(null, Strings.Authentication_ReplaceMachineMessage, Strings.Authentication_ReplaceMachineCaption,
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes;
        }

        private ServiceFrontClient RequireClient()
        {
            var client = this.client;
            if (client == null)
            {
                throw Error.InvalidOperation();
            }
            return client;
        }

        /// <summary>
        /// For a call of the current session: when the service no longer knows the session (or
        /// the account went to another machine) or the client broke, tells the user, signs out and
        /// returns true; other errors are left to the caller.
        /// </summary>
        private bool EndSessionIfLost(ServiceFrontClient client, Exception ex)
        {
            string message;
            if (ex is FaultException<Unauthenticated> || ex is FaultException<PcKeyNotMatched>)
            {
                message = Strings.ServiceManager_AuthenticationLost;
            }
            else if (ex is CommunicationObjectFaultedException || client.State == CommunicationState.Faulted)
            {
                message = Strings.ServiceManager_ClientActivationLost;
            }
            else
            {
                return false;
            }

            var messageBox = ApplicationServiceManager.Get<IMessageBox>();
            if (messageBox != null)
            {
                messageBox.Show(null, message, Strings.ServiceManager_ErrorMessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
            }
            this.Logout();
            return true;
        }

        private static void LogoutQuietly(ServiceFrontClient client)
        {
            try
            {
                client.Logout();
            }
            catch (Exception ex) when (ex is CommunicationException || ex is TimeoutException)
            {
                Trace.TraceWarning(ex.Message);
            }
            CloseClient(client);
        }

        private static void CloseClient(ServiceFrontClient client)
        {
            try
            {
                if (client.State == CommunicationState.Faulted)
                {
                    client.Abort();
                }
                else
                {
                    client.Close();
                }
            }
            catch (Exception ex) when (ex is CommunicationException || ex is TimeoutException)
            {
                client.Abort();
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
