using System;

namespace Allavik.Pattern.Mvvm.Popup
{
    /// <summary>
    /// Event data of <see cref="IInteractionRequest.Raised"/>: the popup context and the callback to
    /// run when the interaction completes.
    /// </summary>
    public class InteractionRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InteractionRequestEventArgs"/> class.
        /// </summary>
        /// <param name="context">The context of the interaction.</param>
        /// <param name="callback">The callback to run when the interaction completes; may be null.</param>
        public InteractionRequestEventArgs(PopupNotification context, Action<PopupNotification> callback)
        {
            this.Context = context;
            this.Callback = callback;
        }

        /// <summary>
        /// Gets the context of the interaction.
        /// </summary>
        public PopupNotification Context { get; private set; }

        /// <summary>
        /// Gets the callback to run when the interaction completes.
        /// </summary>
        public Action<PopupNotification> Callback { get; private set; }
    }
}
