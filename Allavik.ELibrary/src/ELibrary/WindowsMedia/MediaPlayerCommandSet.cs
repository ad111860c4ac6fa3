namespace Allavik.ELibrary.WindowsMedia
{
    using System;
    using System.Windows.Input;
    using Allavik.Pattern.Mvvm;

    /// <summary>
    /// The command set for the media player. The player's own event sets PlayState, so the commands
    /// only call the player.
    /// </summary>
    public class MediaPlayerCommandSet : ViewModel
    {
        /// <summary>
        /// <see cref="Play"/> command name.
        /// </summary>
        public const string PlayCommandName = "Play";

        /// <summary>
        /// <see cref="Stop"/> command name.
        /// </summary>
        public const string StopCommandName = "Stop";

        /// <summary>
        /// <see cref="Pause"/> command name.
        /// </summary>
        public const string PauseCommandName = "Pause";

        /// <summary>
        /// <see cref="Seek"/> command name.
        /// </summary>
        public const string SeekCommandName = "Seek";

        private MediaPlayer player;

        internal MediaPlayerCommandSet(MediaPlayer player)
        {
            if (player == null)
            {
                throw Error.ArgumentNull("player");
            }

            this.player = player;
        }

        /// <summary>
        /// Gets or sets the play command.
        /// </summary>
        public ICommand Play
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the stop command.
        /// </summary>
        public ICommand Stop
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the pause command.
        /// </summary>
        public ICommand Pause
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the seek command.
        /// </summary>
        public ICommand Seek
        {
            get;
            set;
        }

        /// <summary>
        /// Play, Stop and Pause are offered only once the ActiveX control is created.
        /// </summary>
        [CanExecuteAttribute(CommandName = StopCommandName)]
        [CanExecuteAttribute(CommandName = PauseCommandName)]
        [CanExecuteAttribute(CommandName = PlayCommandName)]
        private bool CanExecute()
        {
            return this.player.InnerPlayer.OcxState != null;
        }

        [CanExecuteAttribute(CommandName = PlayCommandName)]
        private bool CanPlay(object parameter, CommandQueryContext context)
        {
            switch (this.player.PlayState)
            {
                case PlayState.Stopped:
                case PlayState.Paused:
                case PlayState.Ready:
                case PlayState.MediaEnded:
                    return true;
                default:
                    return false;
            }
        }

        [ExecuteAttribute(CommandName = PlayCommandName)]
        private void ExecutePlay(object parameter, CommandContext context)
        {
            this.player.InnerPlayer.Ctlcontrols.play();
        }

        [CanExecuteAttribute(CommandName = StopCommandName)]
        private bool CanStop(object parameter, CommandQueryContext context)
        {
            switch (this.player.PlayState)
            {
                case PlayState.Paused:
                case PlayState.Playing:
                    return true;
                default:
                    return false;
            }
        }

        [ExecuteAttribute(CommandName = StopCommandName)]
        private void ExecuteStop(object parameter, CommandContext context)
        {
            this.player.InnerPlayer.Ctlcontrols.stop();
        }

        [CanExecuteAttribute(CommandName = PauseCommandName)]
        private bool CanPause(object parameter, CommandQueryContext context)
        {
            return this.player.PlayState == PlayState.Playing;
        }

        [ExecuteAttribute(CommandName = PauseCommandName)]
        private void ExecutePause(object parameter, CommandContext context)
        {
            this.player.InnerPlayer.Ctlcontrols.pause();
        }

        /// <summary>
        /// The seek offset is accepted as a double of seconds or as a TimeSpan.
        /// </summary>
        private static bool TryGetSeekOffsetInSeconds(object commandParameter, out double offset)
        {
            if (commandParameter is double)
            {
                offset = (double)commandParameter;
                return true;
            }
            else if (commandParameter is TimeSpan)
            {
                offset = ((TimeSpan)commandParameter).TotalSeconds;
                return true;
            }
            else
            {
                offset = double.NaN;
                return false;
            }
        }

        /// <summary>
        /// Seek needs an offset of an accepted type and a current item to take the duration from.
        /// </summary>
        [CanExecuteAttribute(CommandName = SeekCommandName)]
        private bool CanSeek(object parameter, CommandQueryContext context)
        {
            double offset;
            return this.player.CurrentItem != null && TryGetSeekOffsetInSeconds(parameter, out offset);
        }

        [ExecuteAttribute(CommandName = SeekCommandName)]
        private void ExecuteSeek(object parameter, CommandContext context)
        {
            double offset;
            var item = this.player.CurrentItem;
            if (item == null || TryGetSeekOffsetInSeconds(parameter, out offset) == false)
            {
                return;
            }

            // The sum is clamped to [0, duration]; setting CurrentPosition seeks the player.
            var currentPositionInSeconds = this.player.CurrentPosition.TotalSeconds;
            var durationInSeconds = item.Duration.TotalSeconds;
            this.player.CurrentPosition = TimeSpan.FromSeconds(Math.Max(0, Math.Min(durationInSeconds, currentPositionInSeconds + offset)));
        }
    }
}
