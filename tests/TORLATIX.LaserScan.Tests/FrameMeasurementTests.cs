using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Emgu.CV;
using OpenCvSharp;
using Xunit;
using Point = System.Drawing.Point;

namespace TORLATIX.LaserScan.Tests
{
    /// <summary>The radius of a frame with two laser spots (clsPipeDeform with clsBMP and the image processing).</summary>
    public class FrameMeasurementTests
    {
        private const float Fov = 60, S = 100, Z = 20;

        public FrameMeasurementTests()
        {
            clsPipeDeform.ClearRauschKS60DMode();
            clsPipeDeform.LoadDistortionParameters("");
            clsPipeDeform.SetGrabberBorders(0, 0);
        }

        private static float Measure(Bitmap frame, bool vertical = false, float missLeft = 0, float missRight = 0, bool sortRects = true, int maxRegions = 10)
        {
            List<Rectangle> rects;
            using (frame)
                return clsPipeDeform.GetParallelLaserRadiusMM(frame, 2.5f, 0, 128, Fov, S, Z, out rects, sortRects, 20, 20000, maxRegions, Rectangle.Empty, vertical, missLeft, missRight);
        }

        [Fact]
        public void SpotsGiveTheRadiusOfTheirDistance()
        {
            // measured centres 226.5 and 413.5: 93.5 px either side of 320
            Assert.Equal(Ui.ParallelRadius(640, 93.5, Fov, S, Z), Measure(Ui.Frame(640, 480, new Point(226, 240), new Point(413, 240))), 1);
            // vertical lasers: 89.5 px above and below 240
            Assert.Equal(Ui.ParallelRadius(480, 89.5, Fov, S, Z), Measure(Ui.Frame(640, 480, new Point(320, 150), new Point(320, 329)), vertical: true), 1);
            // both spots on one side of the centre
            Assert.Equal(0, Measure(Ui.Frame(640, 480, new Point(100, 240), new Point(250, 240))));
            // one spot
            Assert.Equal(0, Measure(Ui.Frame(640, 480, new Point(226, 240))));
        }

        [Fact]
        public void MissAnglesTiltTheLasers()
        {
            float parallel = Measure(Ui.Frame(640, 480, new Point(226, 240), new Point(413, 240)));
            // lasers converging meet the wall nearer than parallel ones, diverging farther
            Assert.InRange(Measure(Ui.Frame(640, 480, new Point(226, 240), new Point(413, 240)), missLeft: 1, missRight: 1), parallel * 0.5f, parallel - 1);
            Assert.InRange(Measure(Ui.Frame(640, 480, new Point(226, 240), new Point(413, 240)), missLeft: -1, missRight: -1), parallel + 1, parallel * 2);
        }

        [Fact]
        public void SmallerThirdSpotIsLeftOutWhenSorted()
        {
            double expected = Ui.ParallelRadius(640, 93.5, Fov, S, Z);
            Func<Bitmap> frame = () =>
            {
                Bitmap bmp = Ui.Frame(640, 480, new Point(226, 240), new Point(413, 240));
                using (Graphics g = Graphics.FromImage(bmp)) g.FillRectangle(Brushes.White, 500, 400, 7, 7); // 49 px, found last
                return bmp;
            };
            Assert.Equal(expected, Measure(frame()), 1);
            Assert.NotEqual(expected, Measure(frame(), sortRects: false), 1);
            // at most two regions: the largest two, in the order found
            Assert.Equal(expected, Measure(frame(), sortRects: false, maxRegions: 2), 1);
        }

        [Fact]
        public void CentreOffsetIsTheWallDistanceBeyondTheSpots()
        {
            // spots 93.5 px either side see the wall at hix; a pipe of radius 400 has it at sqrt(400² - (s/2)²)
            double hix = Math.Sqrt(Math.Pow(Ui.ParallelRadius(640, 93.5, Fov, S, 0), 2) - S * S / 4);
            Assert.Equal(Math.Sqrt(400 * 400 - S * S / 4) - hix, clsPipeDeform.GetParallelLaserCenterOffsetMM(640, 226.5f, 413.5f, Fov, S, 400), 2);
            Assert.Equal(0, clsPipeDeform.GetParallelLaserCenterOffsetMM(640, 100, 250, Fov, S, 400));
        }

        [Fact]
        public void CalibrationUndistortsTheFrameFirst()
        {
            // barrel distortion: the spots lie farther out in the undistorted frame
            string xml = Path.GetTempFileName();
            IntrinsicCameraParameters lens = Ui.Lens(-0.3, xml);

            Point2f[] undistorted;
            using (Mat points = new Mat())
            {
                Cv2.UndistortPoints(InputArray.Create(new[] { new Point2f(226.5f, 240.5f), new Point2f(413.5f, 240.5f) }), points,
                    InputArray.Create(lens.IntrinsicMatrix.Data), InputArray.Create(new[] { -0.3, 0, 0, 0, 0 }), null, InputArray.Create(lens.IntrinsicMatrix.Data));
                points.GetArray(out undistorted);
            }
            try
            {
                clsPipeDeform.LoadDistortionParameters(xml);
                Assert.Equal(Ui.ParallelRadius(640, (undistorted[1].X - undistorted[0].X) / 2, Fov, S, Z),
                    Measure(Ui.Frame(640, 480, new Point(226, 240), new Point(413, 240))), 0);
            }
            finally
            {
                clsPipeDeform.LoadDistortionParameters("");
                File.Delete(xml);
            }
        }
    }
}
