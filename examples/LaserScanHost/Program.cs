using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TORLATIX.LaserScan;

namespace LaserScanHost
{
    /// <summary>
    /// Example host: does the inspection program's part. Starts the laser scan dialog, hands it the bitmap files of
    /// a folder as frames every 200 ms (sorted by name, cycling) and prints the result of its Finished event.
    /// </summary>
    /// <remarks>Usage: LaserScanHost.exe DataPath FrameFolder</remarks>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: LaserScanHost.exe DataPath FrameFolder");
                return 1;
            }
            string[] frames = Directory.GetFiles(args[1], "*.bmp").OrderBy(f => f).ToArray();
            Form host = new Form { Text = "Laser scan host", ClientSize = new Size(240, 60) };
            dlgLaserScan laserScan = new dlgLaserScan();
            laserScan.DataPath = args[0];
            laserScan.Finished += (ExitOK, diameter) =>
            {
                Console.WriteLine("Finished ExitOK={0} diameter={1:F2}", ExitOK, diameter);
                Application.Exit();
            };
            int next = 0;
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                if (frames.Length > 0 && !laserScan.IsDisposed) laserScan.BitmapFileCreatedCOM(frames[next++ % frames.Length]);
            };
            host.Shown += (s, e) =>
            {
                laserScan.StartFromCOM(host.Handle.ToInt32(), false);
                timer.Start();
            };
            Application.Run(host);
            return 0;
        }
    }
}
