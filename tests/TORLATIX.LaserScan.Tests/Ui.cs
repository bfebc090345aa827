using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Emgu.CV;
using TORLATIX.Core;

namespace TORLATIX.LaserScan.Tests
{
    /// <summary>Runs the WinForms parts of the tests on one thread, and the helpers they share.</summary>
    internal static class Ui
    {
        /// <summary>
        /// All WinForms work runs in order on one STA thread. It is a background thread, so it
        /// never holds up the test process at the end.
        /// </summary>
        private static readonly BlockingCollection<Action> m_work = new BlockingCollection<Action>();

        static Ui()
        {
            Thread thread = new Thread(() => { foreach (Action a in m_work.GetConsumingEnumerable()) a(); }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Blocks until the action is done and throws its exception here. It must not be called
        /// from inside an action, as it would wait for its own thread.
        /// </summary>
        public static void Run(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                m_work.Add(() =>
                {
                    try { action(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null) throw new Exception("On the UI thread: " + error.Message, error);
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants. It throws unless exactly one control has that name.
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>Runs <paramref name="action"/> on each open form of type <typeparamref name="T"/> from a timer, while a modal dialog runs.</summary>
        public static System.Windows.Forms.Timer WhenOpen<T>(Action<T> action) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Hidden forms are skipped, so the timer waits until the dialog is shown.
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                // Stopped before the action, because an action that pumps messages would otherwise
                // run again.
                timer.Stop();
                action(form);
            };
            timer.Start();
            return timer;
        }

        /// <summary>A black frame with white square spots (side 2*half+1) centred on the pixels given; each spot's measured centre is that pixel + 0.5.</summary>
        public static Bitmap Frame(int width, int height, params Point[] spots)
        {
            return Frame(width, height, 5, Color.White, spots);
        }

        public static Bitmap Frame(int width, int height, int half, Color colour, params Point[] spots)
        {
            Bitmap bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Brush brush = new SolidBrush(colour))
            {
                g.Clear(Color.Black);
                // With half 5 at x 226 the square covers 221 to 231, 11 pixels.
                foreach (Point p in spots) g.FillRectangle(brush, p.X - half, p.Y - half, 2 * half + 1, 2 * half + 1);
            }
            return bmp;
        }

        /// <summary>The radius of parallel lasers (distance s) whose spots lie <paramref name="offset"/> pixels from the centre of a picture <paramref name="picHW"/> wide.</summary>
        public static double ParallelRadius(double picHW, double offset, double fovDEG, double s, double z)
        {
            // For 640, 93.5, 60°, 100 and 0: hix = 50 × 320 / 93.5 / tan 30° ≈ 296.4, and the
            // radius is √(296.4² + 50²) ≈ 300.6.
            double hix = s / 2 * (picHW / 2) / offset / Math.Tan(fovDEG / 2 * Math.PI / 180) + z;
            return Math.Sqrt(hix * hix + s * s / 4);
        }

        /// <summary>A lens of focal length 500 pixels centred on (320, 240) with radial distortion <paramref name="k1"/>, written to <paramref name="xml"/>.</summary>
        public static IntrinsicCameraParameters Lens(double k1, string xml)
        {
            IntrinsicCameraParameters lens = new IntrinsicCameraParameters();
            // Focal lengths fx = fy = 500. Entry [2,2] is the 1 of the camera matrix.
            lens.IntrinsicMatrix.Data[0, 0] = lens.IntrinsicMatrix.Data[1, 1] = 500;
            lens.IntrinsicMatrix.Data[0, 2] = 320;
            lens.IntrinsicMatrix.Data[1, 2] = 240;
            lens.IntrinsicMatrix.Data[2, 2] = 1;
            lens.DistortionCoeffs.Data[0, 0] = k1;
            using (StreamWriter writer = new StreamWriter(xml)) new XmlSerializer(typeof(IntrinsicCameraParameters)).Serialize(writer, lens);
            return lens;
        }

        /// <summary>Sets a value in the LaserScan.ini beside the plug-in.</summary>
        public static void SetIni(string section, string key, object value)
        {
            new clsConfiguration(clsConfiguration.enmLocations.SoftwareVersionConfigurationFile, "LaserScan.ini") { DontEmbedStringsInQuotationMarks = true }.Set(section, key, value);
        }
    }
}
