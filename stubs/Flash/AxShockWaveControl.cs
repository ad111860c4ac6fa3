// Stand-in for AxShockWaveControl, the wrapper of the Shockwave Flash ActiveX control: only the members FlashControl and FlashPlayerCommandSet use.
namespace Allavik.ELibrary.VisualMedia.Flash
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Hosts the Shockwave Flash control (CLSID d27cdb6e-ae6d-11cf-96b8-444553540000); the movie is
    /// handed over through OcxState. Methods and properties are forwarded to the control through late
    /// binding.
    /// </summary>
    public class AxShockWaveControl : AxHost
    {
        private const int WM_MOUSEMOVE = 0x0200;

        private dynamic ocx;

        public AxShockWaveControl()
            : base("d27cdb6e-ae6d-11cf-96b8-444553540000")
        {
        }

        /// <summary>
        /// AxHost does not offer mouse events of the hosted control, so this one is raised from the
        /// control's window messages.
        /// </summary>
        public new event EventHandler MouseMove;

        public int FrameNum
        {
            get { return Ocx.FrameNum; }
        }

        public int TotalFrames
        {
            get { return Ocx.TotalFrames; }
        }

        public bool Playing
        {
            get { return Ocx.Playing; }
        }

        public void Play()
        {
            Ocx.Play();
        }

        public void Stop()
        {
            Ocx.Stop();
        }

        public void StopPlay()
        {
            Ocx.StopPlay();
        }

        public void GotoFrame(int FrameNum)
        {
            Ocx.GotoFrame(FrameNum);
        }

        private dynamic Ocx
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new InvalidActiveXStateException("Ocx", ActiveXInvokeKind.MethodInvoke);
                }
                return this.ocx;
            }
        }

        protected override void AttachInterfaces()
        {
            this.ocx = this.GetOcx();
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_MOUSEMOVE)
            {
                MouseMove?.Invoke(this, EventArgs.Empty);
            }
            base.WndProc(ref m);
        }
    }
}
