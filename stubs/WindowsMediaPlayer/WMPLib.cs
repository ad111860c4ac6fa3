// Stand-in for the Windows Media Player type library WMPLib (wmp.dll): only the interfaces and members the media player uses.
namespace WMPLib
{
    using System.Runtime.InteropServices;

    public interface IWMPSettings
    {
        bool autoStart { get; set; }

        int volume { get; set; }

        bool mute { get; set; }

        void setMode(string bstrMode, bool varfMode);
    }

    public interface IWMPControls
    {
        double currentPosition { get; set; }

        void play();

        void pause();

        void stop();
    }

    public interface IWMPPlaylist
    {
        void clear();
    }

    public interface IWMPMedia
    {
        double duration { get; }

        string name { get; }
    }

    /// <summary>
    /// The control's event dispinterface; the DISPIDs are those of wmp.idl.
    /// </summary>
    [ComImport]
    [Guid("6BF52A51-394A-11d3-B153-00C04F79FAA6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _WMPOCXEvents
    {
        [DispId(5101)]
        void PlayStateChange(int NewState);

        [DispId(5202)]
        void PositionChange(double oldPosition, double newPosition);

        [DispId(5806)]
        void CurrentItemChange(object pdispMedia);

        [DispId(6511)]
        void MouseMove(short nButton, short nShiftState, int fX, int fY);
    }
}
