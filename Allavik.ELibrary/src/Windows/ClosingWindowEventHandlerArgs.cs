using System;

namespace Allavik.Windows
{
  /// <summary>
  /// Raised by the close button of <see cref="BorderlessWindowCommands"/> before the window is
  /// closed; a subscriber sets Cancelled to keep the window open.
  /// </summary>
  public class ClosingWindowEventHandlerArgs : EventArgs
  {
    public bool Cancelled { get; set; }
  }
}
