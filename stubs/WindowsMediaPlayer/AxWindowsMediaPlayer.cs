// Stand-in for the Windows Media Player ActiveX wrapper AxWMPLib.AxWindowsMediaPlayer (aximp output of wmp.dll): only the members MediaPlayer, MediaItem and MediaPlayerCommandSet use.
namespace AxWMPLib
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using WMPLib;

    /// <summary>
    /// Hosts the Windows Media Player control (CLSID 6bf52a52-394a-11d3-b153-00c04f79faa6). Properties
    /// and methods are forwarded to the control through late binding; the control's events come in
    /// through a connection point sink.
    /// </summary>
    public class AxWindowsMediaPlayer : AxHost
    {
        private dynamic ocx;
        private AxWindowsMediaPlayerEventMulticaster eventMulticaster;
        private ConnectionPointCookie cookie;

        public AxWindowsMediaPlayer()
            : base("6bf52a52-394a-11d3-b153-00c04f79faa6")
        {
        }

        public event _WMPOCXEvents_CurrentItemChangeEventHandler CurrentItemChange;
        public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;
        public event _WMPOCXEvents_PositionChangeEventHandler PositionChange;
        public event _WMPOCXEvents_MouseMoveEventHandler MouseMoveEvent;

        public string URL
        {
            get { return Ocx.URL; }
            set { Ocx.URL = value; }
        }

        public string uiMode
        {
            get { return Ocx.uiMode; }
            set { Ocx.uiMode = value; }
        }

        public bool stretchToFit
        {
            get { return Ocx.stretchToFit; }
            set { Ocx.stretchToFit = value; }
        }

        public bool enableContextMenu
        {
            get { return Ocx.enableContextMenu; }
            set { Ocx.enableContextMenu = value; }
        }

        public IWMPSettings settings
        {
            get { return new Settings(Ocx.settings); }
        }

        public IWMPControls Ctlcontrols
        {
            get { return new Controls(Ocx.controls); }
        }

        public IWMPPlaylist currentPlaylist
        {
            get { return new Playlist(Ocx.currentPlaylist); }
        }

        public IWMPMedia currentMedia
        {
            get
            {
                var media = Ocx.currentMedia;
                return media == null ? null : new Media(media);
            }
        }

        public void close()
        {
            Ocx.close();
        }

        private dynamic Ocx
        {
            get
            {
                if (this.ocx == null)
                {
                    // Every member reports "Ocx" and MethodInvoke here. The aximp wrapper names
                    // the member and its invoke kind.
                    throw new InvalidActiveXStateException("Ocx", ActiveXInvokeKind.MethodInvoke);
                }
                return this.ocx;
            }
        }

        protected override void AttachInterfaces()
        {
            this.ocx = this.GetOcx();
        }

        protected override void CreateSink()
        {
            this.eventMulticaster = new AxWindowsMediaPlayerEventMulticaster(this);
            this.cookie = new ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(_WMPOCXEvents));
        }

        protected override void DetachSink()
        {
            if (this.cookie != null)
            {
                this.cookie.Disconnect();
                this.cookie = null;
            }
        }

        internal void RaiseOnCurrentItemChange(_WMPOCXEvents_CurrentItemChangeEvent e)
        {
            CurrentItemChange?.Invoke(this, e);
        }

        internal void RaiseOnPlayStateChange(_WMPOCXEvents_PlayStateChangeEvent e)
        {
            PlayStateChange?.Invoke(this, e);
        }

        internal void RaiseOnPositionChange(_WMPOCXEvents_PositionChangeEvent e)
        {
            PositionChange?.Invoke(this, e);
        }

        internal void RaiseOnMouseMoveEvent(_WMPOCXEvents_MouseMoveEvent e)
        {
            MouseMoveEvent?.Invoke(this, e);
        }

        private sealed class Settings : IWMPSettings
        {
            private readonly dynamic inner;

            public Settings(object inner) { this.inner = inner; }

            public bool autoStart { get { return inner.autoStart; } set { inner.autoStart = value; } }

            public int volume { get { return inner.volume; } set { inner.volume = value; } }

            public bool mute { get { return inner.mute; } set { inner.mute = value; } }

            public void setMode(string bstrMode, bool varfMode) { inner.setMode(bstrMode, varfMode); }
        }

        private sealed class Controls : IWMPControls
        {
            private readonly dynamic inner;

            public Controls(object inner) { this.inner = inner; }

            public double currentPosition { get { return inner.currentPosition; } set { inner.currentPosition = value; } }

            public void play() { inner.play(); }

            public void pause() { inner.pause(); }

            public void stop() { inner.stop(); }
        }

        private sealed class Playlist : IWMPPlaylist
        {
            private readonly dynamic inner;

            public Playlist(object inner) { this.inner = inner; }

            public void clear() { inner.clear(); }
        }

        private sealed class Media : IWMPMedia
        {
            private readonly dynamic inner;

            public Media(object inner) { this.inner = inner; }

            public double duration { get { return inner.duration; } }

            public string name { get { return inner.name; } }
        }
    }

    /// <summary>
    /// The sink the control calls; each event is handed on to the wrapper.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class AxWindowsMediaPlayerEventMulticaster : _WMPOCXEvents
    {
        private readonly AxWindowsMediaPlayer parent;

        public AxWindowsMediaPlayerEventMulticaster(AxWindowsMediaPlayer parent)
        {
            this.parent = parent;
        }

        public void PlayStateChange(int NewState)
        {
            this.parent.RaiseOnPlayStateChange(new _WMPOCXEvents_PlayStateChangeEvent(NewState));
        }

        public void PositionChange(double oldPosition, double newPosition)
        {
            // Here oldPosition is dropped. In the aximp wrapper, the event object carries both
            // oldPosition and newPosition.
            this.parent.RaiseOnPositionChange(new _WMPOCXEvents_PositionChangeEvent(newPosition));
        }

        public void CurrentItemChange(object pdispMedia)
        {
            // Here pdispMedia is not passed on. In the aximp wrapper, the event object holds it.
            this.parent.RaiseOnCurrentItemChange(new _WMPOCXEvents_CurrentItemChangeEvent());
        }

        public void MouseMove(short nButton, short nShiftState, int fX, int fY)
        {
            // The button, shift state and coordinates are dropped here. The aximp wrapper's event
            // object carries all four.
            this.parent.RaiseOnMouseMoveEvent(new _WMPOCXEvents_MouseMoveEvent());
        }
    }

    public delegate void _WMPOCXEvents_CurrentItemChangeEventHandler(object sender, _WMPOCXEvents_CurrentItemChangeEvent e);

    public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);

    public delegate void _WMPOCXEvents_PositionChangeEventHandler(object sender, _WMPOCXEvents_PositionChangeEvent e);

    public delegate void _WMPOCXEvents_MouseMoveEventHandler(object sender, _WMPOCXEvents_MouseMoveEvent e);

    public class _WMPOCXEvents_CurrentItemChangeEvent
    {
    }

    public class _WMPOCXEvents_PlayStateChangeEvent
    {
        public int newState;

        public _WMPOCXEvents_PlayStateChangeEvent(int newState)
        {
            this.newState = newState;
        }
    }

    public class _WMPOCXEvents_PositionChangeEvent
    {
        public double newPosition;

        public _WMPOCXEvents_PositionChangeEvent(double newPosition)
        {
            this.newPosition = newPosition;
        }
    }

    public class _WMPOCXEvents_MouseMoveEvent
    {
    }
}
