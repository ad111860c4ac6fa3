namespace Allavik.ELibrary.WindowsMedia
{
	using System;
	using System.Linq;
	using TagLib;
	using TagLib.Id3v2;

	/// <summary>
	/// The ID3v2 tag of an audio file, as far as the lyrics are concerned. A file without a tag, or
	/// one that cannot be read, gives HasTagInfo false and no Lyrics instead of an exception.
	/// </summary>
	public class AudioTagInfo
	{
		static AudioTagInfo()
		{
			// Korean tags often keep the system code page in frames marked as Latin-1; they are
			// read with the system's default encoding.
			ByteVector.UseBrokenLatin1Behavior = true;
		}

		public AudioTagInfo(string path)
		{
			try
			{
				using (var file = TagLib.File.Create(path))
				{
					// The library keeps an empty ID3v2 tag in memory for every MP3, so only a tag
					// read from the file counts.
					var tag = file.GetTag(TagTypes.Id3v2, false) as TagLib.Id3v2.Tag;
					if (tag != null && (file.TagTypesOnDisk & TagTypes.Id3v2) != 0)
					{
						this.Lyrics = new AudioLyrics(tag);
					}
				}
			}
			catch (CorruptFileException)
			{
			}
			catch (UnsupportedFormatException)
			{
			}
		}

		/// <summary>
		/// True when the file holds an ID3v2 tag; Lyrics is then not null.
		/// </summary>
		public bool HasTagInfo
		{
			get { return this.Lyrics != null; }
		}

		public AudioLyrics Lyrics { get; private set; }
	}

	/// <summary>
	/// The plain lyrics (USLT) and the synchronised lyrics (SYLT, timed in milliseconds) of a tag.
	/// Synchronised lyrics timed in MPEG frames are not used.
	/// </summary>
	public class AudioLyrics
	{
		private readonly LyricSyllable[] syllables;

		internal AudioLyrics(TagLib.Id3v2.Tag tag)
		{
			var plain = tag.GetFrames<UnsynchronisedLyricsFrame>()
				.Select(frame => frame.Text)
				.FirstOrDefault(text => !string.IsNullOrEmpty(text));
			this.UnsynchronisedLyrics = plain ?? string.Empty;

			var synchronised = tag.GetFrames<SynchronisedLyricsFrame>()
				.FirstOrDefault(frame => frame.Format == TimestampFormat.AbsoluteMilliseconds && frame.Text.Length > 0);
			this.syllables = synchronised == null
				? new LyricSyllable[0]
				: synchronised.Text
					.OrderBy(text => text.Time)
					.Select(text => new LyricSyllable(text.Time, text.Text))
					.ToArray();
		}

		public bool HasSynchronisedLyrics
		{
			get { return this.syllables.Length > 0; }
		}

		public bool HasUnsynchronisedLyrics
		{
			get { return this.UnsynchronisedLyrics.Length > 0; }
		}

		public string UnsynchronisedLyrics { get; private set; }

		/// <summary>
		/// The syllable shown at the last Update: the last one whose time is not after that position,
		/// or null before the first one.
		/// </summary>
		public LyricSyllable CurrentSyllable { get; private set; }

		/// <summary>
		/// Moves CurrentSyllable to the playback position, given in milliseconds.
		/// </summary>
		public void Update(uint position)
		{
			this.CurrentSyllable = this.syllables.LastOrDefault(syllable => syllable.Time <= position);
		}
	}

	/// <summary>
	/// One entry of the synchronised lyrics: its text and its time in milliseconds.
	/// </summary>
	public class LyricSyllable
	{
		internal LyricSyllable(long time, string syllableText)
		{
			this.Time = time;
			this.SyllableText = syllableText;
		}

		public long Time { get; private set; }

		public string SyllableText { get; private set; }
	}
}
