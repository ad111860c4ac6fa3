namespace Allavik.ELibrary.Views.Media
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Threading;
    using Allavik.ELibrary.VisualMedia.Flash;
    using Allavik.ELibrary.WindowsMedia;

    /// <summary>
    /// The media player window: a <see cref="WindowsMediaSource"/> plays in the media player, a
    /// <see cref="FlashMediaSource"/> in the Flash control. Closing the window only hides it and
    /// closes the media, so the same window is shown again for the next media.
    /// </summary>
    public partial class VisualMediaPlayer : Window
    {
        private readonly DispatcherTimer positionTimer;
        private WinLylicsViewer lyricsViewer;
        private bool isFlash;

        public VisualMediaPlayer()
        {
            InitializeComponent();

            this.seekSlider.DragCompletedDelegate = this.OnSeekCompleted;
            this.volumeSlider.DragCompletedDelegate = this.OnVolumeCompleted;

            // The sliders and the time text follow the playing media four times a second.
            this.positionTimer = new DispatcherTimer(
                TimeSpan.FromSeconds(0.25),
                DispatcherPriority.Background,
                this.OnPositionTick,
                this.Dispatcher);
            this.positionTimer.IsEnabled = false;
        }

        /// <summary>
        /// Shows the source in its player and brings the window forward. Any media shown before is
        /// closed first. Call it on the window's thread.
        /// </summary>
        /// <param name="source">A <see cref="WindowsMediaSource"/> or a <see cref="FlashMediaSource"/>.</param>
        public void Play(MediaSource source)
        {
            if (source == null)
            {
                throw Error.ArgumentNull("source");
            }
            if (!(source is WindowsMediaSource) && !(source is FlashMediaSource))
            {
                throw new ArgumentException("Only Windows Media and Flash sources can be played.", "source");
            }

            this.CloseMedia();

            this.isFlash = source is FlashMediaSource;
            var content = source.Content;
            this.Title = content != null ? content.Title : this.Title;
            this.titleText.Text = content != null ? content.Title : string.Empty;
            this.subTitleText.Text = content != null ? content.SubTitle : string.Empty;

            if (this.isFlash)
            {
                this.JoinCommands(
                    this.flashControl.Commands.Play,
                    this.flashControl.Commands.Pause,
                    this.flashControl.Commands.Stop,
                    this.flashControl.Commands.Seek);
                this.volumeSlider.MaxValue = FlashControl.MaximumVolume;
                this.volumeSlider.Value = this.flashControl.Volume;
                this.flashControl.Mute = this.muteButton.IsChecked == true;
                // A movie has no lyrics: an audio file's last lyric would hide its subtitle.
                this.mediaPlayer.ShowLyric = false;
            }
            else
            {
                this.JoinCommands(
                    this.mediaPlayer.Commands.Play,
                    this.mediaPlayer.Commands.Pause,
                    this.mediaPlayer.Commands.Stop,
                    this.mediaPlayer.Commands.Seek);
                this.volumeSlider.MaxValue = MediaPlayer.MaximumVolume;
                this.volumeSlider.Value = this.mediaPlayer.Volume;
                this.mediaPlayer.Mute = this.muteButton.IsChecked == true;
            }

            var playsMedia = this.isFlash ? Visibility.Collapsed : Visibility.Visible;
            this.loopButton.Visibility = playsMedia;
            this.showLyricButton.Visibility = playsMedia;
            this.lyricsButton.Visibility = playsMedia;

            this.Show();
            this.Activate();

            // The source is handed over once the shown window has loaded, when the ActiveX
            // controls exist. Both players are visible until then, so both controls are created on
            // the first showing.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => this.Load(source)));
        }

        private void Load(MediaSource source)
        {
            if (this.isFlash)
            {
                this.mediaPlayer.Visibility = Visibility.Collapsed;
                this.flashControl.Visibility = Visibility.Visible;
                this.flashControl.MediaSource = source;
            }
            else
            {
                this.flashControl.Visibility = Visibility.Collapsed;
                this.mediaPlayer.Visibility = Visibility.Visible;
                // The lyrics are read from the downloaded file the source plays.
                var uri = source.MediaUri;
                this.mediaPlayer.SetAudioTag(uri.IsAbsoluteUri ? uri.LocalPath : uri.OriginalString);
                this.mediaPlayer.MediaSource = source;
                this.UpdateLyricsViewer();
            }

            this.positionTimer.IsEnabled = true;
        }

        /// <summary>
        /// Closes the media of both players; the DRM resources of a Flash source are released.
        /// </summary>
        public void CloseMedia()
        {
            this.positionTimer.IsEnabled = false;
            if (this.mediaPlayer.MediaSource != null)
            {
                this.mediaPlayer.CloseMedia();
            }
            if (this.flashControl.MediaSource != null)
            {
                this.flashControl.MediaSource = null;
            }
            this.seekSlider.MaxValue = 0;
            this.seekSlider.Value = 0;
            this.timeText.Text = FormatTime(TimeSpan.Zero) + " / " + FormatTime(TimeSpan.Zero);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (e.Cancel)
            {
                return;
            }

            // The window stays for the next media: it is hidden instead of closed. When the
            // application shuts down the close cannot be cancelled, and the window really closes.
            this.CloseMedia();
            if (this.lyricsViewer != null)
            {
                this.lyricsViewer.Close();
            }
            e.Cancel = true;
            this.Hide();
        }

        private void JoinCommands(
            System.Windows.Input.ICommand play,
            System.Windows.Input.ICommand pause,
            System.Windows.Input.ICommand stop,
            System.Windows.Input.ICommand seek)
        {
            this.playButton.Command = play;
            this.pauseButton.Command = pause;
            this.stopButton.Command = stop;
            this.rewindButton.Command = seek;
            this.forwardButton.Command = seek;
        }

        private void OnPositionTick(object sender, EventArgs e)
        {
            TimeSpan position;
            TimeSpan duration;
            if (this.isFlash)
            {
                position = this.flashControl.CurrentPosition;
                duration = this.flashControl.Duration;
            }
            else
            {
                var item = this.mediaPlayer.CurrentItem;
                position = this.mediaPlayer.CurrentPosition;
                duration = item != null ? item.Duration : TimeSpan.Zero;
            }

            this.timeText.Text = FormatTime(position) + " / " + FormatTime(duration);

            // While the user drags the seek thumb, the slider keeps the dragged value.
            if (!this.seekSlider.IsDragStarted)
            {
                this.seekSlider.MaxValue = duration.TotalSeconds;
                this.seekSlider.Value = Math.Min(position.TotalSeconds, duration.TotalSeconds);
            }
        }

        private void OnSeekCompleted(double value)
        {
            if (this.isFlash)
            {
                if (this.flashControl.MediaSource != null)
                {
                    this.flashControl.CurrentPosition = TimeSpan.FromSeconds(value);
                }
            }
            else if (this.mediaPlayer.MediaSource != null)
            {
                this.mediaPlayer.CurrentPosition = TimeSpan.FromSeconds(value);
            }
        }

        private void OnVolumeCompleted(double value)
        {
            var volume = (int)Math.Round(value);
            if (this.isFlash)
            {
                this.flashControl.Volume = volume;
            }
            else
            {
                this.mediaPlayer.Volume = volume;
            }
        }

        private void OnMuteToggled(object sender, RoutedEventArgs e)
        {
            var mute = this.muteButton.IsChecked == true;
            if (this.isFlash)
            {
                this.flashControl.Mute = mute;
            }
            else
            {
                this.mediaPlayer.Mute = mute;
            }
        }

        private void OnLyricsButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.lyricsViewer == null)
            {
                this.lyricsViewer = new WinLylicsViewer { Owner = this };
                this.lyricsViewer.Closed += (s, args) => this.lyricsViewer = null;
            }
            this.UpdateLyricsViewer();
            this.lyricsViewer.Show();
            this.lyricsViewer.Activate();
        }

        private void UpdateLyricsViewer()
        {
            if (this.lyricsViewer != null)
            {
                this.lyricsViewer.LyricsBlock.Text = this.mediaPlayer.UnSynchronisedLyrics;
            }
        }

        private static string FormatTime(TimeSpan time)
        {
            return ((int)time.TotalMinutes).ToString("00") + ":" + time.Seconds.ToString("00");
        }
    }
}
