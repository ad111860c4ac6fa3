using System;
using System.IO;
using System.Threading;
using Allavik.ELibrary.Models.Service;
using Allavik.ELibrary.Views;
using Allavik.ELibrary.WindowsMedia;
using Allavik.Pattern.Mvvm;
using Allavik.Pattern.Mvvm.ApplicationServices;
using TagLib;
using TagLib.Id3v2;
using Xunit;

namespace Allavik.Tests
{
    /// <summary>
    /// Lyrics read from the ID3 tags of MP3 files the tests write, and the media sources the player
    /// window receives.
    /// </summary>
    [Collection("ApplicationServiceManager")]
    public class MediaTests : IDisposable
    {
        private readonly string folder;

        public MediaTests()
        {
            this.folder = Path.Combine(Path.GetTempPath(), "allavik-media-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        /// <summary>
        /// Writes an MP3 of silent MPEG-1 Layer III frames (128 kbit/s, 44.1 kHz) and then the given
        /// ID3v2 frames, if any.
        /// </summary>
        private string WriteMp3(params Frame[] frames)
        {
            var path = Path.Combine(this.folder, Guid.NewGuid().ToString("N") + ".mp3");
            // 417 bytes is the length of one frame at 128 kbit/s and 44.1 kHz with no padding: 144
            // × 128000 / 44100 = 417.96, rounded down. The rest of the frame stays zero.
            var frame = new byte[417];
            frame[0] = 0xFF;
            frame[1] = 0xFB;
            frame[2] = 0x90;
            using (var stream = System.IO.File.Create(path))
            {
                for (var i = 0; i < 40; i++)
                {
                    stream.Write(frame, 0, frame.Length);
                }
            }

            // With no frames, no tag is written, so the file has no ID3v2 tag at all.
            if (frames.Length > 0)
            {
                using (var file = TagLib.File.Create(path))
                {
                    // true creates the ID3v2 tag when the file has none.
                    var tag = (TagLib.Id3v2.Tag)file.GetTag(TagTypes.Id3v2, true);
                    foreach (var f in frames)
                    {
                        tag.AddFrame(f);
                    }
                    file.Save();
                }
            }
            return path;
        }

        private static SynchronisedLyricsFrame Sylt(TimestampFormat format, params SynchedText[] texts)
        {
            // Empty description and language kor, stored as UTF-16 so the Hangul text is kept.
            return new SynchronisedLyricsFrame("", "kor", SynchedTextType.Lyrics, StringType.UTF16)
            {
                Format = format,
                Text = texts,
            };
        }

        private static UnsynchronisedLyricsFrame Uslt(string text)
        {
            return new UnsynchronisedLyricsFrame("", "kor", StringType.UTF16) { Text = text };
        }

        #region AudioTagInfo

        [Fact]
        public void SynchronisedLyricsFollowThePlaybackPosition()
        {
            var path = this.WriteMp3(
                Sylt(TimestampFormat.AbsoluteMilliseconds, new SynchedText(2500, "둘"), new SynchedText(1000, "하나")),
                Uslt("하나\n둘"));

            var info = new AudioTagInfo(path);

            Assert.True(info.HasTagInfo);
            Assert.True(info.Lyrics.HasSynchronisedLyrics);
            Assert.Equal("하나\n둘", info.Lyrics.UnsynchronisedLyrics);
            // 999 ms lies before the first timestamp, so no syllable is current yet.
            info.Lyrics.Update(999);
            Assert.Null(info.Lyrics.CurrentSyllable);
            info.Lyrics.Update(1000);
            Assert.Equal("하나", info.Lyrics.CurrentSyllable.SyllableText);
            // Past the last timestamp, the last syllable stays current.
            info.Lyrics.Update(83400);
            Assert.Equal("둘", info.Lyrics.CurrentSyllable.SyllableText);
        }

        [Fact]
        public void PlainLyricsWithoutTimingAreNotSynchronised()
        {
            var path = this.WriteMp3(Uslt("가사 한 줄"));

            var info = new AudioTagInfo(path);

            Assert.True(info.HasTagInfo);
            Assert.True(info.Lyrics.HasUnsynchronisedLyrics);
            Assert.False(info.Lyrics.HasSynchronisedLyrics);
            Assert.Equal("가사 한 줄", info.Lyrics.UnsynchronisedLyrics);
        }

        [Fact]
        public void LyricsTimedInMpegFramesAreNotUsedForSynchronisation()
        {
            // Only millisecond timestamps are used. With no USLT frame either, neither kind of
            // lyrics is reported.
            var path = this.WriteMp3(Sylt(TimestampFormat.AbsoluteMpegFrames, new SynchedText(10, "하나")));

            var info = new AudioTagInfo(path);

            Assert.True(info.HasTagInfo);
            Assert.False(info.Lyrics.HasSynchronisedLyrics);
            Assert.False(info.Lyrics.HasUnsynchronisedLyrics);
        }

        [Fact]
        public void FileWithoutTagGivesNoLyrics()
        {
            var info = new AudioTagInfo(this.WriteMp3());

            Assert.False(info.HasTagInfo);
            Assert.Null(info.Lyrics);
        }

        [Fact]
        public void FileThatIsNoAudioGivesNoLyrics()
        {
            var path = Path.Combine(this.folder, "notes.mp3");
            // AudioTagInfo reports no tag for a file that is not audio rather than throwing.
            System.IO.File.WriteAllText(path, "not an audio file");

            var info = new AudioTagInfo(path);

            Assert.False(info.HasTagInfo);
        }

        [Fact]
        public void PriceTooShortForACodeAndAValueIsNotValid()
        {
            // The three bytes hold just a currency code, with no value after it.
            var price = new Tags.ID3.ID3v2Frames.Price(new TagStream(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("USD"))), 3);

            Assert.False(price.IsValid);
        }

        #endregion

        #region Media sources

        private static ContentRental CreateRental(Media media)
        {
            return new ContentRental
            {
                RentalId = 3,
                Content = new ContentInfo
                {
                    ContentId = new ContentIdentifier { Barcode = "B1", SubBarcode = "S1" },
                    Title = "노래",
                    Media = new Media[] { media },
                },
            };
        }

        /// <summary>
        /// IServiceManager names WPF types: Mono cannot load a class or a proxy implementing it, so only
        /// the path without a registered service manager runs here.
        /// </summary>
        [Fact]
        public void MediaSourceIsNotMadeWithoutAServiceManager()
        {
            var media = new AudioMedia { MediaId = "M1" };

            // Create returns null rather than throwing. The shared collection keeps other tests
            // that register services from running at the same time.
            Assert.Null(WindowsMediaSource.Create(CreateRental(media), media, new Progress()));
        }

        #endregion

        #region Fakes

        private class Progress : IProgressMonitor
        {
            public object Header { get; set; }

            public CancellationToken CancellationToken
            {
                get { return CancellationToken.None; }
            }

            public void Report(object value)
            {
            }
        }

        #endregion
    }
}
