using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TORLATIX.LaserScan.Tests
{
    /// <summary>The Rausch scanning head through the start: ScanCam.ini calibration, KS135 scan states, fallback.</summary>
    /// <remarks>The shipped ScanCam.ini: CenterOffset 10; point 1 is y 100 at xRight 1141 and xLeft 139, point 3 y 200 at 891 and 389,
    /// x being twice the pixel of a 640 pixels wide frame.</remarks>
    public class RauschTests : HostTests
    {
        /// <summary>
        /// The base constructor writes the frame for the Standard spots. The body then overwrites
        /// m_frame, so every test here starts from point 3.
        /// </summary>
        public RauschTests() : base("RauschKS60D", 0)
        {
            // The measured centres are 194.5 and 445.5. Doubled, they give 389 and 891, which are
            // point 3's xLeft and xRight.
            SaveFrame(Color.White, new Point(194, 240), new Point(445, 240)); // point 3
        }

        /// <summary>A camera section like the shipped Rausch camera, with the keys given ("key=value").</summary>
        private static void UseCamera(string camera, params string[] keys)
        {
            // The defaults are set first and the given keys after them, so a given key overwrites
            // its default (ScanCamIni below). Every entry needs one '=': without it, Split(...)[1]
            // throws.
            foreach (string key in new[] { "mvBlueFOXRAUSCH=1", "ScanCamIni=ScanCam.ini", "SpotsizeFactor=5", "MaxSpotSize=20000", "MaxRegions=10" }.Concat(keys))
                Ui.SetIni(camera, key.Split('=')[0], key.Split('=')[1]);
            Ui.SetIni("LaserScan", "Camera", camera);
        }

        [Fact]
        public void CalibrationPointsGiveTheRadius()
        {
            string outside = Path.GetTempFileName();
            // The centres are 69.5 and 570.5; doubled, 139 and 1141. The expected radii are each
            // point's y plus CenterOffset 10: 100 + 10 = 110 here, 200 + 10 = 210 for point 3.
            using (Bitmap bmp = Ui.Frame(640, 480, new Point(69, 240), new Point(570, 240))) bmp.Save(outside); // point 1: the linear parts
            Ui.Run(() =>
            {
                IdlgLaserScan laserScan = Start();
                Assert.Equal(new object[] { "Standard" }, Ui.Find<ComboBox>((Form)laserScan, "cboCalibration").Items.Cast<object>());
                Assert.Equal(210, Radius(laserScan, m_frame), 2);
                Assert.Equal(110, Radius(laserScan, outside), 2);
                // Iris up and then down must give back the same radius as before.
                Click(laserScan, "btnIrisUp");
                Click(laserScan, "btnIrisDown");
                Assert.Equal(210, Radius(laserScan, m_frame), 2);
                ((Form)laserScan).Close();
            });
            File.Delete(outside);
        }

        [Fact]
        public void Ks135ScanSkipsTheFramesItsStatesWaitThrough()
        {
            // A camera section of its own, so the KS60D settings from the constructor stay out of
            // this test.
            UseCamera("RauschKS135", "RauschKS135=1", "NoMacroControl=1");
            string[] frames = { m_frame, Path.GetTempFileName(), Path.GetTempFileName() };
            using (Bitmap bmp = Ui.Frame(640, 480, new Point(445, 240))) bmp.Save(frames[1]);  // right spot only
            using (Bitmap bmp = Ui.Frame(640, 480, new Point(194, 240))) bmp.Save(frames[2]);  // left spot only
            Ui.Run(() =>
            {
                IdlgLaserScan laserScan = Start();
                Click(laserScan, "btnStart");
                // both (-> wait for single), single (-> wait for right), single again: skipped, both (-> wait for single),
                // single (-> wait for off), both: off and skipped; a left spot alone gives nothing
                float[] radii = new[] { 0, 1, 1, 0, 1, 0, 2 }.Select(i => Radius(laserScan, frames[i])).ToArray();
                Assert.Equal(new float[] { 210, 210, 0, 210, 210, 0, 0 }, radii);
                ((Form)laserScan).Close();
            });
            File.Delete(frames[1]);
            File.Delete(frames[2]);
        }

        [Fact]
        public void MissingScanCamIniMeasuresWithoutRauschMode()
        {
            // With no ScanCam.ini the radius comes from FOV, LaserDistance and ZOffset. The spots
            // lie 320 - 194.5 = 125.5 pixels from the centre.
            UseCamera("RauschNoIni", "ScanCamIni=missing.ini", "FOV=60", "LaserDistance=100", "ZOffset=0");
            Ui.Run(() =>
            {
                IdlgLaserScan laserScan = Start();
                Assert.False(Ui.Find<ComboBox>((Form)laserScan, "cboCalibration").Visible);
                Assert.Equal(Ui.ParallelRadius(640, 125.5, 60, 100, 0), Radius(laserScan, m_frame), 1);
                ((Form)laserScan).Close();
            });
        }

        [Fact]
        public void LoggingWritesTheRauschFunctionCsvWhenCalibrationIsApplied()
        {
            // Service mode 1 gives the btnService that opens the logging checkbox.
            Ui.SetIni("LaserScan", "ServiceMode", 1);
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "LaserScanCsv" + Guid.NewGuid().ToString("N"))).FullName;
            string current = Environment.CurrentDirectory;
            Environment.CurrentDirectory = folder; // the code names Windows paths: relative file names here
            try
            {
                Ui.Run(() =>
                {
                    IdlgLaserScan laserScan = Start();
                    Click(laserScan, "btnService");
                    dlgLaserScanService service = Application.OpenForms.OfType<dlgLaserScanService>().Single();
                    Ui.Find<CheckBox>(service, "chkLogging").Checked = true;
                    ComboBox calibration = Ui.Find<ComboBox>((Form)laserScan, "cboCalibration");
                    // Going through -1 makes selecting index 0 a change even if it was already
                    // selected, so the calibration is applied again while logging is on.
                    calibration.SelectedIndex = -1;
                    calibration.SelectedIndex = 0;
                    Ui.Find<CheckBox>(service, "chkLogging").Checked = false;
                    ((Form)laserScan).Close();
                });
                string middle = File.ReadAllText(@"C:\Program Files (x86)\TORLATIX\Middle_Score.csv");
                Assert.Contains("20; ", middle);
                Assert.Contains("620; ", middle);
                Assert.True(File.Exists(@"C:\Program Files (x86)\TORLATIX\Raw_Data.csv"));
            }
            finally
            {
                // The working directory is restored first, because the folder cannot be deleted
                // while it is still the current directory.
                Environment.CurrentDirectory = current;
                Directory.Delete(folder, true);
            }
        }
    }
}
