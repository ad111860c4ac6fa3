namespace Allavik.ELibrary.WindowsMedia
{
	using System;
	using System.ComponentModel;
	using AxWMPLib;
	using WMPLib;

	/// <summary>
	/// The media the player holds now: its name and duration, read from the player each time.
	/// </summary>
	public class MediaItem : IMediaItem, INotifyPropertyChanged
	{
		private readonly IWMPMedia media;

		private MediaItem(IWMPMedia media)
		{
			this.media = media;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Returns null while the player holds no media.
		/// </summary>
		public static MediaItem FromPlayer(AxWindowsMediaPlayer player)
		{
			var media = player.currentMedia;
			return media == null ? null : new MediaItem(media);
		}

		public string Name
		{
			get { return this.media.name; }
		}

		public TimeSpan Duration
		{
			get { return TimeSpan.FromSeconds(this.media.duration); }
		}

		public void NotifyPropertyChanged(string propertyName)
		{
			var handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
