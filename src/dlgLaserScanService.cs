/*
 * A fixed-size service dialog that shows a colour frame, either from a still picture loaded from
 * disk or from a video clip that clsVideoPlayback renders into picFrameColor's window. On load it
 * restores the last saved form position and, only when FrameFromClip is set, creates and
 * initialises the player; otherwise it hides the clip group. On closing it saves a changed
 * position and shuts the player down. The clip buttons and GetFrame all use m_clip, so they depend
 * on FrameFromClip having been true when the form loaded.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using TORLATIX.Core;
using TORLATIX.Tech.Multimedia;
using TORLATIX.Tech.CS;
using System.IO;

namespace TORLATIX.LaserScan {
    public partial class dlgLaserScanService : Form {

        /// <summary>
        /// Position read at load, or -1 when none is stored; closing compares against it so an
        /// unmoved form writes nothing.
        /// </summary>
        private int m_x, m_y;

        /// <summary>
        /// Created only in Load when FrameFromClip is true, and null otherwise.
        /// </summary>
        clsVideoPlayback m_clip;

        /// <summary>
        /// Appended to the player's init argument, so it must be set before the form loads.
        /// </summary>
        public string PathToElecard;
        /// <summary>
        /// Read only in Load, so setting it after the form is shown has no effect.
        /// </summary>
        public bool FrameFromClip;

        public dlgLaserScanService() {
            InitializeComponent();
        }

        private void dlgLaserScanService_Load(object sender, EventArgs e) {
            clsConfiguration lcfg = new clsConfiguration(LOC.str[197]);

            m_x = lcfg.GetInt(LOC.str[198], LOC.str[199], -1);
            m_y = lcfg.GetInt(LOC.str[198], LOC.str[200], -1);

            // The saved position is used only when both values were stored; a -1 from either keeps
            // the default placement.
            if (m_x != -1 && m_y != -1)
                clsMaW.MoveFormToPosition(this, clsMaW.enmPositions.UpperLeft, clsMaW.enmPositions.UpperLeft,
                                          new Rectangle(m_x, m_y, 0, 0), 0, 0);

            if (FrameFromClip) {
                m_clip = new clsVideoPlayback();
                // The init argument is picFrameColor's window handle as decimal text, then
                // LOC.str[201], then PathToElecard, which ties the player's output to that picture
                // box.
                m_clip.ExecuteFunction(clsVideoPlayback.enmVPFuncID.InitClip, picFrameColor.Handle.ToString() +
                                                                              LOC.str[201] +
                                                                              PathToElecard);

                // Stopped right after init, so nothing plays until a clip is loaded or Play is
                // pressed.
                m_clip.ExecuteFunction(clsVideoPlayback.enmVPFuncID.StopClip, "");
            } else
                grpClip.Visible = false;
        }

        private void dlgLaserScanService_FormClosing(object sender, FormClosingEventArgs e) {
            clsConfiguration lcfg = new clsConfiguration(LOC.str[197]);

            if (m_x != this.Left || m_y != this.Top) {
                lcfg.Set(LOC.str[198], LOC.str[199], this.Left);
                lcfg.Set(LOC.str[198], LOC.str[200], this.Top);
            }

            if (m_clip != null) {
                // ReleaseDDraw is called before DeinitClip.
                m_clip.ExecuteFunction(clsVideoPlayback.enmVPFuncID.ReleaseDDraw,  "");
                m_clip.ExecuteFunction(clsVideoPlayback.enmVPFuncID.DeinitClip, "");
            }
        }

        private void btnLoadTestPic_Click(object sender, EventArgs e) {
            if (openFileDialog1.ShowDialog() == DialogResult.OK) {
                // Reuses the unload handler so the previous image is disposed first.
                btnUnloadPic_Click(sender, e);
                // Draws a copy of the file bitmap so the original, which holds the file open, can
                // be disposed while the copy stays on screen.
                using (Bitmap pic = new Bitmap(openFileDialog1.FileName))
                    picFrameColor.Image = new Bitmap(pic);
            }
        }

        private void btnUnloadPic_Click(object sender, EventArgs e) {
            // Detached before disposal so the picture box never paints a disposed image.
            Image pic = picFrameColor.Image;
            picFrameColor.Image = null;
            if (pic != null)
                pic.Dispose();
        }

        private void btnGC_Click(object sender, EventArgs e) {
            GC.Collect();
        }

        private void chkLogging_CheckedChanged(object sender, EventArgs e) {
            // Sets a static flag on clsPipeDeform, so it applies to every user of that class, not
            // only this dialog.
            clsPipeDeform.m_WriteCSVFiles = chkLogging.Checked;
        }

        public Bitmap GetFrame() {
            // Returns the player's last frame as a Bitmap.
            return (Bitmap)m_clip.GetValue(clsVideoPlayback.enmVPFuncID.GetLastFrameAsBitmap);
        }

        private void btnLoadClip_Click(object sender, EventArgs e) {
            clsConfiguration lcfg = new clsConfiguration(clsCore.RunningAppName);

            // Starts in the folder saved by the previous clip load, or with an empty default on
            // first use.
            openFileDialog1.InitialDirectory = lcfg.GetString(LOC.str[202], LOC.str[203], "");
            if (openFileDialog1.ShowDialog() == DialogResult.OK) {
                m_clip.ExecuteFunction(clsVideoPlayback.enmVPFuncID.LoadClipPath, openFileDialog1.FileName);
                m_clip.ExecuteFunction(clsVideoPlayback.enmVPFuncID.PlayClip, "");

                // The title shows the clip file name, and its folder is stored for the next load.
                this.Text = Path.GetFileName(openFileDialog1.FileName);
                lcfg.Set(LOC.str[202], LOC.str[203], Path.GetDirectoryName(openFileDialog1.FileName));
            }
        }

        private void btnPlayClip_Click(object sender, EventArgs e) {
            // Play releases the drawing surface before starting, unlike Resume, which calls
            // PlayClip directly.
            m_clip.ExecuteFunction(clsVideoPlayback.enmVPFuncID.ReleaseDDraw, "");
            m_clip.ExecuteFunction(clsVideoPlayback.enmVPFuncID.PlayClip, "");
        }

        private void btnPause_Click(object sender, EventArgs e) {
            m_clip.ExecuteFunction(clsVideoPlayback.enmVPFuncID.PauseClip, "");
        }

        private void btnResume_Click(object sender, EventArgs e) {
            m_clip.ExecuteFunction(clsVideoPlayback.enmVPFuncID.PlayClip, "");
        }
    }
}
