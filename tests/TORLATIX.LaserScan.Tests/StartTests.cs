using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TORLATIX.LaserScan.Tests
{
    /// <summary>Starts the plug-in as the host does and hands it frames.</summary>
    public abstract class HostTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test has its own temporary frame file,
        /// deleted in Dispose.
        /// </summary>
        protected readonly string m_frame = Path.GetTempFileName();
        protected readonly List<KeyValuePair<bool, float>> m_finished = new List<KeyValuePair<bool, float>>();

        protected HostTests(string camera, int serviceMode)
        {
            // LaserScan.ini is shared by all tests, so each one sets the camera and service mode
            // it relies on.
            Ui.SetIni("LaserScan", "Camera", camera);
            Ui.SetIni("LaserScan", "ServiceMode", serviceMode);
            // The centres 226.5 and 413.5 lie 93.5 pixels from column 320.
            SaveFrame(Color.White, new Point(226, 240), new Point(413, 240));
        }

        public void Dispose()
        {
            File.Delete(m_frame);
        }

        protected void SaveFrame(Color colour, params Point[] spots)
        {
            // Written as BMP, whatever extension the temporary file has.
            using (Bitmap bmp = Ui.Frame(640, 480, 5, colour, spots)) bmp.Save(m_frame, System.Drawing.Imaging.ImageFormat.Bmp);
        }

        /// <summary>Creates the plug-in and starts it as the host does.</summary>
        protected IdlgLaserScan Start()
        {
            dlgLaserScan laserScan = new dlgLaserScan();
            // Every Finished call is kept, so tests can check that it came exactly once.
            laserScan.Finished += (ExitOK, diameter) => m_finished.Add(new KeyValuePair<bool, float>(ExitOK, diameter));
            IdlgLaserScan host = laserScan;
            host.DataPath = Path.GetTempPath();
            host.StartFromCOM(0, false);
            return host;
        }

        /// <summary>The host hands the frame file in; the radius the dialog shows.</summary>
        protected static float Radius(IdlgLaserScan laserScan, string file = null)
        {
            if (file != null) laserScan.BitmapFileCreatedCOM(file);
            // Only the first word, the number, is parsed, in the culture the label is written in.
            return float.Parse(Ui.Find<Label>((Form)laserScan, "lblRadius").Text.Split(' ')[0], CultureInfo.CurrentCulture);
        }

        protected static void Click(object form, string button)
        {
            Ui.Find<Button>((Control)form, button).PerformClick();
        }
    }

    /// <summary>The plug-in as the host starts it: dlgLaserScan through IdlgLaserScan.</summary>
    public class StartTests : HostTests
    {
        public StartTests() : base("Standard", 0)
        {
        }

        [Fact]
        public void ScanFinishesWithTheDiameterOfTheCircle()
        {
            double radius = Ui.ParallelRadius(640, 93.5, 60, 100, 0); // the Standard camera of LaserScan.ini
            Ui.Run(() =>
            {
                IdlgLaserScan laserScan = Start();
                Click(laserScan, "btnStart");
                for (int i = 0; i < 24; i++)
                {
                    laserScan.BitmapFileCreatedCOM(m_frame);
                    Thread.Sleep(10);
                }
                // The result dialog is modal under btnStop, so the timer that closes it must run
                // before the click.
                Ui.WhenOpen<dlgScanResult>(result => Click(result, "btnClose"));
                Click(laserScan, "btnStop");
                Assert.True(((Form)laserScan).IsDisposed);
            });
            Assert.Single(m_finished);
            Assert.True(m_finished[0].Key);
            // The diameter is twice the radius of the frame, about 2 × 300.6.
            Assert.Equal(2 * radius, m_finished[0].Value, 0);
        }

        [Fact]
        public void StartHooksTheAssemblyResolver()
        {
            // Creating the dialog is enough to hook the resolver.
            Ui.Run(() => new dlgLaserScan().Dispose());
            // not on disk, only loaded: found by the resolver
            Assembly loaded = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("LaserScanResolveTest"), System.Reflection.Emit.AssemblyBuilderAccess.Run);
            Assert.Same(loaded, Assembly.Load("LaserScanResolveTest"));
        }

        [Fact]
        public void ClosingWithoutScanFinishesOnceWithoutResult()
        {
            Ui.Run(() => Click(Start(), "btnClose"));
            Assert.Equal(new[] { new KeyValuePair<bool, float>(false, 0) }, m_finished);
        }

        [Fact]
        public void SetupValuesReachTheNextFrameUntilCancelled()
        {
            SaveFrame(Color.FromArgb(150, 150, 150), new Point(226, 240), new Point(413, 240));
            Ui.Run(() =>
            {
                IdlgLaserScan laserScan = Start();
                Assert.True(Radius(laserScan, m_frame) > 0);
                float inSetup = -1;
                // Set up before the click, because the setup dialog blocks in it.
                Ui.WhenOpen<dlgCamSetup>(setup =>
                {
                    // "Bright pipe": contrast 1.5 and threshold 200 leave grey 150 spots below the threshold
                    Ui.Find<ComboBox>(setup, "cboConfiguration").SelectedIndex = 1;
                    inSetup = Radius(laserScan, m_frame);
                    setup.DialogResult = DialogResult.Cancel;
                });
                Click(laserScan, "btnSetup");
                // Inside setup the spots fall below the threshold. After Cancel the old values
                // measure them again.
                Assert.Equal(0, inSetup);
                Assert.True(Radius(laserScan, m_frame) > 0);
                ((Form)laserScan).Close();
            });
        }
    }
}
