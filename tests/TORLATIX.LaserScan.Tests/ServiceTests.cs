using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TORLATIX.LaserScan.Tests
{
    /// <summary>The service dialog as a frame source of the started plug-in.</summary>
    public class ServiceTests : HostTests
    {
        public ServiceTests() : base("Standard", 1)
        {
        }

        /// <summary>
        /// The test runs on the UI thread, so messages are pumped here for the measuring to go on.
        /// It gives up after ms without failing.
        /// </summary>
        private static void Pump(int ms, Func<bool> until)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < ms && !until())
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void TestPictureIsMeasuredUntilUnloaded()
        {
            Ui.Run(() =>
            {
                IdlgLaserScan laserScan = Start();
                Click(laserScan, "btnService");
                dlgLaserScanService service = Application.OpenForms.OfType<dlgLaserScanService>().Single();
                // The centres 226.5 and 413.5 lie 93.5 pixels from the centre column 320.
                Ui.Find<PictureBox>(service, "picFrameColor").Image = Ui.Frame(640, 480, new Point(226, 240), new Point(413, 240)); // as Load Pic shows it
                Pump(5000, () => Ui.Find<Label>(service, "lblFoundSpots").Text == "2");

                Assert.Equal("2", Ui.Find<Label>(service, "lblFoundSpots").Text);
                Assert.NotNull(Ui.Find<PictureBox>(service, "picFrameGrey").Image);
                Assert.Equal(Ui.ParallelRadius(640, 93.5, 60, 100, 0), Radius(laserScan), 1);

                Click(service, "btnUnloadPic");
                TextBox output = Ui.Find<TextBox>(service, "txtOutput");
                // Lines may still arrive just after unloading. After that the count must stay the
                // same for a further 600 ms.
                Pump(300, () => false);
                int measured = output.Lines.Length;
                Pump(600, () => false);
                Assert.Equal(measured, output.Lines.Length);
                ((Form)laserScan).Close();
            });
        }
    }
}
