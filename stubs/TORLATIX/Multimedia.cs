// Stand-in for clsVideoPlayback (the Elecard clip player, a renderer) and clsVCR (the host's video control)
// of the maker's library TORLATIX.Tech.Multimedia (not served anywhere): plays MJPEG .avi clips through
// OpenCvSharp's VideoCapture into the window whose handle InitClip gets.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using OpenCvSharp;
using TORLATIX.Tech.CS;

namespace TORLATIX.Tech.Multimedia
{
    /// <summary>Empty stand-in for the host's video control.</summary>
    public class clsVCR
    {
    }

    public class clsVideoPlayback
    {
        public enum enmVPFuncID
        {
            InitClip,
            DeinitClip,
            LoadClipPath,
            PlayClip,
            PauseClip,
            StopClip,
            ReleaseDDraw,
            GetLastFrameAsBitmap
        }

        private Control m_window;
        private VideoCapture m_capture;
        private Bitmap m_frame;
        private readonly Timer m_timer = new Timer();

        public clsVideoPlayback()
        {
            m_timer.Tick += (s, e) => NextFrame();
        }

        /// <param name="parameter">InitClip: "window handle|player path"; LoadClipPath: the clip file.</param>
        public void ExecuteFunction(enmVPFuncID function, string parameter)
        {
            switch (function)
            {
                case enmVPFuncID.InitClip:
                    m_window = Control.FromHandle(new IntPtr(long.Parse(parameter.Split(LOC.str[201][0])[0])));
                    break;
                case enmVPFuncID.LoadClipPath:
                    ExecuteFunction(enmVPFuncID.DeinitClip, "");
                    m_capture = new VideoCapture(parameter);
                    m_timer.Interval = Math.Max(10, (int)(1000 / (m_capture.Fps > 0 ? m_capture.Fps : 25)));
                    NextFrame();
                    break;
                case enmVPFuncID.PlayClip:
                    if (m_capture != null && m_capture.PosFrames >= m_capture.FrameCount) m_capture.PosFrames = 0; // from the start again
                    m_timer.Enabled = m_capture != null;
                    break;
                case enmVPFuncID.PauseClip:
                    m_timer.Stop();
                    break;
                case enmVPFuncID.StopClip:
                    m_timer.Stop();
                    if (m_capture != null) m_capture.PosFrames = 0;
                    break;
                case enmVPFuncID.ReleaseDDraw:
                    if (m_window != null) m_window.BackgroundImage = null;
                    break;
                case enmVPFuncID.DeinitClip:
                    m_timer.Stop();
                    if (m_capture != null) m_capture.Dispose();
                    m_capture = null;
                    break;
            }
        }

        /// <returns>GetLastFrameAsBitmap: a copy of the current frame, <c>null</c> before the first one.</returns>
        public object GetValue(enmVPFuncID function)
        {
            if (function != enmVPFuncID.GetLastFrameAsBitmap || m_frame == null) return null;
            return new Bitmap(m_frame);
        }

        private void NextFrame()
        {
            using (Mat mat = new Mat())
            {
                if (m_capture == null || !m_capture.Read(mat) || mat.Empty())
                {
                    m_timer.Stop();
                    return;
                }
                Bitmap frame;
                using (MemoryStream ms = new MemoryStream(mat.ToBytes(".bmp")))
                using (Bitmap decoded = new Bitmap(ms))
                    frame = new Bitmap(decoded);
                if (m_frame != null) m_frame.Dispose();
                m_frame = frame;
                if (m_window != null)
                {
                    Image shown = m_window.BackgroundImage;
                    m_window.BackgroundImageLayout = ImageLayout.Zoom;
                    m_window.BackgroundImage = new Bitmap(frame);
                    if (shown != null) shown.Dispose();
                }
            }
        }
    }
}
