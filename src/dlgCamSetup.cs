/*
 * A setup dialog for a laser scan camera that the caller fills through public fields and reads
 * back after it closes with OK. On load, the camera list is filled and a camera is selected. That
 * selection rebuilds the configuration list, and selecting a configuration asks the
 * GetConfiguration handler for its four values. Those values are put on the track bars, and the
 * scroll handler is run for each bar so the labels refresh and TrackBarChanged is raised. Both
 * events are invoked without a null check, so handlers must be attached before the dialog is
 * shown.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using TORLATIX.Core;
using TORLATIX.Tech.Multimedia;
using TORLATIX.WinCan;

namespace TORLATIX.LaserScan
{
    /// <summary>
    /// Setup dialog for the laser scan camera.
    /// </summary>
    public class dlgCamSetup : Form
    {
        #region Public fields, properties, methods, events and delegates

        /// <summary>
        /// Event is raised when the <c>vlaue</c>s of one of the TrackBars has changed.
        /// </summary>
        /// <param name="TrackBar">Index of the <c>TrackBar</c>: 0 = min. spot size, 1 = median, 2 = threshold, 3 = contrast.</param>
        /// <param name="Value">The Value of the <c>TrackBar</c>.</param>
        public delegate void TrackBarChangedEvent(int TrackBar, int Value);

        /// <summary>
        /// Raised when the <c>vlaue</c>s of one of the TrackBars has changed.
        /// </summary>
        public event TrackBarChangedEvent TrackBarChanged;

        /// <summary>
        /// Raised to query the values of the configuration selected by the user.
        /// </summary>
        /// <param name="Configuration">The name of the configuration.</param>
        /// <param name="Contrast">The contrast of the configuration.</param>
        /// <param name="Threshold">The threshold value of the configuration.</param>
        /// <param name="Median">The median filter of the configuration.</param>
        /// <param name="MinSpotSize">The min. spot size of the configuration.</param>
        public delegate void GetConfigurationEvent(string Configuration, out int Contrast, out int Threshold, out int Median, out int MinSpotSize);

        /// <summary>
        /// Raised when the values of the selected configuration are needed.
        /// </summary>
        public event GetConfigurationEvent GetConfiguration;

        /// <summary>
        /// Input: names added to the camera list, in this order.
        /// </summary>
        public string[] Cameras;
        /// <summary>
        /// Input and output: the camera preselected on load, and the chosen camera's text after OK.
        /// </summary>
        public string Camera;
        /// <summary>
        /// Contrast, Threshold, Median and MinSpotSize are written only when the dialog closes with
        /// OK. The track bars take their starting values from GetConfiguration, not from these
        /// fields.
        /// </summary>
        public int Contrast;
        public int Threshold;
        public int Median;
        public int MinSpotSize;
        /// <summary>
        /// Used only to scale the spot size label; the stored MinSpotSize stays the raw track bar
        /// value. If this is left at 0, the label always shows 0.
        /// </summary>
        public int Spotsize_Factor;

        /// <summary>
        /// Parallel to ConfigurationsCams: entry i of each describes the same configuration, so
        /// ConfigurationsCams must be at least as long whenever ConfigurationsVer is 1 or more.
        /// </summary>
        public string[] Configurations;
        /// <summary>
        /// Input: preselects a matching configuration. Output: the chosen name, or an empty string
        /// when the first entry ("Current") is chosen.
        /// </summary>
        public string Configuration;
        public string[] ConfigurationsCams;
        /// <summary>
        /// Below 1, every configuration is listed for every camera, and ConfigurationsCams is not
        /// read.
        /// </summary>
        public int ConfigurationsVer; 
        /// <summary>
        /// Only handed on to the additional settings dialog.
        /// </summary>
        public clsVCR vcr;

        #endregion

        #region Controls

        private System.ComponentModel.IContainer components;
        private Button btnCancel;
        private Button btnClose;
        private Label lblCamera;
        private ComboBox cboCamera;
        private TrackBar trkContrast;
        private TrackBar trkThreshold;
        private TrackBar trkMedian;
        private Label lblContrast;
        private Label lblThreshold;
        private Label lbltrkContrast;
        private Label lblFilter;
        private Label lbltrkThreshold;
        private TrackBar trkMinSpotSize;
        private Label lbltrkMedian;
        private Label lbltrkSpotSize;
        private Label lblMinSpotSize;
        private ComboBox cboConfiguration;
        private Label lblConfiguration;
        private Button btnAdditionalSettings;

        #endregion

        #region Constructors and destructors

        public dlgCamSetup()
        {
            // Empty arrays and version 0 let the list filling run before the caller sets anything,
            // listing every configuration.
            Configurations = new string[0];
            ConfigurationsCams = new string[0];
            ConfigurationsVer = 0;
            components = null;
            InitializeComponent();
            InitLanguage();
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

        /// <summary>
        /// Executed when teh dialog is loaded.
        /// </summary>
        /// <remarks>
        /// Positions the dialog and fills the camera list.
        /// </remarks>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dlgCamSetup_Load(object sender, EventArgs e)
        {
            // Written by WindowDockToSuperiorWindow and applied only when that call returns true.
            int X = 0, Y = 0;
            try
            {
                btnClose.Image = WinCan.ResourcesPool.ImageResources.ButtonIcon32x32("Ok");
                btnClose.Text = "";
                btnCancel.Image = WinCan.ResourcesPool.ImageResources.ButtonIcon32x32("Cancel");
                btnCancel.Text = "";

                // Position the dialog
                if (this.Owner == null)
                {
                    clsMaW.MoveFormToPosition(
                        this, clsMaW.enmPositions.Center, clsMaW.enmPositions.Center);
                }
                else
                {
                    if (clsMaW.WindowDockToSuperiorWindow(Handle, Owner.Handle,
                        ref X, ref Y, clsMaW.enmPositions.TopCenter, clsMaW.enmPositions.TopCenter))
                    {
                        DesktopLocation = new System.Drawing.Point(X, Y);
                    }
                }

                // Fill ComboBoxes
                try
                {
                    // Adding the matching camera sets SelectedIndex, which fires
                    // cboCamera_SelectedIndexChanged and with it the whole configuration load.
                    if (Cameras != null)
                    {
                        foreach (string Name in Cameras)
                        {
                            int Index = cboCamera.Items.Add(Name);
                            if (Name == Camera) cboCamera.SelectedIndex = Index;
                        }
                    }
                    // If Camera matches no entry, the first camera is chosen. With an empty list
                    // nothing is selected, so the configuration list stays empty and the track
                    // bars keep their designer values.
                    if (cboCamera.SelectedIndex < 0 && cboCamera.Items.Count > 0)
                        cboCamera.SelectedIndex = 0;
                }
                catch
                {
                    // A failure while filling the list is shown to the user and loading goes on.
                    // Other failures are logged and rethrown, unless a debugger is attached, in
                    // which case they are only shown.
                    MessageBox.Show(
                        IFaceVXTranslation.Msg("TORLATIX.LaserScan.dlgCamSetup", "00001", "Error initialising the dialog."),
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception Ex)
            {
                clsLogging.WriteException(clsCore.enmClassTypes.SystemClass, "dlgCamSetup", "Load", "", Ex);
                if (Debugger.IsAttached) MessageBox.Show(Ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else throw;
            }
        }

        /// <summary>
        /// Executed when teh dialog is closed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dlgCamSetup_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Store parameters
            if (DialogResult == DialogResult.OK)
            {   
                Camera = cboCamera.Text;
                // Index 0 is the "Current" entry, stored as an empty string.
                if (cboConfiguration.SelectedIndex > 0) Configuration = cboConfiguration.Text;
                else Configuration = ""; // Use current settings

                Contrast = trkContrast.Value;
                Threshold = trkThreshold.Value;
                Median = trkMedian.Value;
                MinSpotSize = trkMinSpotSize.Value;
            }
        }

        /// <summary>
        /// Executed when the <c>TrackBar</c>s' <c>Value</c>s are changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks>Raises <see cref="TrackBarChanged"/> event.</remarks>
        private void trkPictureAdjust_Scroll(object sender, EventArgs e)
        {
            if (sender == trkMinSpotSize) 
            {
                // Example: value 16 with Spotsize_Factor 4 shows "64".
                lbltrkSpotSize.Text = (trkMinSpotSize.Value * Spotsize_Factor).ToString();
                TrackBarChanged(0, trkMinSpotSize.Value);
            }
            else if (sender == trkMedian) 
            {
                // Maps the steps 0..4 to the shown values 0, 1, 3, 5, 7. For example, 3 shows
                // 3*2-1 = 5.
                lbltrkMedian.Text = ((trkMedian.Value == 0) ? 0 : (trkMedian.Value * 2 - 1)).ToString();
                TrackBarChanged(1, trkMedian.Value);
            }
            else if (sender == trkThreshold)
            {
                lbltrkThreshold.Text = trkThreshold.Value.ToString();
                TrackBarChanged(2, trkThreshold.Value);
            }
            else if (sender == trkContrast)
            {
                lbltrkContrast.Text = trkContrast.Value.ToString();
                TrackBarChanged(3, trkContrast.Value);
            }
        }
        
        /// <summary>
        /// Executed when the choosen <c>Camera</c> is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks>
        /// Display additional settings button when defined for the choosen <c>Camera</c>.
        /// Fill the configuration list with the configurations of the choosen <c>Camera</c>.
        /// </remarks>
        private void cboCamera_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reads two boolean flags for the selected camera's name from LaserScan.ini, each
            // defaulting to false. The extra settings button is shown if either flag is true.
            clsConfiguration MainConfig = new clsConfiguration(clsConfiguration.enmLocations.SoftwareVersionConfigurationFile, "LaserScan.ini");
            bool Has1DModul = MainConfig.GetBool(cboCamera.Text, "Matrixvision", false);
            Has1DModul |= MainConfig.GetBool(cboCamera.Text, "mvBlueFOXRAUSCH", false);
            btnAdditionalSettings.Visible = Has1DModul;

            // The list is rebuilt on every camera change, with "Current" always at index 0, so the
            // list is never empty.
            cboConfiguration.Items.Clear();
            cboConfiguration.Items.Add("Current");
            if (Configurations != null)
            {
                for (int i = 0; i < Configurations.Length; i++)
                {
                    // Entry i is listed when the camera name appears between two '+' signs in
                    // ConfigurationsCams[i], or when that entry contains ';'. Example:
                    // "+CamA+CamB+" lists it for "CamA", but not for "Cam".
                    if (ConfigurationsVer < 1 || ConfigurationsCams[i].Contains("+" + cboCamera.Text + "+") || ConfigurationsCams[i].Contains(";"))
                    {
                        int Index = cboConfiguration.Items.Add(Configurations[i]);
                        // The preselection matches the Configuration field as the caller set it,
                        // because that field is only updated on closing.
                        if (Configurations[i] == Configuration) cboConfiguration.SelectedIndex = Index;
                    }
                }
            }

            // With no match, "Current" is selected, which loads its values through
            // GetConfiguration.
            if (cboConfiguration.SelectedIndex < 0 && cboConfiguration.Items.Count > 0)
                cboConfiguration.SelectedIndex = 0;
        }

        /// <summary>
        /// Executed when the selected configuration is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboConfiguration_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only "Current" leaves the bars editable. A named configuration shows its values but
            // locks them.
            bool useDefaultConfig = (cboConfiguration.SelectedIndex == 0) ? true : false;

            trkContrast.Enabled = useDefaultConfig;
            trkMedian.Enabled = useDefaultConfig;
            trkMinSpotSize.Enabled = useDefaultConfig;
            trkThreshold.Enabled = useDefaultConfig;

            int contrast, threshold, median, minSpotSize;
            // Called with the shown text, so the handler also gets "Current" for index 0.
            GetConfiguration(cboConfiguration.Text, out contrast, out threshold, out median, out minSpotSize);
            try
            {
                // TrackBar.Value throws when a value is outside Minimum..Maximum: contrast 0..50,
                // threshold 0..255, median 0..4, spot 0..100. Any such failure resets all four
                // bars to the fixed values below.
                trkContrast.Value = contrast;
                trkThreshold.Value = threshold;
                trkMedian.Value = median;
                trkMinSpotSize.Value = minSpotSize;
            }
            catch
            {
                MessageBox.Show(
                    IFaceVXTranslation.Msg("TORLATIX.LaserScan.dlgCamSetup", "00001", "Error initialising the dialog."),
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                trkContrast.Value = 25;
                trkThreshold.Value = 80;
                trkMedian.Value = 0;
                trkMinSpotSize.Value = 16;
            }
            // ... and display:
            trkPictureAdjust_Scroll(trkContrast, null);
            // Setting Value does not raise Scroll, so each bar's handler is called by hand. This
            // refreshes its label and raises TrackBarChanged in the order contrast (3), threshold
            // (2), median (1), spot size (0).
            trkPictureAdjust_Scroll(trkThreshold, null);
            trkPictureAdjust_Scroll(trkMedian, null);
            trkPictureAdjust_Scroll(trkMinSpotSize, null);
        }

        /// <summary>
        /// Executed when the additional settings button is executed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks>
        /// Display <c>dlgSettingsRauschKS60D</c> dialog.
        /// </remarks>
        private void btnAdditionalSettings_Click(object sender, EventArgs e)
        {
            using dlgSettingsRauschKS60D dlg = new dlgSettingsRauschKS60D();   
            // The sub-dialog is modal to this form and is disposed by the using declaration when
            // the handler ends.
            dlg.vcr = vcr;
            dlg.ShowDialog(this);
        }
        #endregion

        #region Internal fields, properties and methods

        /// <summary>
        /// Runs after InitializeComponent, so the translated texts replace the designer texts. The
        /// third argument is the fallback text.
        /// </summary>
        private void InitLanguage()
        {
            // Titles
            this.Text = IFaceVXTranslation.Txt("TORLATIX.LaserScan.dlgCamSetup", "00001", "Settings for laser scan");
            lblCamera.Text = IFaceVXTranslation.Txt("TORLATIX.LaserScan.dlgCamSetup", "lblCamera", "Camera:");
            lblConfiguration.Text = IFaceVXTranslation.Txt("TORLATIX.LaserScan.dlgCamSetup", "lblConfiguration", "Configurations:");
            lblContrast.Text = IFaceVXTranslation.Txt("TORLATIX.LaserScan.dlgCamSetup", "lblContrast", "Contrast:");
            lblThreshold.Text = IFaceVXTranslation.Txt("TORLATIX.LaserScan.dlgCamSetup", "lblThreshold", "Threshold value:");
            lblFilter.Text = IFaceVXTranslation.Txt("TORLATIX.LaserScan.dlgCamSetup", "lblFilter", "Filter:");
            lblMinSpotSize.Text = IFaceVXTranslation.Txt("TORLATIX.LaserScan.dlgCamSetup", "lblMinSpotSize", "Min. size of Spot:");
        }

        /// <summary>
        /// Sets the track bar ranges and starting values that the range check in
        /// cboConfiguration_SelectedIndexChanged relies on. It also wires the handlers, so later
        /// selection changes reach cboCamera_SelectedIndexChanged and
        /// cboConfiguration_SelectedIndexChanged.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new Button();
            this.btnClose = new Button();
            this.lblCamera = new Label();
            this.cboCamera = new ComboBox();
            this.trkContrast = new TrackBar();
            this.trkThreshold = new TrackBar();
            this.trkMedian = new TrackBar();
            this.lblContrast = new Label();
            this.lblThreshold = new Label();
            this.lbltrkContrast = new Label();
            this.lblFilter = new Label();
            this.lbltrkThreshold = new Label();
            this.trkMinSpotSize = new TrackBar();
            this.lbltrkMedian = new Label();
            this.lbltrkSpotSize = new Label();
            this.lblMinSpotSize = new Label();
            this.cboConfiguration = new ComboBox();
            this.lblConfiguration = new Label();
            this.btnAdditionalSettings = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.trkContrast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkThreshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkMedian)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkMinSpotSize)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(206, 280);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(56, 56);
            this.btnCancel.TabIndex = 44;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = DialogResult.OK;
            this.btnClose.Location = new Point(142, 280);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(56, 56);
            this.btnClose.TabIndex = 43;
            this.btnClose.Text = "OK";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // lblCamera
            // 
            this.lblCamera.AutoSize = true;
            this.lblCamera.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblCamera.Location = new Point(8, 16);
            this.lblCamera.Name = "lblCamera";
            this.lblCamera.Size = new Size(66, 16);
            this.lblCamera.TabIndex = 61;
            this.lblCamera.Text = "Camera";
            // 
            // cboCamera
            // 
            this.cboCamera.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboCamera.DropDownWidth = 230;
            this.cboCamera.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.cboCamera.FormattingEnabled = true;
            this.cboCamera.IntegralHeight = false;
            this.cboCamera.Location = new Point(120, 8);
            this.cboCamera.Name = "cboCamera";
            this.cboCamera.Size = new Size(280, 33);
            this.cboCamera.TabIndex = 60;
            this.cboCamera.SelectedIndexChanged += new EventHandler(this.cboCamera_SelectedIndexChanged);
            // 
            // trkContrast
            // 
            this.trkContrast.AutoSize = false;
            this.trkContrast.Location = new Point(128, 112);
            this.trkContrast.Maximum = 50;
            this.trkContrast.Name = "trkContrast";
            this.trkContrast.Size = new Size(240, 37);
            this.trkContrast.TabIndex = 48;
            this.trkContrast.TickStyle = TickStyle.None;
            this.trkContrast.Value = 25;
            this.trkContrast.Scroll += new EventHandler(this.trkPictureAdjust_Scroll);
            // 
            // trkThreshold
            // 
            this.trkThreshold.AutoSize = false;
            this.trkThreshold.Location = new Point(128, 152);
            this.trkThreshold.Maximum = 255;
            this.trkThreshold.Name = "trkThreshold";
            this.trkThreshold.Size = new Size(240, 37);
            this.trkThreshold.TabIndex = 49;
            this.trkThreshold.TickStyle = TickStyle.None;
            this.trkThreshold.Value = 128;
            this.trkThreshold.Scroll += new EventHandler(this.trkPictureAdjust_Scroll);
            // 
            // trkMedian
            // 
            this.trkMedian.AutoSize = false;
            this.trkMedian.Location = new Point(128, 192);
            this.trkMedian.Maximum = 4;
            this.trkMedian.Name = "trkMedian";
            this.trkMedian.Size = new Size(240, 37);
            this.trkMedian.TabIndex = 50;
            this.trkMedian.TickStyle = TickStyle.None;
            this.trkMedian.Scroll += new EventHandler(this.trkPictureAdjust_Scroll);
            // 
            // lblContrast
            // 
            this.lblContrast.AutoSize = true;
            this.lblContrast.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblContrast.Location = new Point(8, 112);
            this.lblContrast.Name = "lblContrast";
            this.lblContrast.Size = new Size(65, 16);
            this.lblContrast.TabIndex = 51;
            this.lblContrast.Text = "Contrast:";
            // 
            // lblThreshold
            // 
            this.lblThreshold.AutoSize = true;
            this.lblThreshold.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblThreshold.Location = new Point(8, 152);
            this.lblThreshold.Name = "lblThreshold";
            this.lblThreshold.Size = new Size(78, 16);
            this.lblThreshold.TabIndex = 52;
            this.lblThreshold.Text = "Threshold value:";
            // 
            // lbltrkContrast
            // 
            this.lbltrkContrast.AutoSize = true;
            this.lbltrkContrast.Location = new Point(376, 112);
            this.lbltrkContrast.Name = "lbltrkContrast";
            this.lbltrkContrast.Size = new Size(25, 13);
            this.lbltrkContrast.TabIndex = 59;
            this.lbltrkContrast.Text = "0";
            // 
            // lblFilter
            // 
            this.lblFilter.AutoSize = true;
            this.lblFilter.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblFilter.Location = new Point(8, 192);
            this.lblFilter.Name = "lblFilter";
            this.lblFilter.Size = new Size(43, 16);
            this.lblFilter.TabIndex = 53;
            this.lblFilter.Text = "Filter:";
            // 
            // lbltrkThreshold
            // 
            this.lbltrkThreshold.AutoSize = true;
            this.lbltrkThreshold.Location = new Point(376, 152);
            this.lbltrkThreshold.Name = "lbltrkThreshold";
            this.lbltrkThreshold.Size = new Size(25, 13);
            this.lbltrkThreshold.TabIndex = 58;
            this.lbltrkThreshold.Text = "0";
            // 
            // trkMinSpotSize
            // 
            this.trkMinSpotSize.AutoSize = false;
            this.trkMinSpotSize.Location = new Point(128, 232);
            this.trkMinSpotSize.Maximum = 100;
            this.trkMinSpotSize.Name = "trkMinSpotSize";
            this.trkMinSpotSize.Size = new Size(240, 37);
            this.trkMinSpotSize.TabIndex = 54;
            this.trkMinSpotSize.TickStyle = TickStyle.None;
            this.trkMinSpotSize.Value = 1;
            this.trkMinSpotSize.Scroll += new EventHandler(this.trkPictureAdjust_Scroll);
            // 
            // lbltrkMedian
            // 
            this.lbltrkMedian.AutoSize = true;
            this.lbltrkMedian.Location = new Point(376, 192);
            this.lbltrkMedian.Name = "lbltrkMedian";
            this.lbltrkMedian.Size = new Size(25, 13);
            this.lbltrkMedian.TabIndex = 57;
            this.lbltrkMedian.Text = "0";
            // 
            // lbltrkSpotSize
            // 
            this.lbltrkSpotSize.AutoSize = true;
            this.lbltrkSpotSize.Location = new Point(376, 232);
            this.lbltrkSpotSize.Name = "lbltrkSpotSize";
            this.lbltrkSpotSize.Size = new Size(25, 13);
            this.lbltrkSpotSize.TabIndex = 55;
            this.lbltrkSpotSize.Text = "0";
            // 
            // lblMinSpotSize
            // 
            this.lblMinSpotSize.AutoSize = true;
            this.lblMinSpotSize.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblMinSpotSize.Location = new Point(8, 232);
            this.lblMinSpotSize.Name = "lblMinSpotSize";
            this.lblMinSpotSize.Size = new Size(106, 16);
            this.lblMinSpotSize.TabIndex = 56;
            this.lblMinSpotSize.Text = "Min. size of Spot:";
            // 
            // cboConfiguration
            // 
            this.cboConfiguration.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboConfiguration.DropDownWidth = 230;
            this.cboConfiguration.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.cboConfiguration.FormattingEnabled = true;
            this.cboConfiguration.IntegralHeight = false;
            this.cboConfiguration.Location = new Point(120, 56);
            this.cboConfiguration.Name = "cboConfiguration";
            this.cboConfiguration.Size = new Size(280, 33);
            this.cboConfiguration.TabIndex = 62;
            this.cboConfiguration.SelectedIndexChanged += new EventHandler(this.cboConfiguration_SelectedIndexChanged);
            // 
            // lblConfiguration
            // 
            this.lblConfiguration.AutoSize = true;
            this.lblConfiguration.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblConfiguration.Location = new Point(8, 64);
            this.lblConfiguration.Name = "lblConfiguration";
            this.lblConfiguration.Size = new Size(103, 16);
            this.lblConfiguration.TabIndex = 63;
            this.lblConfiguration.Text = "Configuration:";
            // 
            // btnAdditionalSettings
            // 
            this.btnAdditionalSettings.Location = new Point(8, 280);
            this.btnAdditionalSettings.Name = "btnAdditionalSettings";
            this.btnAdditionalSettings.Size = new Size(112, 40);
            this.btnAdditionalSettings.TabIndex = 64;
            this.btnAdditionalSettings.Text = "Additional settings";
            this.btnAdditionalSettings.UseVisualStyleBackColor = true;
            this.btnAdditionalSettings.Click += new EventHandler(this.btnAdditionalSettings_Click);
            // 
            // dlgCamSetup
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(405, 343);
            this.Controls.Add(this.btnAdditionalSettings);
            this.Controls.Add(this.lblConfiguration);
            this.Controls.Add(this.cboConfiguration);
            this.Controls.Add(this.lblCamera);
            this.Controls.Add(this.cboCamera);
            this.Controls.Add(this.trkContrast);
            this.Controls.Add(this.trkThreshold);
            this.Controls.Add(this.trkMedian);
            this.Controls.Add(this.lblContrast);
            this.Controls.Add(this.lblThreshold);
            this.Controls.Add(this.lbltrkContrast);
            this.Controls.Add(this.lblFilter);
            this.Controls.Add(this.lbltrkThreshold);
            this.Controls.Add(this.trkMinSpotSize);
            this.Controls.Add(this.lbltrkMedian);
            this.Controls.Add(this.lbltrkSpotSize);
            this.Controls.Add(this.lblMinSpotSize);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgCamSetup";
            this.ShowInTaskbar = false;
            this.Text = "Settings for laser scan";
            this.FormClosing += new FormClosingEventHandler(this.dlgCamSetup_FormClosing);
            this.Load += new EventHandler(this.dlgCamSetup_Load);
            ((System.ComponentModel.ISupportInitialize)(this.trkContrast)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkThreshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkMedian)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkMinSpotSize)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
