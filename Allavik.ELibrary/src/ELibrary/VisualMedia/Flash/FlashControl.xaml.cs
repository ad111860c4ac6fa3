/*
 * Hosts an ActiveX Shockwave Flash player inside a WPF user control and exposes its state through
 * dependency properties. Setting MediaSource releases the previous source's resources, packs the
 * new content bytes into an OcxState stream, starts playback and sets Duration from the frame
 * count at a fixed 12 frames per second. A DispatcherTimer, enabled only while PlayState is
 * Playing, copies the player's frame into CurrentPosition under a counter, so only outside writes
 * to CurrentPosition seek the player. Volume and Mute drive the waveOut volume through winmm.dll
 * rather than the player. Closing the media or disposing the control frees the resources and the
 * player, and a later source rebuilds the player and timer.
 */
using Allavik.ELibrary;
using Allavik.ELibrary.VisualMedia;
using Allavik.Pattern.Mvvm;
using Allavik.Pattern.State;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
namespace Allavik.ELibrary.VisualMedia.Flash
{
	public partial class FlashControl : UserControl, IDisposable
	{
		/// <summary>
		/// Every frame and time conversion uses this fixed rate rather than one read from the
		/// movie; at 12, 30 frames is 2.5 seconds.
		/// </summary>
		private const double FramesPerSecond = 12;
		/// <summary>
		/// Bounds checked by IsValidVolume; SetWaveVolume scales this 0 to 10 range onto the 16-bit
		/// channel level.
		/// </summary>
		public const double MinimumVolume = 0;
		public const double MaximumVolume = 10;
		/// <summary>
		/// Disposables taken from the current MediaSource, owned here until FreeResource disposes
		/// them and drops the reference.
		/// </summary>
		private IEnumerable<IDisposable> resources;
		private AxShockWaveControl innerPlayer;
		private FlashPlayerCommandSet commands;
		private DispatcherTimer playbackTimer;
		/// <summary>
		/// Held by OnPlaybackTick while it writes CurrentPosition, so the change callback can tell
		/// a timer update from an outside seek.
		/// </summary>
		private Counter playbackPositionLocks;
		private bool isDisposed;

		#region Interop Wish Properties
		public static readonly DependencyProperty MediaSourceProperty = DependencyProperty.Register(
			PropertyName.Of(() => default(FlashControl).MediaSource),
			typeof(MediaSource), typeof(FlashControl), new PropertyMetadata(defaultValue: null,
				propertyChangedCallback: OnMediaSourceChanged));

		public static readonly DependencyProperty PlayStateProperty = DependencyProperty.Register(
			PropertyName.Of(() => default(FlashControl).PlayState),
			typeof(FlashPlayState), typeof(FlashControl), new PropertyMetadata(defaultValue: FlashPlayState.Undefined,
				propertyChangedCallback: OnPlayStateChanged));

		public static readonly DependencyProperty DurationProperty = DependencyProperty.Register(
			PropertyName.Of(() => default(FlashControl).Duration),
			typeof(TimeSpan), typeof(FlashControl));

		public static readonly DependencyProperty CurrentPositionProperty = DependencyProperty.Register(
			PropertyName.Of(() => default(FlashControl).CurrentPosition),
			typeof(TimeSpan), typeof(FlashControl), new PropertyMetadata(defaultValue: TimeSpan.FromSeconds(0),
				propertyChangedCallback: OnCurrentPositionChanged));

		public static readonly DependencyProperty MuteProperty = DependencyProperty.Register(
			PropertyName.Of(() => default(FlashControl).Mute),
			typeof(bool), typeof(FlashControl), new PropertyMetadata(defaultValue: false,
				propertyChangedCallback: OnMuteChanged));

		/// <summary>
		/// IsValidVolume is the validation callback, so SetValue rejects a non-int value or one
		/// outside 0 to 10 with an exception before OnVolumeChanged runs.
		/// </summary>
		public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register(
			PropertyName.Of(() => default(FlashControl).Volume),
			typeof(int), typeof(FlashControl), new PropertyMetadata(defaultValue: 5,
				propertyChangedCallback: OnVolumeChanged), IsValidVolume);

		#endregion

		#region Interopable annexes

		[System.Runtime.InteropServices.DllImport("winmm.dll")]
		public static extern int waveOutGetVolume(IntPtr hwo, out uint dwVolume);

		[System.Runtime.InteropServices.DllImport("winmm.dll")]
		public static extern int waveOutSetVolume(IntPtr hwo, uint dwVolume);

		#endregion

		private static bool IsInDesignMode
		{
			get { return ViewModel.IsInDesignMode; }
		}

		internal AxShockWaveControl InnerPlayer
		{
			get { return this.innerPlayer; }
		}

		public FlashPlayerCommandSet Commands
		{
			get { return this.commands; }
		}

		public bool IsDisposed
		{
			get { return this.isDisposed; }
		}

		public FlashControl()
		{
			this.InitializeComponent();
			// In the designer no player, timer or command set is created, so innerPlayer,
			// playbackTimer and commands stay null there.
			if (IsInDesignMode) return;
			this.InitializeAxflash();
			this.commands = new FlashPlayerCommandSet(this);
		}

		~FlashControl()
		{
			if (this.isDisposed) return;
			// An exception thrown on the finalizer thread would end the process, so a resource
			// that fails to dispose here is left to its own finalizer.
			try { FreeResource(); }
			catch (AggregateException) { }
		}

		private void InitializeAxflash()
		{
			// Run again after a null source or CloseMedia, so each call builds a fresh player,
			// timer and counter.
			this.innerPlayer = new AxShockWaveControl();

			((System.ComponentModel.ISupportInitialize)(this.innerPlayer)).BeginInit();
			this.innerPlayer.OcxState = ((System.Windows.Forms.AxHost.State)(FlashResource.AxShockwaveFlash));
			this.innerPlayer.Enabled = true;
			this.innerPlayer.Location = new System.Drawing.Point(0, 0);
			this.innerPlayer.Name = "innerPlayer";
			// Dock Fill below sizes the player to its host during layout, so this size only holds
			// until then.
			this.innerPlayer.Size = new System.Drawing.Size(452, 360);
			this.innerPlayer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.innerPlayer.TabIndex = 0;
			this.flashPlayerHost.Child = this.innerPlayer;
			((System.ComponentModel.ISupportInitialize)(this.innerPlayer)).EndInit();

			// Ticks every 0.1 s on this control's dispatcher but starts disabled;
			// OnPlayStateChanged enables it only for Playing.
			this.playbackTimer = new DispatcherTimer(TimeSpan.FromSeconds(0.1), DispatcherPriority.Render, this.OnPlaybackTick, base.Dispatcher);
			this.playbackTimer.IsEnabled = false;
			this.playbackPositionLocks = new Counter();
		}

		private void OnPlaybackTick(object sender, EventArgs e)
		{
			// The counter is held across the SetValue so OnCurrentPositionChanged sees Any and
			// does not seek the player to the frame it is already on; FrameNum 30 becomes 2.5 s.
			using (this.playbackPositionLocks.RequestIncrement())
			{
				this.SetValue(CurrentPositionProperty, FramestoTimeSpan(innerPlayer.FrameNum));
			}
		}

		/// <summary>
		/// Returning dynamic lets the property getters return GetValue's result without casts; the
		/// conversion to the property type happens at run time and throws if the stored value has
		/// another type.
		/// </summary>
		private dynamic GetValue(DependencyProperty dp)
		{
			return base.GetValue(dp);
		}

		/// <summary>
		/// Handlers attach to the current player instance only; a player rebuilt by
		/// InitializeAxflash does not carry them over.
		/// </summary>
		public event EventHandler AxMouseMove
		{
			add { this.InnerPlayer.MouseMove += value; }
			remove { this.InnerPlayer.MouseMove -= value; }
		}

		#region Properties

		/// <summary>
		/// The converter lets MediaSource be set from XAML attribute text.
		/// </summary>
		[TypeConverter(typeof(MediaSourceConverter))]
		public MediaSource MediaSource
		{
			get { return this.GetValue(MediaSourceProperty); }
			set { this.SetValue(MediaSourceProperty, value); }
		}

		private static void OnMediaSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((FlashControl)d).OnMediaSourceChanged((MediaSource)e.OldValue, (MediaSource)e.NewValue);
		}

		protected virtual void OnMediaSourceChanged(MediaSource oldValue, MediaSource newValue)
		{
			if (IsInDesignMode) return;

			// A null source releases resources, stops the player and drops the timer, so setting a
			// source again calls InitializeAxflash to create a new timer; so does a player that
			// CloseMedia has disposed.
			if (this.MediaSource == null)
			{
				FreeResource();
				this.innerPlayer.Stop();
				// PlayState is set while the timer still exists, since OnPlayStateChanged
				// dereferences playbackTimer; after the null assignment that callback would throw.
				this.PlayState = FlashPlayState.Stopped;
				this.playbackTimer.Stop();
				this.playbackTimer = null;
				return;
			}
			if (this.playbackTimer == null || this.innerPlayer.IsDisposed)
			{
				// The player a null source left is released before a new one takes its place.
				this.innerPlayer.Dispose();
				this.InitializeAxflash();
			}

			// The previous source's resources are released first. The new ones are kept so
			// FreeResource can dispose them when the media closes or the control is disposed.
			FreeResource();
			this.resources = this.MediaSource.Resources;

			// LoadFlash replaces the player's OcxState, so Play and TotalFrames below act on the
			// new movie; TotalFrames 120 gives a Duration of 10 s.
			this.LoadFlash(this.MediaSource);
			this.innerPlayer.Play();
			this.PlayState = FlashPlayState.Playing;
			this.Duration = this.FramestoTimeSpan(innerPlayer.TotalFrames);
		}

		public FlashPlayState PlayState
		{
			get { return this.GetValue(PlayStateProperty); }
			set { this.SetValue(PlayStateProperty, value); }
		}

		private static void OnPlayStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((FlashControl)d).OnPlayStateChanged(e);
		}

		private void OnPlayStateChanged(DependencyPropertyChangedEventArgs e)
		{
			var nextVal = (FlashPlayState)e.NewValue;
			// Any state other than Playing, including Paused and Stopped, disables the timer and
			// so freezes CurrentPosition.
			this.playbackTimer.IsEnabled = nextVal == FlashPlayState.Playing;
			// Makes WPF query CanExecute again so commands bound to the command set follow the new
			// state.
			CommandManager.InvalidateRequerySuggested();
		}

		public TimeSpan Duration
		{
			get { return this.GetValue(DurationProperty); }
			set { this.SetValue(DurationProperty, value); }
		}

		private static void OnCurrentPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((FlashControl)d).OnCurrentPositionChanged(e);
		}

		private void OnCurrentPositionChanged(DependencyPropertyChangedEventArgs e)
		{
			if (this.innerPlayer.OcxState != null)
			{
				// Only a write from outside the timer seeks: setting 2.5 s goes to frame 30 and
				// resumes playing.
				if (!this.playbackPositionLocks.Any)
				{
					var frame = SecondstoFrames(((TimeSpan)e.NewValue).TotalSeconds);
					this.innerPlayer.GotoFrame(frame);
					this.innerPlayer.Play();
					this.PlayState = FlashPlayState.Playing;
				}
				// Checked after any seek, so a player that is not running leaves PlayState Paused,
				// which also stops the timer.
				if (!this.innerPlayer.Playing) this.PlayState = FlashPlayState.Paused;
			}
		}

		public TimeSpan CurrentPosition
		{
			get { return (TimeSpan)GetValue(CurrentPositionProperty); }
			set { SetValue(CurrentPositionProperty, value); }
		}

		private static void OnMuteChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((FlashControl)d).OnMuteChanged(e);
		}

		private void OnMuteChanged(DependencyPropertyChangedEventArgs e)
		{
			bool newValue = (bool)e.NewValue;
			// Muting zeroes the device volume but leaves Volume untouched, so unmuting restores
			// the stored level.
			if (newValue) this.SetWaveVolume(0);
			else this.SetWaveVolume(this.Volume);
		}

		public bool Mute
		{
			get { return (bool)GetValue(MuteProperty); }
			set { SetValue(MuteProperty, value); }
		}

		public int Volume
		{
			get { return (int)GetValue(VolumeProperty); }
			set { SetValue(VolumeProperty, value); }
		}

		private static void OnVolumeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((FlashControl)d).OnVolumeChanged(e);
		}

		private void OnVolumeChanged(DependencyPropertyChangedEventArgs e)
		{
			if (IsInDesignMode) return;
			// While muted a new Volume is only stored; OnMuteChanged applies it on unmute.
			if (this.Mute) return;
			if (this.innerPlayer.OcxState != null)
				this.SetWaveVolume(Convert.ToDouble(e.NewValue));
		}
		private static bool IsValidVolume(object value)
		{
			if (!(value is Int32)) return false;
			int intValue = (int)value;
			// Compared against the double constants; 0 and 10 pass, -1 and 11 fail.
			return (intValue >= MinimumVolume && intValue <= MaximumVolume);
		}
		#endregion
		public TimeSpan FramestoTimeSpan(int frames)
		{
			var seconds = Convert.ToDouble(frames);
			seconds = seconds / FramesPerSecond;
			return TimeSpan.FromSeconds(seconds);
		}
		public int SecondstoFrames(double seconds)
		{
			// Convert.ToInt32 rounds to nearest with ties to even: 2.5 s gives 30 frames, 0.125 s
			// gives 1.5 and becomes 2.
			return Convert.ToInt32((seconds * FramesPerSecond));
		}

		private void LoadFlash(MediaSource flashVisualMediaSource)
		{
			// The stream holds a total length that counts the marker and size fields plus the
			// data, then the marker, the data length and the bytes; 1000 bytes of content give a
			// leading 1008 and a 1012-byte stream.
			byte[] buffer = flashVisualMediaSource.GetContentBytes();
			using (var stream = new MemoryStream())
			{
				using (var bw = new BinaryWriter(stream))
				{
					bw.Write(8 + buffer.Length);	// Binary Data 길이
					bw.Write(0x55665566);
					bw.Write(buffer.Length);		// 플레시 Size
					bw.Write(buffer);				// 플래시 데이터
					// Writing left the position at the end, so the stream is rewound before
					// AxHost.State takes it.
					stream.Seek(0, SeekOrigin.Begin);
					innerPlayer.OcxState = new System.Windows.Forms.AxHost.State(stream, 1, false, null);
				}
			}
		}
		#region Volume Control

		private double GetWaveVolume()
		{
			uint vol = 0;
			waveOutGetVolume(IntPtr.Zero, out vol);

			ushort leftHalfVol = (ushort)(vol & 0xffff);

			return Convert.ToDouble(leftHalfVol / (0xffff / 10));
		}

		private void SetWaveVolume(double newValue)
		{
			// 0xffff / 10 is integer division, 6553, so a Volume of 5 gives 32765 and 10 gives
			// 65530.
			var nextVolume = 0xffff / 10 * (Convert.ToInt32(newValue));
			// The same level fills the low and high 16 bits, which waveOutSetVolume takes as left
			// and right channels, so both sides match.
			uint computedVolume = (uint)((nextVolume & 0xffff) | (nextVolume << 16));
			waveOutSetVolume(IntPtr.Zero, computedVolume);
		}
		#endregion
		#region IDisposable 멤버

		public void Dispose()
		{
			if (this.isDisposed) return;
			FreeResource();
			// Both are missing in the designer, and the timer after a null source.
			if (this.playbackTimer != null) this.playbackTimer.Stop();
			if (this.innerPlayer != null) this.innerPlayer.Dispose();
			// The finalizer only frees resources, and those are already released here.
			GC.SuppressFinalize(this);
			this.isDisposed = true;
		}

		private void FreeResource()
		{
			// Failures are collected so every resource gets its Dispose call before one combined
			// exception is raised.
			var exceptions = new List<Exception>();
			if (this.resources != null)
				foreach (var resource in this.resources)
				{
					try { resource.Dispose(); }
					catch (Exception ex) { exceptions.Add(ex); }
				}
			// Dropped once released, so a later call does not dispose them again.
			this.resources = null;

			if (exceptions.Any()) throw Error.Aggregate(exceptions.ToArray());
		}

		public void CloseMedia()
		{
			// Setting null runs OnMediaSourceChanged, which frees resources, stops the player and
			// drops the timer; disposing the player then makes the next source rebuild it.
			this.SetValue(MediaSourceProperty, null);
			this.innerPlayer.Dispose();
		}

		/// <summary>
		/// Calls made through IDisposable, as a using statement makes, run this method, while a
		/// call on a FlashControl reference runs the public Dispose; this one releases through the
		/// null-source path instead of calling FreeResource directly.
		/// </summary>
		void IDisposable.Dispose()
		{
			this.SetValue(MediaSourceProperty, null);
			this.innerPlayer.Dispose();
			GC.SuppressFinalize(this);
			this.isDisposed = true;
		}
		#endregion
	}
}
