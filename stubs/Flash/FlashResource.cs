// Stand-in for FlashResource, the resource class holding the designer-saved state of the Flash control: no state is saved, so the control starts empty.
namespace Allavik.ELibrary.VisualMedia.Flash
{
    internal static class FlashResource
    {
        /// <summary>
        /// No saved control state: the control is created with its defaults until a movie is loaded.
        /// </summary>
        internal static object AxShockwaveFlash
        {
            get { return null; }
        }
    }
}
