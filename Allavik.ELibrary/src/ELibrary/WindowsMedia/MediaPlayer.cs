/*
 * Wraps a Windows Media Player ActiveX control, hosted inside a WinForms host, as a WPF user
 * control that mirrors the player's settings and state through dependency properties. The
 * constructor builds the player, its command set and a playback timer. Player settings and event
 * subscriptions are applied once the host has loaded. Player events then write CurrentItem,
 * PlayState and CurrentPosition back into the properties. A shared counter lets the timer update
 * CurrentPosition without seeking the player. SetAudioTag loads tag data that the timer uses to
 * refresh NextLyric while playback runs.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using AxWMPLib;

using Allavik.Pattern.Mvvm;
using Allavik.Pattern.State;
namespace Allavik.ELibrary.WindowsMedia
{
	/// <summary>
	/// MediaPlayer.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class MediaPlayer : UserControl
	{
		#region Constant Fields

		/// <summary>
		/// Inclusive range that IsValidVolume checks, so Volume accepts 0 to 100.
		/// </summary>
		public const double MinimumVolume = 0.0;
		public const double MaximumVolume = 100.0;

		#endregion
		#region Constructors and Destructor

		/// <summary>
		/// The constructor and most change handlers return early when this is true, so the designer
		/// never creates the ActiveX player.
		/// </summary>
		private static bool IsInDesignMode
		{
			get { return ViewModel.IsInDesignMode; }
		}


		public MediaPlayer()
		{
			InitializeComponent();

			// In the designer, innerPlayer, commands, the timer and the counter all stay null.
			if (IsInDesignMode)
			{
				return;
			}

			// Dock Fill makes the ActiveX control fill the WinForms host it is placed in.
			this.innerPlayer = new AxWindowsMediaPlayer
			{
				Dock = System.Windows.Forms.DockStyle.Fill
			};
			this.commands = new MediaPlayerCommandSet(this);
			this.mediaPlayerHost.Child = this.innerPlayer;
			// Settings are pushed to the player only after the host loads, because the change
			// handlers skip their work until then.
			this.mediaPlayerHost.Loaded += OnPlayerHostLoaded;

			// Polls the player position ten times a second at render priority. OnPlayStateChanged
			// turns the timer on only while the state is Playing.
			this.playbackTimer = new DispatcherTimer(
				TimeSpan.FromSeconds(0.1),
				DispatcherPriority.Render,
				OnPlaybackTick,
				Dispatcher);
			this.playbackTimer.IsEnabled = false;
			// OnCurrentPositionChanged writes to the player only while no increment from this
			// counter is held.
			this.playbackPositionLocks = new Counter();
		}
		#endregion


		#region Methods

		/// <summary>
		/// Forwards subscriptions straight to the ActiveX control's mouse-move event, so no WPF
		/// routing is involved.
		/// </summary>
		public event _WMPOCXEvents_MouseMoveEventHandler AxMouseMove
		{
			add
			{
				innerPlayer.MouseMoveEvent	+= value;
			}
			remove
			{
				innerPlayer.MouseMoveEvent	-= value;
			}
		}
		private void OnPlaybackTick(object sender, EventArgs e)
		{
            
            // While this scope holds the counter, setting CurrentPosition updates only the
            // property, and the player is not sought back to the position it just reported.
            using (this.playbackPositionLocks.RequestIncrement())
			{
				this.SetValue(CurrentPositionProperty,
                    TimeSpan.FromSeconds(this.innerPlayer.Ctlcontrols.currentPosition));
				
                if (_TagInfo != null && _TagInfo.HasTagInfo && _TagInfo.Lyrics.HasSynchronisedLyrics)
				{
                   // Lyrics are updated with the position in whole milliseconds; for example,
                   // 83.25 s becomes 83250.
                   _TagInfo.Lyrics.Update(System.Convert.ToUInt32(this.CurrentPosition.TotalMilliseconds));
                   // When no syllable is current, NextLyric keeps its previous text.
                   if(_TagInfo.Lyrics.CurrentSyllable != null)
                       this.NextLyric = _TagInfo.Lyrics.CurrentSyllable.SyllableText;
                 
				}
			}
		}

		private void OnPlayerHostLoaded(object sender, RoutedEventArgs eventArgs)
		{
			
			// Hides the player's own controls and context menu, so control goes through the
			// Commands set and the dependency properties.
			this.innerPlayer.uiMode = "none";
			this.innerPlayer.stretchToFit = true;
			this.innerPlayer.enableContextMenu = false;
			// Values set before loading were skipped by the change handlers, so they are copied to
			// the player here.
			this.innerPlayer.settings.autoStart	= this.AutoStart;
			this.innerPlayer.settings.volume = this.Volume;
			
			this.innerPlayer.CurrentItemChange += OnInnerPlayerCurrentItemChange;
			this.innerPlayer.PlayStateChange += OnInnerPlayerPlayStateChange;
			this.innerPlayer.PositionChange	+= OnInnerPlayerPositionChange;
			
			// OnMediaSourceChanged does nothing before the host loads, so a source set earlier is
			// opened here.
			if (this.MediaSource != null)
			{
				this.innerPlayer.URL = this.MediaSource.MediaUri.ToString();
			}
			this.innerPlayer.settings.mute = this.Mute;
			this.innerPlayer.settings.setMode("loop", this.Loop);

			// Unsubscribing keeps a later Loaded event, which WPF can raise again, from
			// subscribing the player events twice and reopening the URL.
			this.mediaPlayerHost.Loaded	-= OnPlayerHostLoaded;
		}


		/// <summary>
		/// Each item change replaces CurrentItem with a new MediaItem built from the player.
		/// </summary>
		private void OnInnerPlayerCurrentItemChange(object sender, _WMPOCXEvents_CurrentItemChangeEvent e)
		{
			this.SetValue(
				CurrentItemPropertyKey,
				MediaItem.FromPlayer(this.innerPlayer));
		}

		private void OnInnerPlayerPlayStateChange(object sender, _WMPOCXEvents_PlayStateChangeEvent e)
		{
			// newState is cast directly, so PlayState's numeric values must match the player's
			// state codes.
			this.SetValue(
				PlayStatePropertyKey,
				(PlayState)e.newState);
		}

		private void OnInnerPlayerPositionChange(object sender, _WMPOCXEvents_PositionChangeEvent e)
		{
			// Carries positions that the player itself reports into CurrentPosition.
			this.SetValue(
				CurrentPositionProperty,
				TimeSpan.FromSeconds(e.newPosition));
		}
		private object GetValue(DependencyProperty dp)
		{
			return base.GetValue(dp);
		}

		#endregion


		#region Properties

		public MediaPlayerCommandSet Commands
		{
			get { return this.commands; }
		}

		internal AxWindowsMediaPlayer InnerPlayer
		{
			get { return this.innerPlayer; }
		}
		#endregion


		#region Fields

		private AxWindowsMediaPlayer innerPlayer;
		private MediaPlayerCommandSet commands;

		private DispatcherTimer playbackTimer;
		private Counter playbackPositionLocks;

		#endregion

		/// <summary>
		/// Null is the default. IsValidWindowsMediaSource rejects any other value that lacks a
		/// MediaUri.
		/// </summary>
		public static readonly DependencyProperty MediaSourceProperty = DependencyProperty.Register(
			PropertyName.Of(() => default(MediaPlayer).MediaSource),
			typeof(MediaSource),
			typeof(MediaPlayer),
			new PropertyMetadata(null, OnMediaSourceChanged),
			IsValidWindowsMediaSource);

		[TypeConverter(typeof(MediaSourceConverter))]
		public MediaSource MediaSource
		{
			get { return (MediaSource)GetValue(MediaSourceProperty); }
			set { SetValue(MediaSourceProperty, value); }
		}

		private static void OnMediaSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((MediaPlayer)d).OnMediaSourceChanged((MediaSource)e.OldValue, (MediaSource)e.NewValue);
		}

		/// <summary>
		/// Closes the player and clears its playlist, refreshes CurrentItem, and resets the
		/// position to zero. Only after that does it open the new URL, so nothing from the old
		/// media carries over.
		/// </summary>
		protected virtual void OnMediaSourceChanged(MediaSource oldValue, MediaSource newValue)
		{
			if (IsInDesignMode)
			{
				return;
			}

			// Before the host loads, OnPlayerHostLoaded opens whatever source is current at that
			// time.
			if (!this.mediaPlayerHost.IsLoaded)
			{
				return;
			}

			this.innerPlayer.close();
			this.innerPlayer.currentPlaylist.clear();

			this.SetValue(
				CurrentItemPropertyKey,
				MediaItem.FromPlayer(this.innerPlayer));

			this.CurrentPosition = TimeSpan.FromSeconds(0);

			if (newValue != null)
			{
				this.innerPlayer.URL = newValue.MediaUri.ToString();
			}
			// Mute is applied again after the new URL is assigned.
			this.innerPlayer.settings.mute = this.Mute;
            {
                // The separator is shown only when there is a new source, lyrics are hidden and
                // the subtitle is not blank.
                if (newValue != null && !this.ShowLyric && !string.IsNullOrWhiteSpace(this.MediaSource.Content.SubTitle))
                    ShowMediaInfoSeperator = true;
                else
                    ShowMediaInfoSeperator = false;
            }
            
		} // End of the OnMediaSourceChanged method

		/// <summary>
		/// Null is accepted so that CloseMedia can clear the source. WPF throws an
		/// ArgumentException from SetValue when this returns false.
		/// </summary>
		private static bool IsValidWindowsMediaSource(object value)
		{
			if (value == null)
			{
				return true;
			}

			var mediaSource = value as MediaSource;
			return mediaSource != null && mediaSource.MediaUri != null;
		}
		public void CloseMedia()
		{
			// Clearing the source runs OnMediaSourceChanged, which closes the player and opens
			// nothing.
			this.SetValue(MediaSourceProperty, null);
		}

		public static readonly DependencyProperty AutoStartProperty = DependencyProperty.Register(
			PropertyName.Of(() => default(MediaPlayer).AutoStart),
			typeof(bool),
			typeof(MediaPlayer),
			new PropertyMetadata(true, OnAutoStartChanged));

		public bool AutoStart
		{
			get { return (bool)GetValue(AutoStartProperty); }
			set { SetValue(AutoStartProperty, value); }
		}

		private static void OnAutoStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((MediaPlayer)d).OnAutoStartChanged((bool)e.OldValue, (bool)e.NewValue);
		}

		protected virtual void OnAutoStartChanged(bool oldValue, bool newValue)
		{
			if (IsInDesignMode)
			{
				return;
			}

			// OcxState is null until the ActiveX control is created. OnPlayerHostLoaded applies
			// AutoStart at that point.
			if (this.innerPlayer.OcxState != null)
			{
				this.innerPlayer.settings.autoStart = newValue;
			}
		}

		/// <summary>
		/// Defaults to 50, the middle of the MinimumVolume to MaximumVolume range.
		/// </summary>
		public static readonly DependencyProperty VolumeProperty	= DependencyProperty.Register(
			PropertyName.Of(() => default(MediaPlayer).Volume),
			typeof(int),
			typeof(MediaPlayer),
			new PropertyMetadata(50, OnVolumeChanged),
			IsValidVolume);

		public int Volume
		{
			get { return (int)GetValue(VolumeProperty); }
			set { SetValue(VolumeProperty, value); }
		}

		private static void OnVolumeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((MediaPlayer)d).OnVolumeChanged((int)e.OldValue, (int)e.NewValue);
		}

		protected virtual void OnVolumeChanged(int oldValue, int newValue)
		{
			if (IsInDesignMode)
			{
				return;
			}

			if (this.innerPlayer.OcxState != null)
			{
				this.innerPlayer.settings.volume = newValue;
				// Reasserts mute after the volume is set, so a volume change never unmutes the
				// player.
				if(this.Mute == true)
					this.innerPlayer.settings.mute = true;
			} 
		}

		/// <summary>
		/// Anything that is not a boxed int is rejected. For example, 100 passes, while 101 and -1
		/// fail.
		/// </summary>
		private static bool IsValidVolume(object value)
		{
			if(!(value is int))
			{
				return false;
			}
			var volume = (int)value;

			return volume >= MediaPlayer.MinimumVolume && volume <= MediaPlayer.MaximumVolume;
		}
		/// <summary>
		/// The key is private, so only this class can set CurrentItem; outside code reads it
		/// through CurrentItemProperty.
		/// </summary>
		private static readonly DependencyPropertyKey CurrentItemPropertyKey	=
			DependencyProperty.RegisterReadOnly(
				PropertyName.Of(() => default(MediaPlayer).CurrentItem),
				typeof(IMediaItem),
				typeof(MediaPlayer),
				new PropertyMetadata(null, OnCurrentItemChanged));

		public static readonly DependencyProperty CurrentItemProperty = CurrentItemPropertyKey.DependencyProperty;

		public IMediaItem CurrentItem
		{
			get { return (IMediaItem)GetValue(CurrentItemProperty); }
		}

		private static void OnCurrentItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((MediaPlayer)d).OnCurrentItemChanged((IMediaItem)e.OldValue, (IMediaItem)e.NewValue);
		}

		protected virtual void OnCurrentItemChanged(IMediaItem oldValue, IMediaItem newValue)
		{}
		private static readonly DependencyPropertyKey PlayStatePropertyKey  =
			DependencyProperty.RegisterReadOnly(
				PropertyName.Of(() => default(MediaPlayer).PlayState),
				typeof(PlayState),
				typeof(MediaPlayer),
				new PropertyMetadata(PlayState.Undefined, OnPlayStateChanged));

		public static readonly DependencyProperty PlayStateProperty = PlayStatePropertyKey.DependencyProperty;

		public PlayState PlayState
		{
			get { return (PlayState)this.GetValue(PlayStateProperty); }
		}

		private static void OnPlayStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((MediaPlayer)d).OnPlayStateChanged((PlayState)e.OldValue, (PlayState)e.NewValue);
		}

		protected virtual void OnPlayStateChanged(PlayState oldValue, PlayState newValue)
		{
			// An empty property name tells bindings on the item that all of its properties may
			// have changed. The timer is switched only while an item is present.
			if (this.CurrentItem != null)
			{
				((MediaItem)this.CurrentItem).NotifyPropertyChanged(string.Empty);
				this.playbackTimer.IsEnabled = newValue == WindowsMedia.PlayState.Playing;
			}

			// Makes WPF re-query CanExecute, so command availability follows the new play state.
			CommandManager.InvalidateRequerySuggested();
		} // End of the OnPlayStateChanged method
		public static readonly DependencyProperty CurrentPositionProperty = DependencyProperty.Register(
			PropertyName.Of(() => default(MediaPlayer).CurrentPosition),
			typeof(TimeSpan),
			typeof(MediaPlayer),
			new PropertyMetadata(TimeSpan.FromSeconds(0), OnCurrentPositionChanged));

		public TimeSpan CurrentPosition
		{
			get { return (TimeSpan)GetValue(CurrentPositionProperty); }
			set { SetValue(CurrentPositionProperty, value); }
		}

		private static void OnCurrentPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((MediaPlayer)d).OnCurrentPositionChanged((TimeSpan)e.OldValue, (TimeSpan)e.NewValue);
		}

		protected virtual void OnCurrentPositionChanged(TimeSpan oldValue, TimeSpan newValue)
		{
			// Skips seeking during the timer's own update and before the ActiveX control exists.
			if ((this.innerPlayer.OcxState != null) &&
				!this.playbackPositionLocks.Any)
			{
				this.innerPlayer.Ctlcontrols.currentPosition = newValue.TotalSeconds;
			}
		} // End of the OnCurrentPositionChanged method
		public static readonly DependencyProperty MuteProperty = DependencyProperty.Register(
			PropertyName.Of(() => default(MediaPlayer).Mute),
			typeof(bool),
			typeof(MediaPlayer),
			new PropertyMetadata(false, OnMuteChanged));

		public bool Mute
		{
			get { return (bool)this.GetValue(MuteProperty); }
			set { this.SetValue(MuteProperty, value); }
		}

		private static void OnMuteChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((MediaPlayer)d).OnMuteChanged((bool)e.OldValue, (bool)e.NewValue);
		}

		protected virtual void OnMuteChanged(bool oldValue, bool newValue)
		{
			if (IsInDesignMode)
			{
				return;
			}

			if (this.innerPlayer.OcxState != null)
			{
				this.innerPlayer.settings.mute	= newValue;
			} 
		} // End of the OnMuteChanged method
		public static readonly DependencyProperty LoopProperty = DependencyProperty.Register(
			PropertyName.Of(() => default(MediaPlayer).Loop),
			typeof(bool),
			typeof(MediaPlayer),
			new PropertyMetadata(false, OnLoopChanged));

		public bool Loop
		{
			get { return (bool)this.GetValue(LoopProperty); }
			set { this.SetValue(LoopProperty, value); }
		}

		private static void OnLoopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((MediaPlayer)d).OnLoopChanged((bool)e.OldValue, (bool)e.NewValue);
		}

		/// <summary>
		/// The guard on OcxState skips the update before the control is created. OnPlayerHostLoaded
		/// applies Loop then.
		/// </summary>
		protected virtual void OnLoopChanged(bool oldValue, bool newValue)
		{
			if (IsInDesignMode)
			{
				return;
			}

			if (this.innerPlayer.OcxState != null)
			{
				this.innerPlayer.settings.setMode("loop", newValue);
			}
		}
		/// <summary>
		/// Changing this property recomputes ShowMediaInfoSeperator through OnChangeShowLyric.
		/// </summary>
		public static readonly DependencyProperty ShowLyricProperty = DependencyProperty.Register(
			PropertyName.Of(() => default(MediaPlayer).ShowLyric),
			typeof(bool),
			typeof(MediaPlayer),
			new PropertyMetadata(false, OnChangeShowLyric));
		

		public bool ShowLyric
		{
			get { return (bool)this.GetValue(ShowLyricProperty); }
			set { this.SetValue(ShowLyricProperty, value); }
		}
		private static void OnChangeShowLyric(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var target = d as MediaPlayer;
			// Applies the same separator rule as OnMediaSourceChanged, but tests CurrentItem
			// rather than the new source.
			if (target.CurrentItem != null && !target.ShowLyric && !string.IsNullOrWhiteSpace(target.MediaSource.Content.SubTitle))
				target.ShowMediaInfoSeperator = true;
			else
				target.ShowMediaInfoSeperator = false;
		}
		public static readonly DependencyProperty ShowMediaInfoSeperatorProperty = DependencyProperty.Register(
			PropertyName.Of(() => default(MediaPlayer).ShowMediaInfoSeperator),
			typeof(bool),
			typeof(MediaPlayer),
			new PropertyMetadata(false));

		public bool ShowMediaInfoSeperator
		{
			get { return (bool)this.GetValue(ShowMediaInfoSeperatorProperty); }
			set { this.SetValue(ShowMediaInfoSeperatorProperty, value); }
		}

        /// <summary>
        /// Holds the current synchronised syllable, or a placeholder message that SetAudioTag sets
        /// when lyrics or their timing are missing.
        /// </summary>
        public static readonly DependencyProperty NextLyricProperty = DependencyProperty.Register(
			PropertyName.Of(() => default(MediaPlayer).NextLyric),
			typeof(string),
			typeof(MediaPlayer),
			new PropertyMetadata(string.Empty));
		
        public string NextLyric
		{
			get { return (string)GetValue(NextLyricProperty); }
			set { SetValue(NextLyricProperty, value); }
		}
        #region Lyrics

        /// <summary>
        /// SetAudioTag replaces this, and OnPlaybackTick reads it on every tick.
        /// </summary>
        private AudioTagInfo _TagInfo;
        private string CurrentLyric;
        /// <summary>
        /// Plain lyric text for display, or the placeholder message when there are none.
        /// </summary>
        public string UnSynchronisedLyrics
        {
            get;
            set;
        }
        
        /// <summary>
        /// Loads tag data from the file path and resets the lyric fields before choosing what to
        /// show. Without synchronised lyrics, NextLyric gets a fixed message. When both kinds of
        /// lyrics exist, NextLyric stays empty until the timer finds a current syllable.
        /// </summary>
        public void SetAudioTag(string path)
        {
            _TagInfo = new AudioTagInfo(path);
            
            
            CurrentLyric = string.Empty;
            NextLyric = string.Empty;
            UnSynchronisedLyrics = string.Empty;
            if (_TagInfo.Lyrics != null)
            {
                UnSynchronisedLyrics = _TagInfo.Lyrics.UnsynchronisedLyrics;
                // The two checks run in order. Without unsynchronised lyrics, the first sets both
                // placeholders and the second is skipped.
                if (!_TagInfo.Lyrics.HasUnsynchronisedLyrics)
                {
                    NextLyric = "가사 정보가 없습니다.";
                    UnSynchronisedLyrics = "가사 정보가 없습니다.";
                }
                // Unsynchronised text without timing keeps the text, while NextLyric reports that
                // timing data is missing.
                if (_TagInfo.Lyrics.HasUnsynchronisedLyrics && !_TagInfo.Lyrics.HasSynchronisedLyrics)
                {
                    NextLyric = "가사 싱크 정보가 없습니다.";
                    UnSynchronisedLyrics = _TagInfo.Lyrics.UnsynchronisedLyrics;
                }
            }
            else
            {
                // No lyrics object at all gets the same placeholders as having no unsynchronised
                // lyrics.
                NextLyric = "가사 정보가 없습니다.";
                UnSynchronisedLyrics = "가사 정보가 없습니다.";
            }
        }
        #endregion
	}
} // End of the Allavik.ELibrary.WindowsMedia namespace
