using System;

namespace Allavik.Pattern.Mvvm.Popup
{
    /// <summary>
    /// Basic implementation of an interaction request, useful for cases where a custom request
    /// is not required.
    /// </summary>
    public class InteractionRequest<TInteraction> : IInteractionRequest
    {
        /// <summary>
        /// Fired when an interaction is requested.
        /// </summary>
        public event EventHandler<InteractionRequestEventArgs> Raised;

        /// <summary>
        /// Raises this <see cref="InteractionRequest{TInteraction}"/>.
        /// </summary>
        /// <param name="context">The context value to pass along with the notification to the interaction request subscribers.</param>
        public void Raise(PopupNotification context)
        {
            // With no subscribers, the request is dropped, and any callback never runs.
            if (this.Raised != null)
            {
                // This overload passes a null callback, so handlers must allow a null callback.
                this.Raised(this, new InteractionRequestEventArgs(context, null));
            }
        }

        /// <summary>
        /// Raises this <see cref="InteractionRequest{TInteraction}"/>.
        /// </summary>
        /// <param name="context">The context value to use for this interaction.</param>
        /// <param name="callback">The callback to execute when the interaction completes.</param>
        public void Raise(PopupNotification context, Action<PopupNotification> callback)
        {
            if (this.Raised != null)
            {
                this.Raised(this, new InteractionRequestEventArgs(context, callback));
            }
        }

    }
}
