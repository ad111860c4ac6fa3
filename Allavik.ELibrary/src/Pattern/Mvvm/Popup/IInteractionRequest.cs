/*
 * Declares a single Raised event that carries InteractionRequestEventArgs to its subscribers.
 */
using System;

namespace Allavik.Pattern.Mvvm.Popup
{
    public interface IInteractionRequest
    {
        event EventHandler<InteractionRequestEventArgs> Raised;

    }
}
