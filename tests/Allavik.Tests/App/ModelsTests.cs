using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Serialization;
using Allavik.ELibrary;
using Allavik.ELibrary.Models.Service;
using Allavik.Pattern.Mvvm.ApplicationServices;
using Xunit;

namespace Allavik.Tests
{
    /// <summary>
    /// The app's models that load under Mono: the state repository and the global objects saved through it, the
    /// read-books list, download progress texts, the launcher's server list, and the loan data contract.
    /// </summary>
    [Collection("ApplicationServiceManager")]
    public class ModelsTests : IDisposable
    {
        private readonly string root;

        public ModelsTests()
        {
            this.root = Path.Combine(Path.GetTempPath(), "allavik-appdata-" + Guid.NewGuid().ToString("N"));
            // The state repository finds its storage through this static registration. MediaTests
            // shares the collection, so xUnit never runs the two classes in parallel.
            ApplicationServiceManager.Register<IStorageManager>(new TemporaryStorage(this.root));
        }

        public void Dispose()
        {
            // Both are cleared, so no later test finds a registration pointing at a deleted
            // folder.
            ApplicationServiceManager.Register<IStorageManager>(null);
            ApplicationServiceManager.Register<IStateRepository>(null);
            // The root exists only once something has been written through the storage.
            if (Directory.Exists(this.root))
            {
                Directory.Delete(this.root, true);
            }
        }

        #region State

        [Fact]
        public void StateRepositoryReadsBackWhatItWrote()
        {
            var repository = new StateRepository();

            repository.Set(new UserInfoState { IsCloseToTray = true, IsWindowTopmost = true }, "App", "UserInfo");
            var state = repository.Get<UserInfoState>("App", "UserInfo");

            // The path parts become folders under the storage root.
            Assert.True(File.Exists(Path.Combine(this.root, "App", "UserInfo")));
            Assert.True(state.IsCloseToTray);
            Assert.True(state.IsWindowTopmost);
            // Not set, so it reads back as the default false.
            Assert.False(state.IsCloseToExit);
        }

        [Fact]
        public void StateThatIsNotThereOrUnreadableIsNull()
        {
            var repository = new StateRepository();
            Directory.CreateDirectory(Path.Combine(this.root, "App"));
            File.WriteAllText(Path.Combine(this.root, "App", "Broken"), "not a state");

            Assert.Null(repository.Get<UserInfoState>("App", "Missing"));
            // An unreadable file gives null, just as a missing one does.
            Assert.Null(repository.Get<UserInfoState>("App", "Broken"));
        }

        [Fact]
        public void StateRepositoryWithoutStorageRefuses()
        {
            ApplicationServiceManager.Register<IStorageManager>(null);
            var repository = new StateRepository();

            Assert.Throws<InvalidOperationException>(() => repository.Get<UserInfoState>("App", "UserInfo"));
            // Set checks the name before it needs storage. Otherwise this would throw
            // InvalidOperationException, as Get does.
            Assert.Throws<ArgumentException>(() => repository.Set(new UserInfoState(), "App", null));
        }

        [Fact]
        public void GlobalObjectIsSavedToTheRepositoryOnlyWhenSet()
        {
            var repository = new StateRepository();
            ApplicationServiceManager.Register<IStateRepository>(repository);
            var manager = new ApplicationGlobalObjectManager();

            // Nothing has been set yet, so nothing is written.
            manager.SaveToRepository<UsedContentInfo>(new[] { "App", "UsedContentInfo" });
            Assert.False(File.Exists(Path.Combine(this.root, "App", "UsedContentInfo")));

            var used = new UsedContentInfo();
            used.AddContent("LIB01", "reader", "PB-000101");
            manager.Set(used);
            manager.SaveToRepository<UsedContentInfo>(new[] { "App", "UsedContentInfo" });

            var saved = repository.Get<UsedContentInfo>("App", "UsedContentInfo");
            Assert.True(saved.IsUsed("LIB01", "reader", "PB-000101"));
            // Get hands back the very instance that was set.
            Assert.Same(used, manager.Get<UsedContentInfo>());
        }

        [Fact]
        public void UsedContentIsKeptPerServiceAndUser()
        {
            var used = new UsedContentInfo();

            used.AddContent("LIB01", "reader", "PB-000101");
            // Adding the same service, user and content again keeps one entry.
            used.AddContent("LIB01", "reader", "PB-000101");

            Assert.Single(used.UsedContents);
            Assert.True(used.IsUsed("LIB01", "reader", "PB-000101"));
            // A different user or service counts as unused.
            Assert.False(used.IsUsed("LIB01", "guest", "PB-000101"));
            Assert.False(used.IsUsed("LIB02", "reader", "PB-000101"));
        }

        #endregion

        #region DownloadProgress

        [Fact]
        public void DownloadingShowsBothSizesInTheUnitOfTheWhole()
        {
            // Invariant culture, so the decimal separator is a dot.
            WithCulture(CultureInfo.InvariantCulture, () =>
            {
                // The total of 2147483648 B is 2.0 GB and the received 536870912 B is 0.5 GB,
                // shown in the unit of the total. 536870912 / 2147483648 = 0.25, which is 25.0%.
                var progress = DownloadProgress.Downloading(2147483648L, 536870912L);

                Assert.Equal("다운로드 중", progress.ProcessDisplayText);
                Assert.Equal("2.0 GB", progress.SizeDisplayText);
                Assert.Equal("0.5 GB", progress.ReceivedDisplayText);
                Assert.Equal("25.0%", progress.PercentageDisplayText);
                Assert.Equal("0.25", progress.RatioDisplayText);
            });
        }

        [Fact]
        public void ProgressWithoutSizeHasNoRatioAndTakesItsUnitFromReceived()
        {
            WithCulture(CultureInfo.InvariantCulture, () =>
            {
                var completed = DownloadProgress.Completed(1024);
                var preparing = DownloadProgress.Preparing;

                Assert.Equal("완료", completed.ProcessDisplayText);
                // With no total, the unit comes from the received size, and 1024 B stays in bytes.
                Assert.Equal("1024 B", completed.ReceivedDisplayText);
                Assert.Equal(string.Empty, completed.PercentageDisplayText);
                Assert.Equal(string.Empty, completed.SizeDisplayText);
                Assert.Equal("준비 중", preparing.ProcessDisplayText);
                Assert.Equal(string.Empty, preparing.ReceivedDisplayText);
                Assert.Equal("Failed", DownloadProgress.Failed("x").ProcessDisplayText);
                // Failures compare equal whatever their message. Downloads with different received
                // bytes differ.
                Assert.Equal(DownloadProgress.Failed("x"), DownloadProgress.Failed("y"));
                Assert.NotEqual(DownloadProgress.Downloading(10, 5), DownloadProgress.Downloading(10, 6));
            });
        }

        #endregion

        #region Launcher files

        [Fact]
        public void ServerListShippedBesideTheProgramNamesTheStandInOnLocalhost()
        {
            // The serializer's root namespace must match the one the shipped file uses, or
            // Deserialize rejects the root element.
            var serializer = new XmlSerializer(typeof(ServicesSource), "http://schemas.datacontract.org/2004/07/Allavik.ELibrary.Interlock");
            ServicesSource source;
            // The file is read from the test output folder, so the build must copy it there.
            using (var stream = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LaunchInfo", "ServerList.xml")))
            {
                source = (ServicesSource)serializer.Deserialize(stream);
            }

            var descriptor = source.Services.Single();
            IService service = descriptor;
            Assert.Equal("LIB01", service.ServiceId);
            // The interface member Name returns the descriptor's ServiceName.
            Assert.Equal(descriptor.ServiceName, service.Name);
            Assert.Equal(new Uri("http://127.0.0.1:8731/ELibrary/ServiceFront"), new Uri(descriptor.ServiceUrl));
            Assert.True(descriptor.AuthenticationRequiresPassword);
            Assert.False(service.ProvidesInstanceContents);
        }

        #endregion

        #region Data contracts

        [Fact]
        public void LoanKeepsItsMediaKindsAndContentIdentityThroughTheContract()
        {
            var rental = new ContentRental
            {
                RentalId = 1001,
                Rent = new DateTime(2026, 12, 10),
                Content = new ContentInfo
                {
                    ContentId = new ContentIdentifier { Barcode = "PB-0001", SubBarcode = "01", Scheme = "ISBN" },
                    Title = "작은 PDF 책",
                    Media = new Media[]
                    {
                        new PdfBook { MediaId = "PB-0001-PDF", Version = 3, Size = 664, TypeExtension = "pdf" },
                        new AudioMedia { MediaId = "PB-0001-MP3", PlayTime = TimeSpan.FromMinutes(3) },
                    },
                },
            };

            IContentRental first = RoundTrip(rental);
            // Two round trips of the same rental give two separate identifier objects.
            IContentRental second = RoundTrip(rental);

            Assert.Equal(1001, first.RentalId);
            // The concrete PdfBook type survives the contract, not just the interface.
            Assert.IsType<PdfBook>(first.Content.Media<IPdfBook>().Single());
            Assert.Equal(TimeSpan.FromMinutes(3), first.Content.Media<IPlayable>().Single().PlayTime);
            Assert.False(first.Content.HasMedia<IEpubBook>());
            // Version is a long.
            Assert.Equal(3L, first.Content.Media.First().Version);
            object firstId = first.Content.ContentId;
            object secondId = second.Content.ContentId;
            Assert.NotSame(firstId, secondId);
            // == on the object variables would compare references. The casts choose
            // ContentIdentifier's operator, which here holds for two distinct objects.
            Assert.True((ContentIdentifier)firstId == (ContentIdentifier)secondId);
            Assert.Equal("PB-0001", ((ContentIdentifier)firstId).Barcode);
        }

        private static ContentRental RoundTrip(ContentRental rental)
        {
            var serializer = new DataContractSerializer(typeof(ContentRental));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, rental);
                // Rewound so that ReadObject reads what WriteObject has just written.
                stream.Position = 0;
                return (ContentRental)serializer.ReadObject(stream);
            }
        }

        #endregion

        private static void WithCulture(CultureInfo culture, Action action)
        {
            var previous = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = culture;
            try
            {
                action();
            }
            finally
            {
                // Restored in finally, so a failing assertion does not leave the culture changed
                // on this thread.
                Thread.CurrentThread.CurrentCulture = previous;
            }
        }

        /// <summary>
        /// Storage in a temporary folder (the app's storage lies beside the exe, here the test host).
        /// </summary>
        private class TemporaryStorage : IStorageManager
        {
            private readonly string basePath;

            public TemporaryStorage(string basePath)
            {
                this.basePath = basePath;
            }

            public bool FileExists(string relativePath)
            {
                return File.Exists(this.FullPath(relativePath));
            }

            public string FullPath(string relativePath)
            {
                return Path.Combine(this.basePath, relativePath);
            }

            public Stream OpenFile(string relativePath, FileMode mode, FileAccess access, FileShare share)
            {
                var path = this.FullPath(relativePath);
                // The repository writes into subfolders such as App that may not exist yet.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                return File.Open(path, mode, access, share);
            }

            public void RemoveFile(string relativePath)
            {
                File.Delete(this.FullPath(relativePath));
            }
        }
    }
}
