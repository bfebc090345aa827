using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace TORLATIX.LaserScan.Tests
{
    /// <summary>The scan result dialog as the start shows it: a ring of radii in, circle fit and figures out.</summary>
    public class ScanResultTests
    {
        /// <summary>A ring of radii of the curve <paramref name="radius"/>(angle), one every 5°, leaving out the angles in the gap.</summary>
        private static List<LaserScanMeasurementData> Ring(Func<double, double> radius, double gapFromDeg = 999, double gapToDeg = 999)
        {
            // One entry every 5°, so a ring without a gap has 72 entries.
            List<LaserScanMeasurementData> ring = new List<LaserScanMeasurementData>();
            for (int deg = 0; deg < 360; deg += 5)
            {
                // Both ends of the gap are exclusive. The default 999 is never reached below 360,
                // so no angle is left out.
                if (deg > gapFromDeg && deg < gapToDeg) continue;
                double angle = deg * Math.PI / 180;
                ring.Add(new LaserScanMeasurementData(radius(angle), deg * 10, 2) { angle = angle });
            }
            return ring;
        }

        private static dlgScanResult Show(List<LaserScanMeasurementData> ring)
        {
            dlgScanResult result = null;
            Ui.Run(() =>
            {
                result = new dlgScanResult(ring, false, false, 0, "Standard");
                result.Show(); // Load calculates the result
                result.Close();
            });
            return result;
        }

        [Fact]
        public void CircleGivesItsDiameter()
        {
            dlgScanResult result = Show(Ring(a => 300));
            Assert.Equal(600, result.CalculatedRadius * 2, 0);
            Assert.Equal(600, result.MinimumDiameter, 0);
            Assert.Equal(600, result.MaximumDiameter, 0);
            Assert.Equal(0, result.Ovality, 1);
            Assert.InRange(result.AreaLoss, 0, 0.5);
        }

        [Fact]
        public void EllipseGivesMinMaxDiameterAndOvality()
        {
            const double a = 300, b = 200;
            // The polar form of an ellipse about its centre: r(0°) = a = 300 and r(90°) = b = 200,
            // giving diameters of 600 and 400.
            dlgScanResult result = Show(Ring(t => a * b / Math.Sqrt(Math.Pow(b * Math.Cos(t), 2) + Math.Pow(a * Math.Sin(t), 2))));
            Assert.InRange(result.MinimumDiameter, 2 * b - 5, 2 * b + 5);
            Assert.InRange(result.MaximumDiameter, 2 * a - 5, 2 * a + 5);
            Assert.True(result.Ovality > 10, "ovality " + result.Ovality);

            // a dent at 88° lies across from the point at 275°, past ±180° as seen from the circle's centre, not across from the bulge at 250°
            List<LaserScanMeasurementData> ring = Ring(t => Math.Abs(t - 250 * Math.PI / 180) < 1e-9 ? 260 : 250, 252, 272);
            // Index 18 is the entry at 90° (0° to 85° fill indices 0 to 17), so 88° goes in
            // between 85° and 90° and the angles stay in order. The expected 450 is 200 + 250.
            ring.Insert(18, new LaserScanMeasurementData(200, 880, 2) { angle = 88 * Math.PI / 180 });
            Assert.InRange(Show(ring).MinimumDiameter, 445, 455);
        }

        [Fact]
        public void LargeGapStillFindsCircleAndCountsTheGapAsCircle()
        {
            // 90° without measurements: without the large-gap branch the chord would cut off ~9 % of the area
            dlgScanResult result = Show(Ring(a => 250, 100, 190));
            Assert.Equal(500, result.CalculatedRadius * 2, 0);
            Assert.InRange(result.AreaLoss, 0, 0.5);
            // the gap across the left side, where the angles from the circle's centre pass from +180° to -180°
            Assert.InRange(Show(Ring(a => 250, 240, 300)).AreaLoss, 0, 0.5);
        }

        [Fact]
        public void GapAfterTheSecondMeasurementLeavesTheRegionsOnTheRing()
        {
            // 65° gap after the second measurement: moving the mouse over the drawing looks up each region's ends
            List<LaserScanMeasurementData> ring = Ring(a => 250, 5, 70);
            Ui.Run(() =>
            {
                using (dlgScanResult result = new dlgScanResult(ring, false, false, 0, "Standard"))
                {
                    result.Show();
                    // Refresh paints the panel at once, so the drawing is there before the mouse
                    // moves over it.
                    result.Refresh();
                    // OnMouseMove is protected, so it is called through reflection at (5, 440).
                    typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(Ui.Find<Panel>(result, "panelResult"), new object[] { new MouseEventArgs(MouseButtons.None, 0, 5, 440, 0) });
                    Assert.Equal(500, result.CalculatedRadius * 2, 0);
                }
            });
        }

        /// <summary>Shows the dialog on <paramref name="dataPath"/>, clicks <paramref name="button"/> and answers the save dialog (<paramref name="file"/>, if given) and its question whether to overwrite.</summary>
        private static void Save(string button, string dataPath, string file = null)
        {
            Ui.Run(() =>
            {
                using (dlgScanResult result = new dlgScanResult(Ring(a => 250), false, false, 0, "Standard") { DataPath = dataPath })
                using (Timer answer = new Timer { Interval = 100 })
                {
                    result.Show();
                    // The dialog's private save dialog gets the name, so the click saves under it.
                    if (file != null) ((SaveFileDialog)typeof(dlgScanResult).GetField("saveFileDialog1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(result)).FileName = file;
                    Func<Control, IEnumerable<Control>> all = null;
                    // Declared as null first so the lambda can call itself for the children.
                    all = c => c.Controls.Cast<Control>().SelectMany(child => all(child).Concat(new[] { child }));
                    // the save dialog, then its question whether to overwrite the file: the newest form's button, once its tick is over
                    answer.Tick += (s, e) => all(Application.OpenForms.Cast<Form>().Last()).OfType<Button>().Where(b => b.Text == "Save" || b.Text == "OK")
                        .ToList().ForEach(b => b.BeginInvoke((Action)b.PerformClick));
                    answer.Start();
                    // PerformClick returns only after the save dialog and question shown by it
                    // have been answered.
                    Ui.Find<Button>(result, button).PerformClick();
                }
            });
        }

        [Fact]
        public void SaveResultWritesPictureAndProtocolLine()
        {
            string data = Path.Combine(Path.GetTempPath(), "LaserScanData" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "Main.pas"), "[Main]\r\nInspectNo=S12\r\nMeter=3\r\nDistance=12.5\r\n");
            Save("btnSaveScanPic", data);
            // the name from Main.pas; the save dialog adds no .png to a name ending in ".5"
            File.Move(Path.Combine(data, "S12_3_012.5"), Path.Combine(data, "first.png"));
            // The same name again, so the overwrite question comes up and is answered with OK.
            Save("btnSaveScanPic", data); // the protocol file is there now
            byte[] first = File.ReadAllBytes(Path.Combine(data, "first.png")), second = File.ReadAllBytes(Path.Combine(data, "S12_3_012.5"));
            string[] protocol = File.ReadAllLines(Path.Combine(data, "S12_3.txt"));
            Directory.Delete(data, true);
            // One line per save.
            Assert.Equal(2, protocol.Count(line => line.EndsWith(";-")));
            Assert.Equal(first, second); // the section name on both
        }

        [Fact]
        public void SaveScanReplacesTheScanInTheFile()
        {
            string file = Path.GetTempFileName();
            // The ring has 72 entries, Radius0 to Radius71, so Radius80 can only come from the
            // older scan.
            File.WriteAllText(file, "[Measurement]\r\nRadius80=100\r\n"); // a longer scan saved before
            Save("btnSaveScan", "", file);
            string saved = File.ReadAllText(file);
            File.Delete(file);
            Assert.Contains("Radius71=250", saved);
            Assert.DoesNotContain("Radius80", saved);
        }
    }
}
