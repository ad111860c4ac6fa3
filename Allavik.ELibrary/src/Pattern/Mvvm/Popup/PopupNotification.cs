namespace Allavik.Pattern.Mvvm.Popup
{
    /// <summary>
    /// The context of a popup request: the title of the popup window.
    /// </summary>
    public class PopupNotification
    {
        /// <summary>
        /// Gets or sets the title shown in the header of the popup window.
        /// </summary>
        public string Title { get; set; }
    }
}
