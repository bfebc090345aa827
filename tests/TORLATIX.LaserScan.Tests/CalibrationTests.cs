using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.Structure;
using OpenCvSharp;
using Xunit;

namespace TORLATIX.LaserScan.Tests
{
    /// <summary>Lens calibration from chessboard views rendered under a known pinhole camera.</summary>
    public class CalibrationTests : IDisposable
    {
        private const int Cols = 7, Rows = 5;            // inner corners
        private const double F = 600, Cx = 320, Cy = 240; // the camera: 640x480
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "LaserScanCalib" + Guid.NewGuid().ToString("N"));

        public CalibrationTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        /// <summary>Renders the chessboard tilted about x and y, 14 squares in front of the camera.</summary>
        private void RenderViews()
        {
            const int S = 40, Margin = 40;
            using (Mat board = new Mat((Rows + 1) * S + 2 * Margin, (Cols + 1) * S + 2 * Margin, MatType.CV_8UC1, Scalar.All(255)))
            {
                for (int i = 0; i <= Cols; i++)
                    for (int j = 0; j <= Rows; j++)
                        if ((i + j) % 2 == 0) board.Rectangle(new Rect(Margin + i * S, Margin + j * S, S, S), Scalar.All(0), -1);
                int n = 0;
                foreach (int[] tilt in new[] { new[] { 20, 0 }, new[] { -20, 0 }, new[] { 0, 20 }, new[] { 0, -20 }, new[] { 15, 15 }, new[] { -15, 15 } })
                {
                    double ax = tilt[0] * Math.PI / 180, ay = tilt[1] * Math.PI / 180;
                    // R = Rx(ax) * Ry(ay); its columns r0, r1 span the board plane
                    double[] r0 = { Math.Cos(ay), Math.Sin(ax) * Math.Sin(ay), -Math.Cos(ax) * Math.Sin(ay) };
                    double[] r1 = { 0, Math.Cos(ax), Math.Sin(ax) };
                    // board pixel (u, v) -> board point (u/S + c0, v/S + c1) in squares, centred -> camera
                    double c0 = -(Margin + S) / (double)S - (Cols - 1) / 2.0, c1 = -(Margin + S) / (double)S - (Rows - 1) / 2.0;
                    double[] t = { r0[0] * c0 + r1[0] * c1, r0[1] * c0 + r1[1] * c1, r0[2] * c0 + r1[2] * c1 + 14 };
                    double[,] h = new double[3, 3];
                    for (int c = 0; c < 3; c++)
                    {
                        double[] col = c == 0 ? r0 : c == 1 ? r1 : t;
                        double scale = c < 2 ? 1.0 / S : 1;
                        h[0, c] = (F * col[0] + Cx * col[2]) * scale;
                        h[1, c] = (F * col[1] + Cy * col[2]) * scale;
                        h[2, c] = col[2] * scale;
                    }
                    using (Mat view = new Mat())
                    {
                        Cv2.WarpPerspective(board, view, InputArray.Create(h), new OpenCvSharp.Size(640, 480), InterpolationFlags.Linear, BorderTypes.Constant, Scalar.All(255));
                        Cv2.ImWrite(Path.Combine(m_folder, "view" + n++ + ".bmp"), view);
                    }
                }
            }
        }

        [Fact]
        public void Calibrate2WritesXmlThatGivesTheCamera()
        {
            RenderViews();
            Cv2.ImWrite(Path.Combine(m_folder, "plain.bmp"), new Mat(480, 640, MatType.CV_8UC3, Scalar.All(128))); // no chessboard found: left out
            string xml = Path.Combine(m_folder, "lens.xml");
            clsCameraCalibratorEmgu calibrator = new clsCameraCalibratorEmgu();
            Ui.Run(() =>
            {
                using (Ui.WhenOpen<Form>(error => error.Close())) Assert.True(calibrator.Calibrate2(m_folder, Cols, Rows, xml));
            });

            calibrator.LoadIntrinsicCameraParametersFromXML(xml);
            // sub-pixel corners from the view itself, not from one with the corner marks drawn in
            Assert.InRange(calibrator.CenterX(), Cx - 0.4, Cx + 0.4);
            Assert.InRange(calibrator.CenterY(), Cy - 0.4, Cy + 0.4);
            Assert.InRange(calibrator.FOVX(), 2 * Math.Atan(Cx / F) * 180 / Math.PI - 0.5, 2 * Math.Atan(Cx / F) * 180 / Math.PI + 0.5);
            Assert.InRange(calibrator.FOVY(), 2 * Math.Atan(Cy / F) * 180 / Math.PI - 0.5, 2 * Math.Atan(Cy / F) * 180 / Math.PI + 0.5);
            using (Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte> undistorted = calibrator.UndistortImg(new Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte>(Path.Combine(m_folder, "view0.bmp"))))
                Assert.Equal(new[] { 640, 480 }, new[] { undistorted.Width, undistorted.Height });
        }

        [Fact]
        public void UndistortFollowsTheLoadedParametersAndTheImageSize()
        {
            // a spot 200 pixels right of the centre: barrel distortion moves it outwards, no distortion leaves it
            string xml = Path.Combine(m_folder, "lens.xml");
            clsCameraCalibratorEmgu calibrator = new clsCameraCalibratorEmgu();
            using (Image<Bgr, byte> frame = new Image<Bgr, byte>(Ui.Frame(640, 480, new System.Drawing.Point(520, 240))))
            {
                Ui.Lens(-0.3, xml);
                calibrator.LoadIntrinsicCameraParametersFromXML(xml);
                Assert.Equal(Color.Black.ToArgb(), calibrator.UndistortImg(frame).Bitmap.GetPixel(520, 240).ToArgb());
                Ui.Lens(0, xml);
                calibrator.LoadIntrinsicCameraParametersFromXML(xml);
                Assert.Equal(Color.White.ToArgb(), calibrator.UndistortImg(frame).Bitmap.GetPixel(520, 240).ToArgb());
            }
            using (Image<Bgr, byte> small = new Image<Bgr, byte>(Ui.Frame(320, 240)))
            using (Image<Bgr, byte> undistorted = calibrator.UndistortImg(small))
                Assert.Equal(new[] { 320, 240 }, new[] { undistorted.Width, undistorted.Height });
        }

        [Fact]
        public void CalibrateShowsViewsAndWritesFolderXml()
        {
            RenderViews();
            Ui.Run(() =>
            {
                PictureBox original = new PictureBox(), undistorted = new PictureBox();
                clsCameraCalibratorEmgu calibrator = new clsCameraCalibratorEmgu();
                // an earlier pincushion lens, whose maps would undistort the view otherwise
                Ui.Lens(0.3, Path.Combine(m_folder, "lens.xml"));
                calibrator.LoadIntrinsicCameraParametersFromXML(Path.Combine(m_folder, "lens.xml"));
                calibrator.UndistortImg(new Image<Bgr, byte>(Ui.Frame(640, 480)));
                Assert.True(calibrator.Calibrate(m_folder, original, undistorted, Cols, Rows));
                Assert.True(calibrator.IsCalibrated);
                Assert.Equal(Path.Combine(m_folder, Path.GetFileName(m_folder) + ".xml"), calibrator.CalibFile.FullName);
                Assert.True(calibrator.CalibFile.Exists);
                Assert.InRange(calibrator.CenterX(), Cx - 3, Cx + 3);
                Assert.NotNull(original.Image);
                // the last view through the new parameters, as a calibrator loading the xml gives it
                clsCameraCalibratorEmgu loaded = new clsCameraCalibratorEmgu();
                loaded.LoadIntrinsicCameraParametersFromXML(calibrator.CalibFile.FullName);
                Bitmap expected = loaded.UndistortImg(new Image<Bgr, byte>(new DirectoryInfo(m_folder).GetFiles("*.bmp").Last().FullName)).Bitmap;
                for (int x = 0; x < 640; x += 8)
                    for (int y = 0; y < 480; y += 8)
                        Assert.Equal(expected.GetPixel(x, y), ((Bitmap)undistorted.Image).GetPixel(x, y));
            });
        }

        [Fact]
        public void CalibrateWithoutChessboardReturnsFalse()
        {
            Cv2.ImWrite(Path.Combine(m_folder, "plain.bmp"), new Mat(480, 640, MatType.CV_8UC3, Scalar.All(128)));
            Ui.Run(() => Assert.False(new clsCameraCalibratorEmgu().Calibrate(m_folder, new PictureBox(), new PictureBox(), Cols, Rows)));
        }
    }
}
