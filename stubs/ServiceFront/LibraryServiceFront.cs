// Stand-in for the library's WCF service: IServiceFront answered from the data folder, sessions carried by a cookie.
namespace Allavik.ELibrary.Service.StandIn
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Text;
    using Allavik.ELibrary.Models.Components;
    using Allavik.ELibrary.Models.Service;

    /// <summary>
    /// The service: every answer is computed from the request, the session's user and the library's records.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal class LibraryServiceFront : IServiceFront
    {
        private const string SessionCookie = "ServiceFrontSession";
        private const long DefaultFragmentLength = 64 * 1024;
        private const string FaultNamespace = "http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Service.Faults";

        private readonly Library library;
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private readonly byte[] desKey;
        private readonly byte[] desIV;

        private class Session
        {
            public UserRecord User;
            public string MachineHash;
        }

        public LibraryServiceFront(Library library)
        {
            this.library = library;
            using (var des = DES.Create())
            {
                this.desKey = des.Key;
                this.desIV = des.IV;
            }
        }

        public byte[] GetDesIV()
        {
            return this.desIV;
        }

        public byte[] GetDesKey()
        {
            return this.desKey;
        }

        public void Login(string userId, string password, string machineHash, bool overwriteMachineHash)
        {
            lock (this.library)
            {
                UserRecord user;
                if (userId == null || !this.library.Users.TryGetValue(userId, out user))
                    throw Fault<InvalidUserName>("Unknown user " + userId + ".");
                if (password != user.Password && this.Decrypt(password) != user.Password)
                    throw Fault<InvalidPassword>("Wrong password.");

                this.StartSession(user, machineHash, overwriteMachineHash);
            }
        }

        public void Logout()
        {
            lock (this.library)
            {
                var id = SessionId();
                Session session;
                if (id == null || !this.sessions.TryGetValue(id, out session))
                    throw Fault<Unauthenticated>("Not signed in.");

                this.sessions.Remove(id);
                SetCookie(SessionCookie + "=; expires=Thu, 01 Jan 1970 00:00:00 GMT; path=/");
                if (session.MachineHash != session.User.MachineHash)
                    throw Fault<PcKeyNotMatched>("The account is in use on another machine.");
            }
        }

        public string IssueAuthenticationToken(string machineHash)
        {
            lock (this.library)
            {
                var session = this.Authenticate();
                if (machineHash != session.MachineHash)
                    throw Fault<PcKeyNotMatched>("The machine hash is not the session's.");

                var ticket = new TicketRecord { Token = Guid.NewGuid().ToString("N"), UserId = session.User.Id, Issued = true, MachineHash = machineHash };
                this.library.Tickets.Add(ticket.Token, ticket);
                return ticket.Token;
            }
        }

        public LoginResponse LoginWithAuthenticationToken(string authenticationToken, string machineHash, bool overwriteMachineHash)
        {
            lock (this.library)
            {
                if (string.IsNullOrEmpty(authenticationToken))
                    throw Fault<InvalidRequest>("A token is required.");

                TicketRecord ticket;
                if (!this.library.Tickets.TryGetValue(authenticationToken, out ticket))
                    throw Fault<TicketNotFound>("Unknown or used ticket.");
                if (ticket.Issued && ticket.MachineHash != machineHash)
                    throw Fault<InvalidRequest>("The token was issued to another machine.");

                // A launcher ticket is spent by a login that takes effect; one refused for the machine hash is kept
                // for the login that takes the account over.
                var user = this.library.Users[ticket.UserId];
                if (!ticket.Issued && (user.MachineHash == null || user.MachineHash == machineHash || overwriteMachineHash))
                    this.library.Tickets.Remove(ticket.Token);

                this.StartSession(user, machineHash, overwriteMachineHash);

                // The ticket's loan (if it is still running) is opened at once; dates in the service's time zone.
                var loan = this.library.Loans.FirstOrDefault(l => l.Id == ticket.LoanId && !l.Returned && l.ExpirationUtc > DateTime.UtcNow);
                return new LoginResponse
                {
                    UserId = user.Id,
                    StartupRental = loan == null ? null : ToContract(loan, TimeZoneInfo.Local.GetUtcOffset(DateTime.Now)),
                    StartupMediaId = loan == null ? null : ticket.MediaId,
                };
            }
        }

        public ContentRental[] GetUserContents(TimeSpan eLibraryOffset)
        {
            lock (this.library)
            {
                var user = this.Authenticate().User;
                var now = DateTime.UtcNow;
                return this.library.Loans
                    .Where(l => l.UserId == user.Id && !l.Returned && l.ExpirationUtc > now)
                    .Select(l => ToContract(l, eLibraryOffset))
                    .ToArray();
            }
        }

        public StreamResponse GetCoverArtStream(ContentRequest request)
        {
            lock (this.library)
            {
                this.Authenticate();
                var content = this.library.FindContent(request.Barcode, request.SubBarcode, request.Scheme);
                if (content == null)
                    throw Fault<ContentNotFound>("No content " + request.Barcode + "/" + request.SubBarcode + ".");
                if (content.CoverPath == null || !File.Exists(content.CoverPath))
                    throw Fault<CoverArtNotFound>("The content has no cover.");

                var bytes = File.ReadAllBytes(content.CoverPath);
                return new StreamResponse(bytes.Length, new MemoryStream(bytes));
            }
        }

        public MediaStreamResponse GetMediaStream(MediaStreamRequest request)
        {
            return this.ServeMedia(request, null, true);
        }

        public MediaStreamResponse GetMediaFragmentStream(MediaStreamRequest request)
        {
            return this.ServeMedia(request, DefaultFragmentLength, false);
        }

        public Notification[] GetNotifications()
        {
            lock (this.library)
            {
                var user = this.Authenticate().User;
                return this.library.Notices
                    .Where(n => n.UserId == user.Id && !n.Deleted)
                    .OrderByDescending(n => n.CreatedUtc)
                    .Select(n => new Notification
                    {
                        NotificationId = n.Id,
                        Created = n.CreatedUtc.ToLocalTime(),
                        IsMessageRead = n.Read,
                        Message = n.Message,
                        Type = (NotificationType)Enum.Parse(typeof(NotificationType), n.Type),
                    })
                    .ToArray();
            }
        }

        public void DeleteNotification(int notificationId)
        {
            lock (this.library)
            {
                this.FindNotice(notificationId).Deleted = true;
            }
        }

        public void MarkNotificationAsRead(int notificationId)
        {
            lock (this.library)
            {
                this.FindNotice(notificationId).Read = true;
            }
        }

        public DeviceModelDescriptor[] GetDeviceModels(string version)
        {
            lock (this.library)
            {
                return this.library.DeviceModels
                    .Select(d => new DeviceModelDescriptor
                    {
                        Name = d.Name,
                        VendorName = d.VendorName,
                        VendorId = d.VendorId,
                        ProductID = d.ProductId,
                        SupportedMediaTypes = (SupportedMediaTypes)Enum.Parse(typeof(SupportedMediaTypes), d.MediaTypes),
                        ContentPath = d.ContentPath,
                        ImageUrl = d.ImageUrl,
                    })
                    .ToArray();
            }
        }

        public void DoReturnContents(int rentalId, string barcode, string subBarcode)
        {
            lock (this.library)
            {
                // The contract declares no fault here, so the refusals go as untyped faults.
                var user = this.SessionUser();
                var loan = this.library.Loans.FirstOrDefault(l => l.Id == rentalId && l.UserId == user.Id);
                if (loan == null || loan.Content.Barcode != barcode || (loan.Content.SubBarcode ?? string.Empty) != (subBarcode ?? string.Empty))
                    throw Untyped("ContentNotFound", "No loan " + rentalId + " of " + barcode + "/" + subBarcode + ".");
                if (loan.Returned)
                    throw Untyped("ContentAlreadyReturned", "The loan was returned already.");

                loan.Returned = true;
            }
        }

        public string[] GetServiceVersion()
        {
            return this.library.Versions;
        }

        private MediaStreamResponse ServeMedia(MediaStreamRequest request, long? defaultLength, bool whole)
        {
            MediaRecord media;
            lock (this.library)
            {
                var user = this.Authenticate().User;
                var content = this.library.FindContent(request.Barcode, request.SubBarcode, request.Scheme);
                if (content == null)
                    throw Fault<ContentNotFound>("No content " + request.Barcode + "/" + request.SubBarcode + ".");

                var loans = this.library.Loans.Where(l => l.UserId == user.Id && l.Content == content).ToList();
                if (!loans.Any(l => !l.Returned && l.ExpirationUtc > DateTime.UtcNow))
                {
                    if (loans.Any())
                        throw Fault<ContentAlreadyReturned>("The loan was returned or has expired.");
                    if (whole)
                        throw Fault<NotARentStatus>("The content is not on loan to " + user.Id + ".");
                    throw Fault<ContentNotFound>("The content is not on loan to " + user.Id + ".");
                }

                media = content.Media.FirstOrDefault(m => m.Id == request.MediaId);
                if (media == null || !File.Exists(media.FilePath))
                    throw Fault<MediaNotFound>("No medium " + request.MediaId + ".");
            }

            using (var file = File.OpenRead(media.FilePath))
            {
                // A part of an older version cannot be continued: start again from the beginning.
                var start = request.MediaVersion.HasValue && request.MediaVersion != media.Version ? 0 : request.StartPosition;
                if (start < 0 || start > file.Length)
                    throw Untyped("InvalidRequest", "StartPosition " + start + " is outside the medium.");

                var count = Math.Min(file.Length - start, request.MaxDataLength ?? defaultLength ?? file.Length);
                var buffer = new byte[count];
                file.Position = start;
                for (var read = 0; read < count; )
                    read += file.Read(buffer, read, (int)count - read);
                return new MediaStreamResponse(count, file.Length, media.Version, start, new MemoryStream(buffer));
            }
        }

        private static ContentRental ToContract(LoanRecord loan, TimeSpan offset)
        {
            return new ContentRental
            {
                RentalId = loan.Id,
                Rent = DateTime.SpecifyKind(loan.RentUtc + offset, DateTimeKind.Unspecified),
                Expiration = DateTime.SpecifyKind(loan.ExpirationUtc + offset, DateTimeKind.Unspecified),
                Content = ToContract(loan.Content),
            };
        }

        private static ContentInfo ToContract(ContentRecord c)
        {
            return new ContentInfo
            {
                ContentId = new ContentIdentifier { Barcode = c.Barcode, SubBarcode = c.SubBarcode, Scheme = c.Scheme },
                Title = c.Title,
                SubTitle = c.SubTitle,
                Author = c.Author,
                Translator = c.Translator,
                Publisher = c.Publisher,
                PublishDate = c.PublishDate,
                Media = c.Media.Select(ToContract).ToArray(),
            };
        }

        private static Media ToContract(MediaRecord m)
        {
            Media media;
            switch (m.Kind)
            {
                case "pdf": media = new PdfBook(); break;
                case "epub": media = new EpubBook(); break;
                case "audio": media = new AudioMedia { PlayTime = m.PlayTime }; break;
                case "video": media = new VideoMedia { PlayTime = m.PlayTime }; break;
                case "flash": media = new FlashMedia { PlayTime = m.PlayTime }; break;
                default: throw new InvalidDataException("Unknown media kind " + m.Kind + ".");
            }
            media.MediaId = m.Id;
            media.Version = m.Version;
            media.Size = new FileInfo(m.FilePath).Length;
            media.TypeExtension = Path.GetExtension(m.FilePath).TrimStart('.');
            media.DrmProvider = m.DrmProvider;
            return media;
        }

        private NoticeRecord FindNotice(int notificationId)
        {
            var user = this.Authenticate().User;
            var notice = this.library.Notices.FirstOrDefault(n => n.Id == notificationId && n.UserId == user.Id && !n.Deleted);
            if (notice == null)
                // NotificationNotFound is declared on no operation, so it goes as an untyped fault.
                throw Untyped("NotificationNotFound", "No notice " + notificationId + ".");
            return notice;
        }

        private void StartSession(UserRecord user, string machineHash, bool overwriteMachineHash)
        {
            // The first machine is registered; another one takes over only when asked to, else its calls fault.
            if (user.MachineHash == null || overwriteMachineHash)
                user.MachineHash = machineHash;

            var id = Guid.NewGuid().ToString("N");
            this.sessions.Add(id, new Session { User = user, MachineHash = machineHash });
            SetCookie(SessionCookie + "=" + id + "; path=/");
        }

        private Session Authenticate()
        {
            var id = SessionId();
            Session session;
            if (id == null || !this.sessions.TryGetValue(id, out session))
                throw Fault<Unauthenticated>("Not signed in.");
            if (session.MachineHash != session.User.MachineHash)
                throw Fault<PcKeyNotMatched>("The account is in use on another machine.");
            return session;
        }

        private UserRecord SessionUser()
        {
            var id = SessionId();
            Session session;
            if (id == null || !this.sessions.TryGetValue(id, out session))
                throw Untyped("Unauthenticated", "Not signed in.");
            return session.User;
        }

        private string Decrypt(string password)
        {
            try
            {
                using (var des = DES.Create())
                using (var decryptor = des.CreateDecryptor(this.desKey, this.desIV))
                {
                    var cipher = Convert.FromBase64String(password);
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                }
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException)
            {
                return null;
            }
        }

        private static string SessionId()
        {
            object property;
            if (!OperationContext.Current.IncomingMessageProperties.TryGetValue(HttpRequestMessageProperty.Name, out property))
                return null;

            var cookies = ((HttpRequestMessageProperty)property).Headers[HttpRequestHeader.Cookie] ?? string.Empty;
            return cookies.Split(';')
                .Select(c => c.Trim())
                .Where(c => c.StartsWith(SessionCookie + "=", StringComparison.Ordinal))
                .Select(c => c.Substring(SessionCookie.Length + 1))
                .FirstOrDefault(c => c.Length > 0);
        }

        private static void SetCookie(string cookie)
        {
            var properties = OperationContext.Current.OutgoingMessageProperties;
            object property;
            if (!properties.TryGetValue(HttpResponseMessageProperty.Name, out property))
            {
                property = new HttpResponseMessageProperty();
                properties.Add(HttpResponseMessageProperty.Name, property);
            }
            ((HttpResponseMessageProperty)property).Headers[HttpResponseHeader.SetCookie] = cookie;
        }

        private static FaultException<T> Fault<T>(string reason) where T : new()
        {
            return new FaultException<T>(new T(), new FaultReason(reason));
        }

        private static FaultException Untyped(string code, string reason)
        {
            return new FaultException(new FaultReason(reason), FaultCode.CreateSenderFaultCode(code, FaultNamespace));
        }
    }
}
