/*
 * A COM-visible Windows Forms dialog that turns frames handed in by a host into a laser-measured
 * radius and, over one scan, into a diameter. The host sets DataPath and calls StartFromCOM, which
 * loads LaserScan.ini, applies the chosen camera's section and shows the form. The host then calls
 * BitmapFileCreatedCOM for each frame. MeasureFrame, shared with the service dialog's timer, gets
 * the radius from clsPipeDeform and, while a scan runs, records it with its time. Stopping a scan
 * turns those times into angles and shows dlgScanResult. Accepting it, or closing the form, raises
 * Finished; m_FinishedRaised keeps that to one call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TORLATIX.Core;
using TORLATIX.Tech.Multimedia;

namespace TORLATIX.LaserScan
{
    /// <summary>
    /// Laser scan dialog, started by the host program through <see cref="IdlgLaserScan"/>.
    /// </summary>
    /// <remarks>
    /// Measures the frames the host hands in, scans a ring of radii and reports the diameter of the scan result
    /// through <see cref="Finished"/>.
    /// </remarks>
    [ComVisible(true)]
    [Guid("3A94FFB6-22DA-4D21-A92D-0D07D41337E1")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IdlgLaserScanEvents))]
    public class dlgLaserScan : Form, IdlgLaserScan
    {
        #region Public fields, properties, methods, events and delegates

        /// <summary>
        /// Event is raised once when the dialog ends.
        /// </summary>
        /// <param name="ExitOK"><c>true</c> when the scan result was accepted.</param>
        /// <param name="diameter">The diameter of the scan result (mm), 0 without one.</param>
        public delegate void FinishedEvent(bool ExitOK, float diameter);

        /// <summary>
        /// Raised once when the dialog ends.
        /// </summary>
        public event FinishedEvent Finished;

        public delegate bool EvTestEvent(string s);

        public event EvTestEvent EvTest;

        /// <summary>
        /// The host's data folder, handed to the scan result (Main.pas, protocol file).
        /// </summary>
        public string DataPath
        {
            get { return m_DataPath; }
            set { m_DataPath = value; }
        }

        /// <summary>
        /// Reads LaserScan.ini, applies the chosen camera and shows the dialog owned by the host window.
        /// </summary>
        /// <param name="hWndOwner">Handle of the host window.</param>
        /// <param name="inIDE"><c>true</c>: modal; else the dialog returns at once and the result comes through <see cref="Finished"/>.</param>
        public void StartFromCOM(int hWndOwner, bool inIDE)
        {
            // The order matters: LoadSettings sets m_Camera, whose section ApplyCamera then reads.
            // Frames measured before this call would use unset values.
            LoadSettings();
            ApplyCamera();
            // Control.FromHandle returns null when the handle belongs to no control of this
            // process. The dialog is then shown without that owner.
            Control owner = Control.FromHandle(new IntPtr(hWndOwner));
            // ShowDialog blocks until the form closes. Show returns at once, and frames keep
            // arriving through BitmapFileCreatedCOM.
            if (inIDE) ShowDialog(owner);
            else Show(owner);
        }

        /// <summary>
        /// The host has written a frame to that file: measure it.
        /// </summary>
        public void BitmapFileCreatedCOM(string BitmapFilename)
        {
            Stopwatch grab = Stopwatch.StartNew();
            Bitmap frame;
            // The file is copied into a second bitmap and the first one disposed. This releases
            // the file lock that Bitmap(string) holds, so the host can write the next frame to the
            // same file. MeasureFrame takes ownership of the copy.
            using (Bitmap file = new Bitmap(BitmapFilename)) frame = new Bitmap(file);
            MeasureFrame(frame, grab.ElapsedMilliseconds);
        }

        #endregion

        #region Controls

        private System.ComponentModel.IContainer components;
        private PictureBox picFrame;
        private Label lblRadius;
        private Button btnStart;
        private Button btnStop;
        private ComboBox cboCalibration;
        private Button btnIrisUp;
        private Button btnIrisDown;
        private Button btnSetup;
        private Button btnService;
        private Button btnClose;
        private Timer tmrService;

        #endregion

        #region Members

        private string m_DataPath = "";
        /// <summary>
        /// DistortionFile and ScanCamIni names from the ini are combined with this folder.
        /// </summary>
        private string m_IniFolder = AppDomain.CurrentDomain.BaseDirectory;

        // LaserScan.ini: [LaserScan] and [Configurations]
        private string[] m_Cameras;
        private string m_Camera;
        private string m_Configuration;
        /// <summary>
        /// Stored in tenths: MeasureFrame passes m_Contrast / 10, so 25 becomes 2.5.
        /// </summary>
        private int m_Contrast;
        private int m_Threshold;
        /// <summary>
        /// A value of 0 switches the median off. Any other n is passed as 2n - 1, so 3 becomes 5
        /// and the window size is always odd.
        /// </summary>
        private int m_Median;
        private int m_MinSpotSize;
        private bool m_ServiceMode;
        private bool m_EnableManualCircle;
        private int m_CalcAngleTolerance;
        private bool m_FrameFromClip;
        private string m_ElecardPath;
        /// <summary>
        /// This array and m_ConfigurationCams run in parallel. Entry i comes from the keys
        /// Name(i+1) and Cams(i+1) of [Configurations].
        /// </summary>
        private string[] m_ConfigurationNames;
        private string[] m_ConfigurationCams;
        private int m_ConfigurationsVer;

        // LaserScan.ini: the camera's section
        private float m_FOV;
        private float m_LaserDistance;
        private float m_ZOffset;
        private bool m_VerticalLasers;
        private float m_MissLeft;
        private float m_MissRight;
        /// <summary>
        /// Multiplies m_MinSpotSize before the spot search, so the lower size bound scales per
        /// camera.
        /// </summary>
        private int m_SpotsizeFactor;
        private int m_MaxSpotSize;
        private int m_MaxRegions;
        private bool m_RauschKS135;
        /// <summary>
        /// Null unless the camera's section asks for the Rausch camera and its Init succeeded. The
        /// calibration box and iris buttons are visible only when it is set.
        /// </summary>
        private clsRauschCamControl m_RauschCam;
        private clsVCR m_vcr = new clsVCR();

        // Scan
        private List<LaserScanMeasurementData> m_radList = new List<LaserScanMeasurementData>();
        private Stopwatch m_ScanWatch = new Stopwatch();
        private bool m_Scanning;
        /// <summary>
        /// Set by the Rausch camera's macros. While true, MeasureFrame drops every frame
        /// unmeasured.
        /// </summary>
        private bool m_MeasuringPaused;
        /// <summary>
        /// Once true, RaiseFinished does nothing, so an accepted result is not followed by
        /// Finished(false, 0) from FormClosed.
        /// </summary>
        private bool m_FinishedRaised;
        /// <summary>
        /// Null while no service dialog is open; this also tells MeasureFrame whether to fill it.
        /// </summary>
        private dlgLaserScanService m_dlgService;

        #endregion

        #region Constructors and destructors

        static dlgLaserScan()
        {
            Startup.StartupStub.Noop();
        }

        public dlgLaserScan()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Releases the resources of the dialog.
        /// </summary>
        /// <param name="disposing"><c>true</c> when managed resources are to be released.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Event handling

        private void btnStart_Click(object sender, EventArgs e)
        {
            if (m_RauschCam != null)
            {
                // The calibration is 1-based; with nothing selected, SelectedIndex is -1 and 0 is
                // passed.
                m_RauschCam.BeforeScan(cboCalibration.SelectedIndex + 1);
                m_RauschCam.StartScan();
            }
            clsPipeDeform.StartRauschScan();
            m_radList = new List<LaserScanMeasurementData>();
            // Restart sets the clock to zero, so the times stored for this scan start near 0.
            m_ScanWatch.Restart();
            m_Scanning = true;
            btnStart.Enabled = false;
            btnStop.Enabled = true;
        }

        /// <summary>
        /// Ends the scan and shows its result; accepted, it ends the dialog with the diameter.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            // Scanning is cleared first. Frames that keep arriving while the result dialog's modal
            // loop runs are then shown but not added to m_radList.
            m_Scanning = false;
            m_ScanWatch.Stop();
            btnStart.Enabled = true;
            btnStop.Enabled = false;
            if (m_RauschCam != null) m_RauschCam.AfterScan();

            // The scan covered one turn
            long stopTime = Math.Max(1, m_ScanWatch.ElapsedMilliseconds);
            foreach (LaserScanMeasurementData d in m_radList)
                d.angle = 2 * Math.PI * d.time / stopTime;

            using (dlgScanResult dlg = new dlgScanResult(m_radList, m_ServiceMode, m_EnableManualCircle, m_CalcAngleTolerance, m_Camera))
            {
                dlg.DataPath = m_DataPath;
                // A rejected result leaves the dialog open, ready for another scan with a fresh
                // list.
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                // The result dialog reports a radius; the host receives twice that as the
                // diameter.
                RaiseFinished(true, dlg.CalculatedRadius * 2);
            }
            // Closing runs dlgLaserScan_FormClosed, whose Finished(false, 0) is then dropped by
            // the guard.
            Close();
        }

        private void btnSetup_Click(object sender, EventArgs e)
        {
            // The setup dialog's trackbars write straight into the fields through
            // dlgCamSetup_TrackBarChanged. These copies restore them on cancel.
            int contrast = m_Contrast, threshold = m_Threshold, median = m_Median, minSpotSize = m_MinSpotSize;
            using (dlgCamSetup dlg = new dlgCamSetup())
            {
                dlg.Cameras = m_Cameras;
                dlg.Camera = m_Camera;
                dlg.Contrast = m_Contrast;
                dlg.Threshold = m_Threshold;
                dlg.Median = m_Median;
                dlg.MinSpotSize = m_MinSpotSize;
                dlg.Spotsize_Factor = m_SpotsizeFactor;
                dlg.Configurations = m_ConfigurationNames;
                dlg.Configuration = m_Configuration;
                dlg.ConfigurationsCams = m_ConfigurationCams;
                dlg.ConfigurationsVer = m_ConfigurationsVer;
                dlg.vcr = m_vcr;
                dlg.TrackBarChanged += new dlgCamSetup.TrackBarChangedEvent(dlgCamSetup_TrackBarChanged);
                dlg.GetConfiguration += new dlgCamSetup.GetConfigurationEvent(dlgCamSetup_GetConfiguration);
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    m_Camera = dlg.Camera;
                    m_Configuration = dlg.Configuration;
                    m_Contrast = dlg.Contrast;
                    m_Threshold = dlg.Threshold;
                    m_Median = dlg.Median;
                    m_MinSpotSize = dlg.MinSpotSize;
                    // On OK the choice is saved to LaserScan.ini. ApplyCamera then reloads the
                    // section of the possibly changed camera.
                    clsConfiguration MainConfig = new clsConfiguration(clsConfiguration.enmLocations.SoftwareVersionConfigurationFile, "LaserScan.ini");
                    MainConfig.Set("LaserScan", "Camera", m_Camera);
                    MainConfig.Set("LaserScan", "Configuration", m_Configuration);
                    MainConfig.Set("LaserScan", "Contrast", m_Contrast);
                    MainConfig.Set("LaserScan", "Threshold", m_Threshold);
                    MainConfig.Set("LaserScan", "Median", m_Median);
                    MainConfig.Set("LaserScan", "MinSpotSize", m_MinSpotSize);
                    ApplyCamera();
                }
                else
                {
                    // Back to the values before the dialog
                    m_Contrast = contrast;
                    m_Threshold = threshold;
                    m_Median = median;
                    m_MinSpotSize = minSpotSize;
                }
            }
        }

        /// <summary>
        /// A trackbar of the setup dialog has changed: the next frame uses the value.
        /// </summary>
        private void dlgCamSetup_TrackBarChanged(int TrackBar, int Value)
        {
            // Trackbar indices 0 to 3 map to MinSpotSize, Median, Threshold and Contrast; any
            // other index is ignored.
            switch (TrackBar)
            {
                case 0: m_MinSpotSize = Value; break;
                case 1: m_Median = Value; break;
                case 2: m_Threshold = Value; break;
                case 3: m_Contrast = Value; break;
            }
        }

        /// <summary>
        /// The values of a configuration: "Current" the current ones, a named configuration its stored ones.
        /// </summary>
        private void dlgCamSetup_GetConfiguration(string Configuration, out int Contrast, out int Threshold, out int Median, out int MinSpotSize)
        {
            // The stored keys are 1-based. A name that is not in the list, such as "Current",
            // gives -1 + 1 = 0, which selects the current values. The second name gives keys like
            // Contrast2, and a missing key falls back to the current value.
            int idx = Array.IndexOf(m_ConfigurationNames, Configuration) + 1;
            clsConfiguration MainConfig = new clsConfiguration(clsConfiguration.enmLocations.SoftwareVersionConfigurationFile, "LaserScan.ini");
            Contrast = idx > 0 ? MainConfig.GetInt("Configurations", "Contrast" + idx, m_Contrast) : m_Contrast;
            Threshold = idx > 0 ? MainConfig.GetInt("Configurations", "Threshold" + idx, m_Threshold) : m_Threshold;
            Median = idx > 0 ? MainConfig.GetInt("Configurations", "Median" + idx, m_Median) : m_Median;
            MinSpotSize = idx > 0 ? MainConfig.GetInt("Configurations", "MinSpotSize" + idx, m_MinSpotSize) : m_MinSpotSize;
        }

        private void btnService_Click(object sender, EventArgs e)
        {
            // Only one service dialog exists at a time; a second click brings the open one to the
            // front.
            if (m_dlgService != null)
            {
                m_dlgService.Activate();
                return;
            }
            m_dlgService = new dlgLaserScanService();
            m_dlgService.PathToElecard = m_ElecardPath;
            m_dlgService.FrameFromClip = m_FrameFromClip;
            m_dlgService.StartPosition = FormStartPosition.Manual;
            // Placed at this dialog's right edge, top aligned.
            m_dlgService.Location = new Point(Right, Top);
            m_dlgService.FormClosed += new FormClosedEventHandler(dlgService_FormClosed);
            m_dlgService.Show(this);
            // While the service dialog is open, this timer measures its frame as well.
            // dlgService_FormClosed stops it again.
            tmrService.Start();
        }

        private void dlgService_FormClosed(object sender, FormClosedEventArgs e)
        {
            tmrService.Stop();
            m_dlgService = null;
        }

        /// <summary>
        /// Measures the frame of the service dialog: the clip's, or the test picture.
        /// </summary>
        private void tmrService_Tick(object sender, EventArgs e)
        {
            Stopwatch grab = Stopwatch.StartNew();
            Bitmap frame = null;
            if (m_dlgService.FrameFromClip) frame = m_dlgService.GetFrame();
            else if (m_dlgService.picFrameColor.Image != null) frame = new Bitmap(m_dlgService.picFrameColor.Image);
            if (frame != null) MeasureFrame(frame, grab.ElapsedMilliseconds);
        }

        /// <summary>
        /// A calibration configuration of the Rausch camera is chosen: set it and calculate with its points.
        /// </summary>
        private void cboCalibration_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo box index plus 1 is the configuration number. If the camera rejects it,
            // the pipe calculation keeps its previous mode.
            if (m_RauschCam == null || !m_RauschCam.SetConfiguration(cboCalibration.SelectedIndex + 1)) return;
            clsPipeDeform.SetRauschKS60DMode(m_RauschCam.CameraCenterOffset, m_RauschCam.XValues, m_RauschCam.YValues, m_RauschCam.XValuesLeft, m_RauschCam.XValuesRight, m_RauschKS135);
            clsPipeDeform.RauschFunctionList(m_RauschCam.XValues, m_RauschCam.YValues, m_RauschCam.XValuesLeft, m_RauschCam.XValuesRight);
        }

        private void btnIrisUp_Click(object sender, EventArgs e)
        {
            // The button is visible only when ApplyCamera has set m_RauschCam.
            m_RauschCam.IrisUp();
        }

        private void btnIrisDown_Click(object sender, EventArgs e)
        {
            m_RauschCam.IrisDown();
        }

        /// <summary>
        /// The Rausch camera's macros pause and resume the measuring of frames.
        /// </summary>
        private void RauschCam_TimerStartStop(bool StartStop)
        {
            // StartStop false pauses measuring; true resumes it.
            m_MeasuringPaused = !StartStop;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void dlgLaserScan_FormClosed(object sender, FormClosedEventArgs e)
        {
            // This handler runs on every close. Unless an accepted result already raised Finished,
            // the host gets ExitOK false and diameter 0.
            RaiseFinished(false, 0);
            // Closing the service dialog runs dlgService_FormClosed, which stops tmrService.
            if (m_dlgService != null) m_dlgService.Close();
            if (m_RauschCam != null) m_RauschCam.Close();
        }

        #endregion

        #region Internal fields, properties and methods

        private void LoadSettings()
        {
            clsConfiguration MainConfig = new clsConfiguration(clsConfiguration.enmLocations.SoftwareVersionConfigurationFile, "LaserScan.ini");
            // Without a Cameras key the list is just "Standard", and the first entry is the
            // default camera.
            m_Cameras = MainConfig.GetStrings("LaserScan", "Cameras", "Standard", ',');
            m_Camera = MainConfig.GetString("LaserScan", "Camera", m_Cameras[0]);
            m_Configuration = MainConfig.GetString("LaserScan", "Configuration", "");
            m_Contrast = MainConfig.GetInt("LaserScan", "Contrast", 25);
            m_Threshold = MainConfig.GetInt("LaserScan", "Threshold", 128);
            m_Median = MainConfig.GetInt("LaserScan", "Median", 0);
            m_MinSpotSize = MainConfig.GetInt("LaserScan", "MinSpotSize", 1);
            m_ServiceMode = MainConfig.GetBool("LaserScan", "ServiceMode", false);
            m_EnableManualCircle = MainConfig.GetBool("LaserScan", "EnableManualCircle", false);
            m_CalcAngleTolerance = MainConfig.GetInt("LaserScan", "CalcAngleTolerance", 0);
            m_FrameFromClip = MainConfig.GetBool("LaserScan", "FrameFromClip", false);
            m_ElecardPath = MainConfig.GetString("LaserScan", "ElecardPath", "");

            // With Count 0 both arrays are empty, and every configuration lookup falls back to the
            // current values.
            int count = MainConfig.GetInt("Configurations", "Count", 0);
            m_ConfigurationsVer = MainConfig.GetInt("Configurations", "Version", 0);
            m_ConfigurationNames = new string[count];
            m_ConfigurationCams = new string[count];
            for (int i = 0; i < count; i++)
            {
                m_ConfigurationNames[i] = MainConfig.GetString("Configurations", "Name" + (i + 1), "");
                m_ConfigurationCams[i] = MainConfig.GetString("Configurations", "Cams" + (i + 1), "");
            }
            btnService.Visible = m_ServiceMode;
        }

        /// <summary>
        /// Applies the settings of the camera's section of LaserScan.ini to the measurement.
        /// </summary>
        private void ApplyCamera()
        {
            clsConfiguration MainConfig = new clsConfiguration(clsConfiguration.enmLocations.SoftwareVersionConfigurationFile, "LaserScan.ini");
            // Each camera has its own section named after it. A missing key takes the default
            // given here.
            m_FOV = MainConfig.GetFloat(m_Camera, "FOV", 60f);
            m_LaserDistance = MainConfig.GetFloat(m_Camera, "LaserDistance", 100f);
            m_ZOffset = MainConfig.GetFloat(m_Camera, "ZOffset", 0f);
            m_VerticalLasers = MainConfig.GetBool(m_Camera, "VerticalLasers", false);
            m_MissLeft = MainConfig.GetFloat(m_Camera, "MissLeft", 0f);
            m_MissRight = MainConfig.GetFloat(m_Camera, "MissRight", 0f);
            m_SpotsizeFactor = MainConfig.GetInt(m_Camera, "SpotsizeFactor", 1);
            m_MaxSpotSize = MainConfig.GetInt(m_Camera, "MaxSpotSize", 20000);
            m_MaxRegions = MainConfig.GetInt(m_Camera, "MaxRegions", 10);

            clsPipeDeform.LoadDistortionParameters(Path.Combine(m_IniFolder, MainConfig.GetString(m_Camera, "DistortionFile", "")));
            clsPipeDeform.SetGrabberBorders(MainConfig.GetInt(m_Camera, "BorderLeft", 0), MainConfig.GetInt(m_Camera, "BorderRight", 0));
            // Rausch mode is cleared first, so a camera without it measures plainly. For a Rausch
            // camera the mode is set again by cboCalibration_SelectedIndexChanged.
            clsPipeDeform.ClearRauschKS60DMode();
            // ApplyCamera also runs after the setup dialog, so the previous camera is closed
            // before another is made.
            if (m_RauschCam != null) m_RauschCam.Close();
            m_RauschCam = null;
            if (MainConfig.GetBool(m_Camera, "mvBlueFOXRAUSCH", false))
            {
                clsRauschCamControl RauschCam = new clsRauschCamControl();
                // The handler is attached before Init, so macros that run during Init can already
                // pause measuring.
                RauschCam.TimerStartStop += new clsRauschCamControl.TimerStartStopEvent(RauschCam_TimerStartStop);
                m_RauschKS135 = MainConfig.GetBool(m_Camera, "RauschKS135", false);
                if (RauschCam.Init(Handle, MainConfig.GetInt(m_Camera, "ComPort", 1), Path.Combine(m_IniFolder, MainConfig.GetString(m_Camera, "ScanCamIni", "ScanCam.ini")),
                    MainConfig.GetBool(m_Camera, "NoMacroControl", false), m_RauschKS135))
                {
                    m_RauschCam = RauschCam;
                    m_RauschCam.FillCboConfigurations(cboCalibration); // the selection sets the calibration
                }
                else
                {
                    // If Init fails, the camera is logged and closed, and m_RauschCam stays null,
                    // so the camera is used without Rausch mode.
                    clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "dlgLaserScan", "ApplyCamera", "Rausch camera not initialised, used without the Rausch mode: " + m_Camera);
                    RauschCam.Close();
                }
            }
            cboCalibration.Visible = m_RauschCam != null;
            btnIrisUp.Visible = m_RauschCam != null;
            btnIrisDown.Visible = m_RauschCam != null;
        }

        /// <summary>
        /// Measures a frame: shows it and its radius, adds the radius to a running scan and fills the service dialog.
        /// </summary>
        /// <param name="frame">The frame; the dialog keeps it.</param>
        /// <param name="grabTime">Time taken to get the frame (ms).</param>
        private void MeasureFrame(Bitmap frame, long grabTime)
        {
            // Ownership of the frame passes to this method, so a dropped frame is disposed here.
            if (m_MeasuringPaused)
            {
                frame.Dispose();
                return;
            }
            List<Rectangle> rects;
            Stopwatch watch = Stopwatch.StartNew();
            // The values are converted here, for example Contrast 25 → 2.5, Median 3 → 5 and
            // MinSpotSize 2 × factor 3 → 6. Results are sorted unless the service dialog's
            // Unsorted box is checked.
            float rad = clsPipeDeform.GetParallelLaserRadiusMM(frame, m_Contrast / 10f, m_Median == 0 ? 0 : m_Median * 2 - 1, m_Threshold,
                m_FOV, m_LaserDistance, m_ZOffset, out rects, m_dlgService == null || !m_dlgService.chkUnsorted.Checked,
                m_MinSpotSize * m_SpotsizeFactor, m_MaxSpotSize, m_MaxRegions, Rectangle.Empty, m_VerticalLasers, m_MissLeft, m_MissRight);
            long searchTime = watch.ElapsedMilliseconds;
            // Only positive radii are recorded. Their scan time becomes an angle when the scan
            // stops.
            if (m_Scanning && rad > 0)
                m_radList.Add(new LaserScanMeasurementData(rad, m_ScanWatch.ElapsedMilliseconds, rects.Count, clsPipeDeform.mid0X, clsPipeDeform.mid1X,
                    clsPipeDeform.mid0Y, clsPipeDeform.mid1Y, frame.Width, frame.Height));

            watch.Restart();
            // The old image is disposed only after the new one is shown, so the PictureBox never
            // holds a disposed image.
            Image old = picFrame.Image;
            picFrame.Image = frame;
            if (old != null) old.Dispose();
            lblRadius.Text = rad.ToString("F2") + " mm";
            if (m_dlgService != null)
            {
                old = m_dlgService.picFrameGrey.Image;
                // A copy of clsPipeDeform.bmBW, so the service dialog owns its image and can
                // dispose it on the next frame.
                m_dlgService.picFrameGrey.Image = new Bitmap(clsPipeDeform.bmBW);
                if (old != null) old.Dispose();
                m_dlgService.lblFoundSpots.Text = rects.Count.ToString();
                m_dlgService.lblGrabTime.Text = grabTime + " ms";
                m_dlgService.lblSearchTime.Text = searchTime + " ms";
                m_dlgService.lblDrawTime.Text = watch.ElapsedMilliseconds + " ms";
                m_dlgService.lblScanTime.Text = m_ScanWatch.ElapsedMilliseconds + " ms";
                m_dlgService.txtOutput.AppendText(rad.ToString("F2") + Environment.NewLine);
            }
        }

        private void RaiseFinished(bool ExitOK, float diameter)
        {
            // Every path to Finished goes through this guard, so the host sees exactly one event
            // even when both the accept and the close path run.
            if (m_FinishedRaised) return;
            m_FinishedRaised = true;
            if (Finished != null) Finished(ExitOK, diameter);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.picFrame = new PictureBox();
            this.lblRadius = new Label();
            this.btnStart = new Button();
            this.btnStop = new Button();
            this.cboCalibration = new ComboBox();
            this.btnIrisUp = new Button();
            this.btnIrisDown = new Button();
            this.btnSetup = new Button();
            this.btnService = new Button();
            this.btnClose = new Button();
            this.tmrService = new Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.picFrame)).BeginInit();
            this.SuspendLayout();
            // 
            // picFrame
            // 
            this.picFrame.BorderStyle = BorderStyle.FixedSingle;
            this.picFrame.Location = new Point(8, 360);
            this.picFrame.Name = "picFrame";
            this.picFrame.Size = new Size(320, 240);
            this.picFrame.SizeMode = PictureBoxSizeMode.Zoom;
            this.picFrame.TabIndex = 0;
            this.picFrame.TabStop = false;
            // 
            // lblRadius
            // 
            this.lblRadius.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblRadius.Location = new Point(336, 360);
            this.lblRadius.Name = "lblRadius";
            this.lblRadius.Size = new Size(168, 32);
            this.lblRadius.TabIndex = 1;
            this.lblRadius.Text = "0.00 mm";
            // 
            // btnStart
            // 
            this.btnStart.Location = new Point(336, 48);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new Size(80, 32);
            this.btnStart.TabIndex = 2;
            this.btnStart.Text = "Start scan";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new EventHandler(this.btnStart_Click);
            // 
            // btnStop
            // 
            this.btnStop.Enabled = false;
            this.btnStop.Location = new Point(424, 48);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new Size(80, 32);
            this.btnStop.TabIndex = 3;
            this.btnStop.Text = "Stop scan";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new EventHandler(this.btnStop_Click);
            // 
            // cboCalibration
            // 
            this.cboCalibration.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboCalibration.Location = new Point(336, 96);
            this.cboCalibration.Name = "cboCalibration";
            this.cboCalibration.Size = new Size(168, 21);
            this.cboCalibration.TabIndex = 4;
            this.cboCalibration.Visible = false;
            this.cboCalibration.SelectedIndexChanged += new EventHandler(this.cboCalibration_SelectedIndexChanged);
            // 
            // btnIrisUp
            // 
            this.btnIrisUp.Location = new Point(336, 128);
            this.btnIrisUp.Name = "btnIrisUp";
            this.btnIrisUp.Size = new Size(80, 24);
            this.btnIrisUp.TabIndex = 5;
            this.btnIrisUp.Text = "Iris up";
            this.btnIrisUp.UseVisualStyleBackColor = true;
            this.btnIrisUp.Visible = false;
            this.btnIrisUp.Click += new EventHandler(this.btnIrisUp_Click);
            // 
            // btnIrisDown
            // 
            this.btnIrisDown.Location = new Point(424, 128);
            this.btnIrisDown.Name = "btnIrisDown";
            this.btnIrisDown.Size = new Size(80, 24);
            this.btnIrisDown.TabIndex = 6;
            this.btnIrisDown.Text = "Iris down";
            this.btnIrisDown.UseVisualStyleBackColor = true;
            this.btnIrisDown.Visible = false;
            this.btnIrisDown.Click += new EventHandler(this.btnIrisDown_Click);
            // 
            // btnSetup
            // 
            this.btnSetup.Location = new Point(336, 168);
            this.btnSetup.Name = "btnSetup";
            this.btnSetup.Size = new Size(80, 32);
            this.btnSetup.TabIndex = 7;
            this.btnSetup.Text = "Setup";
            this.btnSetup.UseVisualStyleBackColor = true;
            this.btnSetup.Click += new EventHandler(this.btnSetup_Click);
            // 
            // btnService
            // 
            this.btnService.Location = new Point(424, 168);
            this.btnService.Name = "btnService";
            this.btnService.Size = new Size(80, 32);
            this.btnService.TabIndex = 8;
            this.btnService.Text = "Service";
            this.btnService.UseVisualStyleBackColor = true;
            this.btnService.Visible = false;
            this.btnService.Click += new EventHandler(this.btnService_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new Point(424, 216);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(80, 32);
            this.btnClose.TabIndex = 9;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // tmrService
            // 
            this.tmrService.Interval = 200;
            this.tmrService.Tick += new EventHandler(this.tmrService_Tick);
            // 
            // dlgLaserScan
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(512, 608);
            this.Controls.Add(this.picFrame);
            this.Controls.Add(this.lblRadius);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.cboCalibration);
            this.Controls.Add(this.btnIrisUp);
            this.Controls.Add(this.btnIrisDown);
            this.Controls.Add(this.btnSetup);
            this.Controls.Add(this.btnService);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgLaserScan";
            this.Text = "Laser scan";
            this.FormClosed += new FormClosedEventHandler(this.dlgLaserScan_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.picFrame)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
