/*
 * Exposes play, stop, pause and seek commands for one FlashControl, with the logic in private
 * methods bound to each command through the name constants in CanExecute and Execute attributes.
 * Play, Stop and Pause each have two can-execute checks, one on the inner player's OcxState and
 * one on the control's PlayState. Each execute method drives the inner player and then records the
 * new PlayState. Seek moves the position by a clamped relative offset.
 */
namespace Allavik.ELibrary.VisualMedia.Flash
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Dynamic;
    using System.Windows;
    using System.Windows.Input;
    using Allavik.Pattern.Mvvm;
    using WinForms = System.Windows.Forms;

    /// <summary>
    /// The command set for Flash player.
    /// </summary>
    public class FlashPlayerCommandSet : ViewModel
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

        /// <summary>
        /// The control that every command drives and whose PlayState and CurrentPosition they read
        /// and write; set once in the constructor.
        /// </summary>
        private FlashControl player;

        /// <summary>
        /// A null control is rejected here, so no command method has to check it.
        /// </summary>
        internal FlashPlayerCommandSet(FlashControl player)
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
        /// Shared by Play, Stop and Pause; Seek does not carry it, so a seek query never looks at
        /// OcxState.
        /// </summary>
        [CanExecuteAttribute(CommandName = StopCommandName)]
        [CanExecuteAttribute(CommandName = PauseCommandName)]
        [CanExecuteAttribute(CommandName = PlayCommandName)]
        private bool CanExecute()
        {
            return this.player.InnerPlayer.OcxState != null;
        }

        /// <summary>
        /// Play is offered from Stopped or Paused, not while already Playing.
        /// </summary>
        [CanExecuteAttribute(CommandName = PlayCommandName)]
        private bool CanPlay(object parameter, CommandQueryContext context)
        {
            switch (this.player.PlayState)
            {
                case FlashPlayState.Stopped:
                case FlashPlayState.Paused:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The player is started before PlayState is set, so if Play throws, the recorded state
        /// stays as it was.
        /// </summary>
        [ExecuteAttribute(CommandName = PlayCommandName)]
        private void ExecutePlay(object parameter, CommandContext context)
        {
            this.player.InnerPlayer.Play();
            this.player.PlayState = FlashPlayState.Playing;
        }

        /// <summary>
        /// Stop is offered from Paused or Playing; a stopped player has nothing to stop.
        /// </summary>
        [CanExecuteAttribute(CommandName = StopCommandName)]
        private bool CanStop(object parameter, CommandQueryContext context)
        {
            switch (this.player.PlayState)
            {
                case FlashPlayState.Paused:
                case FlashPlayState.Playing:
                    return true;
                default:
                    return false;
            }
        }

        [ExecuteAttribute(CommandName = StopCommandName)]
        private void ExecuteStop(object parameter, CommandContext context)
        {
            this.player.InnerPlayer.Stop();
            this.player.PlayState = FlashPlayState.Stopped;
        }

        /// <summary>
        /// Pause is offered only while Playing, so a paused player cannot be paused again.
        /// </summary>
        [CanExecuteAttribute(CommandName = PauseCommandName)]
        private bool CanPause(object parameter, CommandQueryContext context)
        {
            switch (this.player.PlayState)
            {
                case FlashPlayState.Playing:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Calls StopPlay, not Stop, and records Paused, from which both Play and Stop are offered.
        /// </summary>
        [ExecuteAttribute(CommandName = PauseCommandName)]
        private void ExecutePause(object parameter, CommandContext context)
        {
            this.player.InnerPlayer.StopPlay();
            this.player.PlayState = FlashPlayState.Paused;
        }

        /// <summary>
        /// A double is taken as seconds, and a TimeSpan is converted through TotalSeconds, so
        /// TimeSpan.FromSeconds(-10) yields -10 and seeks backward.
        /// </summary>
        private static bool TryGetSeekOffsetInSeconds(object commandParameter, out double offset)
        {
            // Only a boxed double matches; a boxed int such as 5, or the string "5", falls through
            // and yields false.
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
                // The out value must be assigned; NaN is never used because both callers test the
                // return first.
                offset = double.NaN;
                return false;
            }
        }

        /// <summary>
        /// Seek's availability depends only on the parameter's type, not on PlayState.
        /// </summary>
        [CanExecuteAttribute(CommandName = SeekCommandName)]
        private bool CanSeek(object parameter, CommandQueryContext context)
        {
            double offset;
            return TryGetSeekOffsetInSeconds(parameter, out offset);
        }

        [ExecuteAttribute(CommandName = SeekCommandName)]
        private void ExecuteSeek(object parameter, CommandContext context)
        {
            double offset;
            // A parameter of the wrong type is ignored silently, with no error raised.
            if (TryGetSeekOffsetInSeconds(parameter, out offset) == false)
            {
                return;
            }

            var currentPositionInSeconds = this.player.CurrentPosition.TotalSeconds;
            var durationInSeconds = this.player.Duration.TotalSeconds;
            // The target is clamped to 0..duration: with a 120 s duration and position 100 s, an
            // offset of 30 gives min(120, 130) = 120, and an offset of -150 gives max(0, -50) = 0.
            this.player.CurrentPosition = TimeSpan.FromSeconds(Math.Max(0, Math.Min(durationInSeconds, currentPositionInSeconds + offset)));
            // Playback always resumes after a seek, even from Stopped or Paused, so PlayState is
            // set to Playing here too: the control sets it only when the position changes, and a
            // clamped seek (back from 0, on from the end) leaves the position as it was.
            this.player.InnerPlayer.Play();
            this.player.PlayState = FlashPlayState.Playing;
        }
    }
}
