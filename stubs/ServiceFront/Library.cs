// Stand-in for the library's WCF service: the library's records, read from the data folder (Data/library.xml).
namespace Allavik.ELibrary.Service.StandIn
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// A user who can sign in, with the machine hash registered for the account.
    /// </summary>
    internal class UserRecord
    {
        public string Id;
        public string Password;
        public string Name;
        public string MachineHash;
    }

    /// <summary>
    /// A medium of a content and the file that holds it.
    /// </summary>
    internal class MediaRecord
    {
        public string Id;
        public string Kind;
        public string FilePath;
        public long Version;
        public string DrmProvider;
        public TimeSpan PlayTime;
    }

    /// <summary>
    /// A content of the library with its cover and media.
    /// </summary>
    internal class ContentRecord
    {
        public string Barcode;
        public string SubBarcode;
        public string Scheme;
        public string Title;
        public string SubTitle;
        public string Author;
        public string Translator;
        public string Publisher;
        public DateTime? PublishDate;
        public string CoverPath;
        public List<MediaRecord> Media = new List<MediaRecord>();
    }

    /// <summary>
    /// A loan of a content to a user.
    /// </summary>
    internal class LoanRecord
    {
        public int Id;
        public string UserId;
        public ContentRecord Content;
        public DateTime RentUtc;
        public DateTime ExpirationUtc;
        public bool Returned;
    }

    /// <summary>
    /// A login ticket: one-time when the launcher's, reusable and bound to a machine when issued to a signed-in user.
    /// </summary>
    internal class TicketRecord
    {
        public string Token;
        public string UserId;
        public int? LoanId;
        public string MediaId;
        public bool Issued;
        public string MachineHash;
    }

    /// <summary>
    /// A notice to a user.
    /// </summary>
    internal class NoticeRecord
    {
        public int Id;
        public string UserId;
        public string Type;
        public DateTime CreatedUtc;
        public string Message;
        public bool Read;
        public bool Deleted;
    }

    /// <summary>
    /// A reader model the library supports.
    /// </summary>
    internal class DeviceModelRecord
    {
        public string Name;
        public string VendorName;
        public int VendorId;
        public int ProductId;
        public string MediaTypes;
        public string ContentPath;
        public string ImageUrl;
    }

    /// <summary>
    /// Everything the stand-in serves; callers lock the instance while they read or change it.
    /// </summary>
    internal class Library
    {
        public readonly string[] Versions;
        public readonly Dictionary<string, UserRecord> Users = new Dictionary<string, UserRecord>();
        public readonly List<ContentRecord> Contents = new List<ContentRecord>();
        public readonly List<LoanRecord> Loans = new List<LoanRecord>();
        public readonly Dictionary<string, TicketRecord> Tickets = new Dictionary<string, TicketRecord>();
        public readonly List<NoticeRecord> Notices = new List<NoticeRecord>();
        public readonly List<DeviceModelRecord> DeviceModels = new List<DeviceModelRecord>();

        /// <summary>
        /// Reads <c>library.xml</c> of <paramref name="folder"/>; day offsets count from now.
        /// </summary>
        public Library(string folder)
        {
            var now = DateTime.UtcNow;
            var root = XDocument.Load(Path.Combine(folder, "library.xml")).Root;

            this.Versions = ((string)root.Attribute("versions") ?? "1.0").Split(',');

            foreach (var e in root.Elements("Users").Elements("User"))
            {
                var user = new UserRecord { Id = (string)e.Attribute("id"), Password = (string)e.Attribute("password"), Name = (string)e.Attribute("name") };
                this.Users.Add(user.Id, user);
            }

            foreach (var e in root.Elements("Contents").Elements("Content"))
            {
                var cover = (string)e.Attribute("cover");
                var content = new ContentRecord
                {
                    Barcode = (string)e.Attribute("barcode"),
                    SubBarcode = (string)e.Attribute("subBarcode"),
                    Scheme = (string)e.Attribute("scheme"),
                    Title = (string)e.Attribute("title"),
                    SubTitle = (string)e.Attribute("subTitle"),
                    Author = (string)e.Attribute("author"),
                    Translator = (string)e.Attribute("translator"),
                    Publisher = (string)e.Attribute("publisher"),
                    PublishDate = (DateTime?)e.Attribute("published"),
                    CoverPath = cover == null ? null : Path.Combine(folder, cover),
                };
                foreach (var m in e.Elements("Media"))
                {
                    content.Media.Add(new MediaRecord
                    {
                        Id = (string)m.Attribute("id"),
                        Kind = (string)m.Attribute("kind"),
                        FilePath = Path.Combine(folder, (string)m.Attribute("file")),
                        Version = (long)m.Attribute("version"),
                        DrmProvider = (string)m.Attribute("drm"),
                        PlayTime = m.Attribute("playTime") == null ? TimeSpan.Zero : TimeSpan.Parse((string)m.Attribute("playTime"), CultureInfo.InvariantCulture),
                    });
                }
                this.Contents.Add(content);
            }

            foreach (var e in root.Elements("Loans").Elements("Loan"))
            {
                this.Loans.Add(new LoanRecord
                {
                    Id = (int)e.Attribute("id"),
                    UserId = (string)e.Attribute("user"),
                    Content = this.Contents.Single(c => c.Barcode == (string)e.Attribute("content")),
                    RentUtc = now.AddDays((double)e.Attribute("rent")),
                    ExpirationUtc = now.AddDays((double)e.Attribute("expiration")),
                });
            }

            foreach (var e in root.Elements("Tickets").Elements("Ticket"))
            {
                var ticket = new TicketRecord { Token = (string)e.Attribute("token"), UserId = (string)e.Attribute("user"), LoanId = (int?)e.Attribute("loan"), MediaId = (string)e.Attribute("media") };
                this.Tickets.Add(ticket.Token, ticket);
            }

            foreach (var e in root.Elements("Notices").Elements("Notice"))
            {
                this.Notices.Add(new NoticeRecord
                {
                    Id = (int)e.Attribute("id"),
                    UserId = (string)e.Attribute("user"),
                    Type = (string)e.Attribute("type"),
                    CreatedUtc = now.AddDays((double)e.Attribute("created")),
                    Read = (bool)e.Attribute("read"),
                    Message = e.Value,
                });
            }

            foreach (var e in root.Elements("DeviceModels").Elements("DeviceModel"))
            {
                this.DeviceModels.Add(new DeviceModelRecord
                {
                    Name = (string)e.Attribute("name"),
                    VendorName = (string)e.Attribute("vendorName"),
                    VendorId = Convert.ToInt32((string)e.Attribute("vendorId"), 16),
                    ProductId = Convert.ToInt32((string)e.Attribute("productId"), 16),
                    MediaTypes = (string)e.Attribute("mediaTypes"),
                    ContentPath = (string)e.Attribute("contentPath"),
                    // The stand-in runs on the program's machine (127.0.0.1), so the image is a file of the data folder.
                    ImageUrl = e.Attribute("image") == null ? null : new Uri(Path.GetFullPath(Path.Combine(folder, (string)e.Attribute("image")))).AbsoluteUri,
                });
            }
        }

        /// <summary>
        /// The content with this identifier; a null scheme matches any.
        /// </summary>
        public ContentRecord FindContent(string barcode, string subBarcode, string scheme)
        {
            return this.Contents.FirstOrDefault(c => c.Barcode == barcode
                && (c.SubBarcode ?? string.Empty) == (subBarcode ?? string.Empty)
                && (scheme == null || c.Scheme == scheme));
        }
    }
}
