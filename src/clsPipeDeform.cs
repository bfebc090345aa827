/*
 * Turns a camera frame showing two laser spots into a pipe radius in millimetres. The Bitmap
 * overload of GetParallelLaserRadiusMM prepares the frame with Emgu CV: optional undistortion, a
 * contrast stretch, a median filter and a binary threshold. It then hands the frame to clsBMP for
 * white regions and takes the centres of the last two regions. Those centres go either through the
 * piecewise curves that SetRauschKS60DMode fits, or through a parallel-laser triangle built from
 * field of view, laser spacing s and offset z. All state is static and shared: the calibrator, the
 * curves, the border correction and the scan state must be set before frames arrive, and each call
 * overwrites the public result fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

using Emgu.CV;
using Emgu.CV.Structure;

using TORLATIX.Core;

namespace TORLATIX.LaserScan
{
    /// <summary>
    /// Static-only holder for the frame pipeline, the fitted curves and the scan state; every
    /// member is static, so all callers share one set of results and settings.
    /// </summary>
    public class clsPipeDeform
    {

        #region Public Variables

        /// <summary>
        /// Greyscale frame after the contrast stretch and before median and threshold. It is
        /// replaced on each frame and the previous bitmap is disposed first, so a reference kept
        /// from an earlier frame points to a disposed bitmap.
        /// </summary>
        public static Bitmap bmGrey;
        /// <summary>
        /// Binary frame after the threshold, copied into 24-bit RGB; it is disposed and replaced on
        /// each frame in the same way as bmGrey.
        /// </summary>
        public static Bitmap bmBW;
        /// <summary>
        /// Mean of the two spot offsets from the image centre in pixels, written by the
        /// parallel-laser formulas.
        /// </summary>
        public static float pq1AV;
        /// <summary>
        /// Centre of the first chosen spot in pixels; in the scan-state path it is swapped so that
        /// it holds the spot with the larger X.
        /// </summary>
        public static float mid0X, mid0Y;
        /// <summary>
        /// Centre of the second chosen spot; the scan-state path sets it to 0 when only one spot is
        /// found, and 0 then counts as no second spot.
        /// </summary>
        public static float mid1X, mid1Y;
        /// <summary>
        /// In the curve paths these hold the horizontal pixel gap between the spots and that gap
        /// scaled by 640 over the frame width; the geometric formulas store the raw left and right
        /// centre offsets here instead.
        /// </summary>
        public static float pp1, qq1;

        /// <summary>
        /// Radius with the first spot one pixel lower minus the radius itself; only the geometric
        /// path of the frame method writes it.
        /// </summary>
        public static float deltaRadPerPixel;
        /// <summary>
        /// Difference between the returned radius and the axial distance hix it was built from.
        /// </summary>
        public static float deltaRadH;

        #endregion //Public Variables

        #region Members

        /// <summary>
        /// Null means frames are used without undistortion; LoadDistortionParameters sets it or
        /// clears it.
        /// </summary>
        private static clsCameraCalibratorEmgu m_Calibrator = null;
        /// <summary>
        /// Gates RauschFunctionList; while this is false that method writes nothing.
        /// </summary>
        public static bool m_WriteCSVFiles = false;

        #region Rausch Members
        /// <summary>
        /// Middle curve: the 5-point fit up to m_RauschLimitX_A, line A up to m_RauschLimitX_B, and
        /// line B beyond that.
        /// </summary>
        private static clsFktThrough5Points m_RauschCalulation5P;
        private static clsFktThrough2Points m_RauschCalulation2P_A;
        private static clsFktThrough2Points m_RauschCalulation2P_B;
        /// <summary>
        /// Added to every radius that the curve paths return.
        /// </summary>
        private static double m_RauschCameraCenterOffset;
        private static double m_RauschLimitX_A;
        private static double m_RauschLimitX_B;
        /// <summary>
        /// Selects the single-spot scan-state path in the frame method instead of the two-spot
        /// average.
        /// </summary>
        private static bool m_IsRauschKS135 = false;

        private static int m_RauschKS135ScanState = -1;//-1-->off 0-->wait4Left 1-->wait4Single 2-->wait4Rigth 3-->wait4Leftsingl 4-->wait4Off

        /// <summary>
        /// The left and right curves each switch from their fit to a line at their limit: the left
        /// curve uses its fit at or above the limit, the right curve at or below it.
        /// </summary>
        private static clsFktThrough5Points m_RauschCalulation5PLeft;
        private static clsFktThrough2Points m_RauschCalulation2PLeft;
        private static clsFktThrough5Points m_RauschCalulation5PRight;
        private static clsFktThrough2Points m_RauschCalulation2PRight;
        private static double m_RauschLimitXLeft;
        private static double m_RauschLimitXRight;
        private static int m_BlackBorderLeft;
        private static int m_BlackBorderRight;
        /// <summary>
        /// Scale applied to the border-corrected spot position; it stays 1 until SetGrabberBorders
        /// runs.
        /// </summary>
        private static float m_BlackBorderFactor = 1;

        #endregion //Rausch Members

        #endregion //Members

        #region Methods

        #region Common Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoadDistortionParameters(string XMLFile)
        {
            // A missing file drops any calibrator loaded earlier, so later frames are no longer
            // undistorted.
            if (File.Exists(XMLFile))
            {
                m_Calibrator = new clsCameraCalibratorEmgu();
                m_Calibrator.LoadIntrinsicCameraParametersFromXML(XMLFile);
            }
            else
                m_Calibrator = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetGrabberBorders(int BlackBorderLeft, int BlackBorderRight)
        {
            // Only the left border is subtracted from spot positions later; the right border
            // enters through the factor alone.
            m_BlackBorderLeft = BlackBorderLeft;
            m_BlackBorderRight = BlackBorderRight;

            clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.Msg, clsCore.enmClassTypes.Laser, "Pipe", "SetGrabberBorders", "Left: " + m_BlackBorderLeft.ToString());
            clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.Msg, clsCore.enmClassTypes.Laser, "Pipe", "SetGrabberBorders", "Right: " + m_BlackBorderRight.ToString());
            // Stretches positions by the combined border width over 720: borders of 10 and 26 give
            // 1 + 36/720 = 1.05.
            m_BlackBorderFactor = (float)(1d + ((m_BlackBorderLeft + m_BlackBorderRight) / 720d));
        }
        #endregion //Common Methods

        #region Rausch Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetRauschKS60DMode(double CameraCenterOffset, double[] XValues, double[] YValues, double[] XValuesLeft, double[] XValuesRight, bool isRauschKS135)
        {
            // Every array must have at least five entries because indices up to 4 are read;
            // YValues is shared by the middle, left and right curves.
            m_RauschCameraCenterOffset = CameraCenterOffset;
            m_IsRauschKS135 = isRauschKS135;

            m_RauschLimitX_A = XValues[2];
            m_RauschLimitX_B = XValues[3];

            // 5 points function for 20 to XValues[2] 
            m_RauschCalulation5P = new clsFktThrough5Points();
            m_RauschCalulation5P.gleichungssystem_aufstellen(XValues, YValues);

            // linear function for XValues[2] to XValues[3]
            m_RauschCalulation2P_A = new clsFktThrough2Points();
            m_RauschCalulation2P_A.gleichungssystem_aufstellen(XValues[2], YValues[2], XValues[3], YValues[3]);

            // linear function for XValues[3] to 620
            m_RauschCalulation2P_B = new clsFktThrough2Points();
            m_RauschCalulation2P_B.gleichungssystem_aufstellen(XValues[3], YValues[3], XValues[4], YValues[4]);

            // 5 points function for 20 to XValuesLeft[4] 
            m_RauschLimitXLeft = XValuesLeft[3];
            m_RauschCalulation5PLeft = new clsFktThrough5Points();
            m_RauschCalulation5PLeft.gleichungssystem_aufstellen(XValuesLeft, YValues);
            m_RauschCalulation2PLeft = new clsFktThrough2Points();
            m_RauschCalulation2PLeft.gleichungssystem_aufstellen(XValuesLeft[3], YValues[3], XValuesLeft[4], YValues[4]);

            // 5 points function for XValuesRight[1] to 620 
            m_RauschLimitXRight = XValuesRight[3];
            m_RauschCalulation5PRight = new clsFktThrough5Points();
            m_RauschCalulation5PRight.gleichungssystem_aufstellen(XValuesRight, YValues);
            m_RauschCalulation2PRight = new clsFktThrough2Points();
            m_RauschCalulation2PRight.gleichungssystem_aufstellen(XValuesRight[3], YValues[3], XValuesRight[4], YValues[4]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearRauschKS60DMode()
        {
            // Only the middle fit, line B and the mode flag are reset. With m_RauschCalulation5P
            // null, the two-spot path of the frame method falls back to the geometric formulas;
            // with the flag false, the single-spot path is skipped.
            m_RauschCalulation5P = null;
            m_RauschCalulation2P_B = null;
            m_IsRauschKS135 = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetRauschRadius(double xVal)
        {

            // Example with limits A = 300 and B = 450: x = 200 uses the 5-point fit, 350 uses line
            // A and 500 uses line B.
            if (xVal <= m_RauschLimitX_A)
            {
                return (float)m_RauschCalulation5P.GetValue(xVal);
            }
            else if (xVal > m_RauschLimitX_A && xVal <= m_RauschLimitX_B)
            {
                return (float)m_RauschCalulation2P_A.GetValue(xVal);
            }
            else
            {
                return (float)m_RauschCalulation2P_B.GetValue(xVal);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetRauschRadiusLeft(double xValLeft)
        {
            // The limit value itself goes to the fit. With a limit of 200, x = 200 and 250 use the
            // fit while 199 uses the line.
            if (xValLeft >= m_RauschLimitXLeft)
            {
                return (float)m_RauschCalulation5PLeft.GetValue(xValLeft);
            }
            else
            {
                return (float)m_RauschCalulation2PLeft.GetValue(xValLeft);
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetRauschRadiusRight(double xValRight)
        {
            // With a limit of 900, x = 900 still uses the fit and 901 uses the line through points
            // 3 and 4.
            if (xValRight <= m_RauschLimitXRight)
            {
                return (float)m_RauschCalulation5PRight.GetValue(xValRight);
            }
            else
            {
                return (float)m_RauschCalulation2PRight.GetValue(xValRight);
            }
        }

        #region Calibration and test
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RauschFunctionList(double[] XValues, double[] YValues, double[] XValuesLeft, double[] XValuesRight)
        {
            double hyp;
            StringBuilder csvBuilder = new StringBuilder();

            if (m_WriteCSVFiles)
            {
                //Middle
                csvBuilder.AppendLine(";");
                // 121 samples from 20 to 620 in steps of 5; the leading ";" line heads each file.
                for (int i = 20; i <= 620; i = i + 5)
                {
                    hyp = GetRauschRadius(i);
                    csvBuilder.AppendLine(i.ToString() + "; " + hyp.ToString());
                }
                using (StreamWriter sw = new StreamWriter("C:\\Program Files (x86)\\TORLATIX\\Middle_Score.csv"))
                {
                    sw.Write(csvBuilder.ToString());
                }

                //Left
                csvBuilder.Clear();
                csvBuilder.AppendLine(";");
                // 113 samples from 40 to 600 in steps of 5.
                for (int i = 40; i <= 600; i = i + 5)
                {
                    hyp = GetRauschRadiusLeft(i);
                    csvBuilder.AppendLine(i.ToString() + "; " + hyp.ToString());
                }
                using (StreamWriter sw = new StreamWriter("C:\\Program Files (x86)\\TORLATIX\\Left_Score.csv"))
                {
                    sw.Write(csvBuilder.ToString());
                }

                //Right
                csvBuilder.Clear();
                csvBuilder.AppendLine(";");
                // 113 samples from 680 to 1240 in steps of 5.
                for (int i = 680; i <= 1240; i = i + 5)
                {
                    hyp = GetRauschRadiusRight(i);
                    csvBuilder.AppendLine(i.ToString() + "; " + hyp.ToString());
                }
                using (StreamWriter sw = new StreamWriter("C:\\Program Files (x86)\\TORLATIX\\Right_Score.csv"))
                {
                    sw.Write(csvBuilder.ToString());
                }

                //RawData
                csvBuilder.Clear();
                csvBuilder.AppendLine(";");
                // Raw pairs are read from XValues and YValues by the same index, so YValues must
                // be at least as long as XValues.
                for (int i = 0; i < XValues.Length; i++)
                {
                    csvBuilder.AppendLine(XValues[i].ToString() + "; " + YValues[i].ToString());
                }
                using (StreamWriter sw = new StreamWriter("C:\\Program Files (x86)\\TORLATIX\\Raw_Data.csv"))
                {
                    sw.Write(csvBuilder.ToString());
                }
            }
        }
        #endregion //Calibrations and test
        #region KS135Reduce
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StartRauschScan()
        {
            m_RauschKS135ScanState = 0; // 0-->wait4Left 1-->wait4Single 2-->wait4Rigth 3-->wait4Leftsingl 4-->wait4Off

            // Without this call the state stays -1 and never advances, but frames still produce
            // radii.
            clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.Msg, clsCore.enmClassTypes.Laser, "Pipe", "StartRauschScan", "indicator Reset " + m_RauschKS135ScanState.ToString());
            clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.Msg, clsCore.enmClassTypes.Laser, "Pipe", "StartRauschScan", "===================");
        }
        #endregion //KS135Reduce

        #endregion //Rausch Methods
        #region common

        /// <summary>
        /// Callers must treat 0 as no measurement. rects always comes back from the region search,
        /// unless the scan-state path replaces it with an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float GetParallelLaserRadiusMM(Bitmap bmpRGB, float contrast, int median, int threshhold, float fovDEG, float s, float z, out List<Rectangle> rects, bool sortRects, int minSpotSize, int maxSpotSize, int maxRegions, Rectangle searchRegion, bool verticalLasers, float missLeft, float missRight)
        {
            float CalculatedRad, CalculatedRadMinus1, tmp;
            // Each Emgu operation below returns a new image; the using-then-reassign pattern
            // disposes the old image as the new one replaces it.
            Image<Bgr, byte> ibgr = new Image<Bgr, byte>(bmpRGB);

            if (m_Calibrator != null)
                using (Image<Bgr, byte> distorted = ibgr) ibgr = m_Calibrator.UndistortImg(distorted);

            Image<Gray, byte> imgg = ibgr.Convert<Gray, byte>();
            // Stretches contrast around grey level 50: a pixel of 100 with contrast 2 becomes (100
            // - 50) * 2 + 50 = 150, while 50 itself stays fixed.
            using (Image<Gray, byte> grey = imgg, shifted = grey - 50, scaled = shifted * contrast) imgg = scaled + 50;
            if (bmGrey != null)
                bmGrey.Dispose();
            // Snapshot taken before median and threshold, so bmGrey shows the stretched grey
            // image.
            bmGrey = (Bitmap)imgg.Bitmap.Clone();
            // A median of 0 skips smoothing; any other value is passed on as the filter size.
            if (median != 0)
                using (Image<Gray, byte> unsmoothed = imgg) imgg = unsmoothed.SmoothMedian(median);
            // Pixels above threshhold become 255 and the rest become 0, leaving the laser spots
            // white.
            using (Image<Gray, byte> unthresholded = imgg) imgg = unthresholded.ThresholdBinary(new Gray(threshhold), new Gray(255));
            if (bmBW != null)
                bmBW.Dispose();
            bmBW = imgg.Bitmap.Clone(new Rectangle(0, 0, imgg.Bitmap.Width, imgg.Bitmap.Height), PixelFormat.Format24bppRgb);

            clsBMP dat = new clsBMP(imgg.Bitmap);

            ibgr.Dispose();
            imgg.Dispose();

            // The region search runs on the thresholded frame inside searchRegion with the given
            // size and count limits; the same list is returned to the caller through rects.
            rects = dat.FindWhiteRegions((uint)minSpotSize, (uint)maxSpotSize, (uint)maxRegions, sortRects, searchRegion);

            //=======================New implementation for left and the right measurment==============
            if (m_IsRauschKS135)
            {
                // Reset so that a frame without usable spots leaves the X centres at 0; the Y
                // centres keep their last values.
                mid0X = mid1X = 0;
                int midX = dat.width / 2;
                // Only 1 to 9 regions are evaluated; 0 regions, or 10 and more, fall through to
                // the final return 0.
                if (rects != null && rects.Count < 10 && rects.Count >= 1)
                {
                    int lineIndex;
                    // The last two regions are used, and after the swap mid0 holds the one with
                    // the larger X.
                    if (rects.Count >= 2)
                    {
                        lineIndex = rects.Count - 2;
                        mid0X = rects[lineIndex].X + (rects[lineIndex].Width * 0.5f);
                        mid0Y = rects[lineIndex].Y + (rects[lineIndex].Height * 0.5f);
                        mid1X = rects[lineIndex + 1].X + (rects[lineIndex + 1].Width * 0.5f);
                        mid1Y = rects[lineIndex + 1].Y + (rects[lineIndex + 1].Height * 0.5f);
                        if (mid1X > mid0X)
                        {
                            tmp = mid0X;
                            mid0X = mid1X;
                            mid1X = tmp;

                            tmp = mid0Y;
                            mid0Y = mid1Y;
                            mid1Y = tmp;
                        }
                    }
                    else
                    {
                        // With one region, mid1X = 0 marks the missing second spot for the
                        // classification below.
                        lineIndex = rects.Count - 1;
                        mid0X = rects[lineIndex].X + (rects[lineIndex].Width * 0.5f);
                        mid0Y = rects[lineIndex].Y + (rects[lineIndex].Height * 0.5f);
                        mid1X = 0;
                    }

                    // 0 means nothing usable, 1 means spots only right of midX, 2 means one spot
                    // on each side. Example with width 640 and midX 320: centres 450 and 200 give
                    // 2, 450 alone gives 1, 200 alone gives 0. A centre exactly on midX matches no
                    // branch and leaves 0.
                    int laserPosition = 0;
                    if (mid0X == 0 && mid1X == 0) // no laser
                        laserPosition = 0;
                    else if (mid0X > midX && mid1X == 0) //one laser on the rigth side
                        laserPosition = 1;
                    else if (mid0X > midX && mid1X > midX) //two laser on the rigth side
                        laserPosition = 1;
                    else if (mid0X > midX && mid1X < midX) //one laser on the left and one laser on the right side (valid range for scan) 
                        laserPosition = 2;
                    else if (mid0X < midX && mid1X < midX) //two laser on the left side
                        laserPosition = 0;
                    else if (mid0X < midX && mid1X == 0) //one laser on the left side
                        laserPosition = 0;

                    // Frames with spots only left of centre return 0 before the state machine,
                    // leaving the state and rects untouched.
                    if (laserPosition == 0)
                        return 0;

                    // Sequence after StartRauschScan: state 0 waits for a both-sides frame, 1 for
                    // a right-only frame, 2 for both-sides again, 3 for right-only, and 4 for
                    // both-sides, which switches the machine off. Frames that cause no transition
                    // still reach the radius calculation, except right-only frames in state 2.
                    switch (m_RauschKS135ScanState)
                    {
                        case -1: //Off, wait for MakeMark Command
                            break;
                        case 0: //Wait for left only
                            if (laserPosition == 2)
                            {
                                m_RauschKS135ScanState = 1;
                                clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.Msg, clsCore.enmClassTypes.Laser, "Pipe", "GetRauschScanRadiusMMReduce", "indicator 0 -->" + m_RauschKS135ScanState.ToString());
                                clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.Msg, clsCore.enmClassTypes.Laser, "Pipe", "GetRauschScanRadiusMMReduce", "===================");
                            }
                            break;
                        case 1: //Wait for single
                            if (laserPosition == 1)
                            {
                                m_RauschKS135ScanState = 2;
                                clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.Msg, clsCore.enmClassTypes.Laser, "Pipe", "GetRauschScanRadiusMMReduce", "indicator 1 -->" + m_RauschKS135ScanState.ToString());
                                clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.Msg, clsCore.enmClassTypes.Laser, "Pipe", "GetRauschScanRadiusMMReduce", "===================");
                            }
                            break;
                        case 2: //Wait for Right
                            if (laserPosition == 1)
                            {
                                // Right-only frames in state 2 are suppressed: the caller gets 0
                                // and an empty region list.
                                rects = new List<Rectangle>(); //clear reactangle list
                                return 0;
                            }
                            if (laserPosition == 2)
                            {
                                m_RauschKS135ScanState = 3;
                                clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.Msg, clsCore.enmClassTypes.Laser, "Pipe", "GetRauschScanRadiusMMReduce", "indicator 2 -->" + m_RauschKS135ScanState.ToString());
                                clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.Msg, clsCore.enmClassTypes.Laser, "Pipe", "GetRauschScanRadiusMMReduce", "===================");
                            }
                            break;
                        case 3: //Wait for Rigth only
                            if (laserPosition == 1)
                            {
                                m_RauschKS135ScanState = 4;
                                clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.Msg, clsCore.enmClassTypes.Laser, "Pipe", "GetRauschScanRadiusMMReduce", "indicator 3 -->" + m_RauschKS135ScanState.ToString());
                                clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.Msg, clsCore.enmClassTypes.Laser, "Pipe", "GetRauschScanRadiusMMReduce", "===================");
                            }
                            break;
                        case 4: //Wait for Off
                            if (laserPosition == 2)
                            {
                                m_RauschKS135ScanState = -1;
                                clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.Msg, clsCore.enmClassTypes.Laser, "Pipe", "GetRauschScanRadiusMMReduce", "indicator 4 -->" + m_RauschKS135ScanState.ToString());
                                clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.Msg, clsCore.enmClassTypes.Laser, "Pipe", "GetRauschScanRadiusMMReduce", "===================");

                                // The frame that ends the sequence is also suppressed, and the
                                // state returns to -1 so that later frames pass straight to the
                                // radius.
                                rects = new List<Rectangle>(); //clear reactangle list
                                return 0;
                            }
                            break;

                    }

                    {
                        // Only the spot with the larger X is measured, on the right curve; if the
                        // right fit is null the method ends with 0. Example: width 640, left
                        // border 10, factor 1.05 and mid0X 450 give (450 - 10) * 2 * 1 * 1.05 =
                        // 924 as curve input.
                        if (m_RauschCalulation5PRight != null) //Calculation done in pixels
                        {
                            pp1 = Math.Abs(mid1X - mid0X);
                            // The gap is scaled by 640 over the frame width: at width 1280, a gap
                            // of 200 pixels becomes 100.
                            qq1 = pp1 * (640f / dat.width);
                            CalculatedRad = GetRauschRadiusRight((mid0X - m_BlackBorderLeft) * 2 * (640f / dat.width) * m_BlackBorderFactor); // Fix Grabber
                            CalculatedRad = (float)(CalculatedRad + m_RauschCameraCenterOffset);
                            return CalculatedRad;
                        }
                    }
                }
            }
            else if (rects != null && rects.Count >= 2)
            {
                // Two-spot path; it needs at least two regions, otherwise the method returns 0.
                int lineIndex = rects.Count - 2;
                mid0X = rects[lineIndex].X + (rects[lineIndex].Width * 0.5f);
                mid0Y = rects[lineIndex].Y + (rects[lineIndex].Height * 0.5f);
                mid1X = rects[lineIndex + 1].X + (rects[lineIndex + 1].Width * 0.5f);
                mid1Y = rects[lineIndex + 1].Y + (rects[lineIndex + 1].Height * 0.5f);

                if (m_RauschCalulation5P != null) //Calculation done in pixels
                {
                    pp1 = Math.Abs(mid1X - mid0X);
                    qq1 = pp1 * (640f / dat.width);

                    // The spot with the larger X always goes to the right curve and the other to
                    // the left curve, whatever their order in rects.
                    if (mid0X > mid1X)
                    {
                        CalculatedRad = GetRauschRadiusRight((mid0X - m_BlackBorderLeft) * 2 * (640f / dat.width) * m_BlackBorderFactor);
                        CalculatedRad += GetRauschRadiusLeft((mid1X - m_BlackBorderLeft) * 2 * (640f / dat.width) * m_BlackBorderFactor);
                    }
                    else
                    {
                        CalculatedRad = GetRauschRadiusRight((mid1X - m_BlackBorderLeft) * 2 * (640f / dat.width) * m_BlackBorderFactor);
                        CalculatedRad += GetRauschRadiusLeft((mid0X - m_BlackBorderLeft) * 2 * (640f / dat.width) * m_BlackBorderFactor);
                    }
                    // Averages the two curve values and adds the offset: values 80 and 84 with
                    // offset 5 give 82 + 5 = 87.
                    CalculatedRad = (float)(CalculatedRad / 2 + m_RauschCameraCenterOffset);
                    return CalculatedRad;
                }
                //=======================End of new implementation for left and the right measurment==============
                else
                {
                    // Vertical lasers are measured along Y against the frame height, otherwise
                    // along X against the width.
                    if (verticalLasers)
                    {
                        // Both miss angles at zero select the plain formula; any nonzero one
                        // selects the angled overload.
                        if (missLeft == 0 && missRight == 0)
                        {
                            CalculatedRad = GetParallelLaserRadiusMM(dat.height, mid0Y, mid1Y, fovDEG, s, z);
                            CalculatedRadMinus1 = GetParallelLaserRadiusMM(dat.height, mid0Y - 1, mid1Y, fovDEG, s, z);
                        }
                        else
                        {
                            CalculatedRad = GetParallelLaserRadiusMM(dat.height, mid0Y, mid1Y, fovDEG, s, z, missLeft, missRight);
                            CalculatedRadMinus1 = GetParallelLaserRadiusMM(dat.height, mid0Y - 1, mid1Y, fovDEG, s, z, missLeft, missRight);
                        }
                    }
                    else
                    {
                        if (missLeft == 0 && missRight == 0)
                        {
                            CalculatedRad = GetParallelLaserRadiusMM(dat.width, mid0X, mid1X, fovDEG, s, z);
                            CalculatedRadMinus1 = GetParallelLaserRadiusMM(dat.width, mid0X - 1, mid1X, fovDEG, s, z);
                        }
                        else
                        {
                            CalculatedRad = GetParallelLaserRadiusMM(dat.width, mid0X, mid1X, fovDEG, s, z, missLeft, missRight);
                            CalculatedRadMinus1 = GetParallelLaserRadiusMM(dat.width, mid0X - 1, mid1X, fovDEG, s, z, missLeft, missRight);
                        }
                    }
                    // Sensitivity per pixel: the radius with the first spot one pixel lower minus
                    // the radius itself.
                    deltaRadPerPixel = CalculatedRadMinus1 - CalculatedRad;
                    return CalculatedRad;
                }
            }
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetParallelLaserRadiusMM(float picHW, float m0, float m1, float fovDEG, float s, float z)
        {
            // Spots on the same side of centre, or both exactly on it, give 0; the formula needs
            // one spot on each side.
            float picCenter = picHW * 0.5f;

            if (Math.Sign(picCenter - m0) == Math.Sign(picCenter - m1))
                return 0;
            else
            {
                float picFoW2 = fovDEG * 0.5f;
                float pp1 = Math.Abs(picCenter - m0);
                float pAB = picCenter;
                float qq1 = Math.Abs(picCenter - m1);
                float qAB = picCenter;

                // The raw offsets go to the static fields, then both sides use their mean, so lX
                // equals lY and lXi equals lYi.
                pq1AV = (pp1 + qq1) * 0.5f;
                clsPipeDeform.pp1 = pp1;
                clsPipeDeform.qq1 = qq1;

                pp1 = pq1AV;
                qq1 = pq1AV;
                // Example: picHW 640, m0 160 and m1 480 give offsets of 160 each and px 0.5. s =
                // 100 gives lX = 100. fov 90 gives tan 45° = 1 and lXi = 100. z = 10 gives hix
                // 110, a radius of sqrt(110² + 50²) ≈ 120.8 and deltaRadH ≈ 10.8.
                float px = pp1 / pAB;
                float qx = qq1 / qAB;
                float sHalf = s * 0.5f;
                float lX = sHalf / px;
                float lY = sHalf / qx;
                // 0.0174… is π/180, which turns half the field of view from degrees into radians.
                float lXi = (float)(lX / Math.Tan(0.017453292519943295 * picFoW2));
                float lYi = (float)(lY / Math.Tan(0.017453292519943295 * picFoW2));
                float hix = (lXi + lYi) * 0.5f + z;
                // The radius is the hypotenuse of the axial distance hix and half the laser
                // spacing.
                float lYY = (float)Math.Sqrt(hix * hix + sHalf * sHalf);
                deltaRadH = lYY - hix;
                return lYY;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float GetParallelLaserRadiusMM(float picHW, float m0, float m1, float fovDEG, float s, float z, float missLeft, float missRight)
        {
            // thetaOUT and thetaMiss are reused as results: thetaOUT ends as the left-side
            // distance and thetaMiss as the right-side distance.
            float thetaOUT, thetaRight, a, b, e, yL, x2L, x3L;
            float sHalf = s * 0.5f;

            float thetaMiss = (float)((fovDEG / 2) * (Math.PI / 180));    //From middle to the point of pass the ray (1)
            float picCenter = picHW * 0.5f;
            a = Math.Abs(picCenter - m0);
            // Normalised offset, 0 at the centre and 1 at the frame edge: 160 pixels from the
            // centre of a 640-pixel frame gives 0.5.
            float x1H = a / picCenter;

            // Miss angles below 0.001 degrees in magnitude count as zero and use the straight
            // formula.
            if (Math.Abs(missLeft) >= 0.001)
            {
                e = (float)((90 - missLeft) * (Math.PI / 180));
                //A--B--C--D
                yL = (float)Math.Atan(x1H * Math.Tan(thetaMiss));
                thetaOUT = (float)(Math.PI / 2 - yL);
                x2L = (float)(Math.Tan(thetaOUT) / Math.Tan(e));
                x3L = sHalf / (x2L + 1);
                thetaOUT = (float)(x3L / Math.Tan(yL));
            }
            else
            {
                // Same as the plain overload per side, but each side keeps its own offset instead
                // of the mean: x1H 0.5, s 100 and fov 90 give 50 / 0.5 = 100, then 100 / tan 45° =
                // 100.
                x3L = sHalf / x1H;
                thetaOUT = (float)(x3L / Math.Tan(thetaMiss));
            }
            b = Math.Abs(picCenter - m1);
            float x2H = b / picCenter;

            // thetaMiss still holds the half field-of-view angle here and is overwritten with the
            // right-side distance only after this use, so the left and right blocks must stay in
            // this order.
            if (Math.Abs(missRight) >= 0.001)
            {
                e = (float)((90 - missRight) * (Math.PI / 180));
                //A--B--C--D
                yL = (float)Math.Atan(x2H * Math.Tan(thetaMiss));
                thetaRight = (float)(Math.PI / 2 - yL);
                x2L = (float)(Math.Tan(thetaRight) / Math.Tan(e));
                x3L = sHalf / (x2L + 1);
                thetaMiss = (float)(x3L / Math.Tan(yL));
            }
            else
            {
                x3L = sHalf / x2H;
                thetaMiss = (float)(x3L / Math.Tan(thetaMiss));
            }

            // Averages the two side distances and adds z: with both at 100 and z = 10, hix is 110
            // and the result matches the plain overload's 120.8.
            float hix = (thetaOUT + thetaMiss) * 0.5f + z;
            float hypot = (float)Math.Sqrt(hix * hix + sHalf * sHalf);
            deltaRadH = hypot - hix;
            return hypot;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float GetParallelLaserCenterOffsetMM(float picHW, float m0, float m1, float fovDEG, float s, float r)
        {
            // Uses the same triangle as the plain radius formula, solved for the offset instead:
            // the given radius r fixes the axial distance sqrt(r² - (s/2)²), and the mean spot
            // distance is subtracted from it.
            float picCenter = picHW * 0.5f;

            if (Math.Sign(picCenter - m0) == Math.Sign(picCenter - m1))
                return 0;
            else
            {
                float picFoW2 = fovDEG * 0.5f;
                float pp1 = Math.Abs(picCenter - m0);
                float pAB = picCenter;
                float qq1 = Math.Abs(picCenter - m1);
                float qAB = picCenter;

                pq1AV = (pp1 + qq1) * 0.5f;
                clsPipeDeform.pp1 = pp1;
                clsPipeDeform.qq1 = qq1;

                pp1 = pq1AV;
                qq1 = pq1AV;
                float px = pp1 / pAB;
                float qx = qq1 / qAB;
                float sHalf = s * 0.5f;
                float lX = sHalf / px;
                float lY = sHalf / qx;
                float lXi = (float)(lX / Math.Tan(0.017453292519943295 * picFoW2));
                float lYi = (float)(lY / Math.Tan(0.017453292519943295 * picFoW2));

                // Continuing the radius example: r 120.83 and s 100 give lZZ ≈ 110, and
                // subtracting 100 returns 10, the z that produced that radius. An r below s/2
                // makes Math.Sqrt return NaN.
                float lZZ = (float)Math.Sqrt(r * r - sHalf * sHalf);
                float lYY = lZZ - ((lXi + lYi) * 0.5f);
                return lYY;
            }
        }

        #endregion //common
        #endregion //Methods

    } //CLASS

    /// <summary>
    /// Straight line through two points: gleichungssystem_aufstellen stores slope and intercept,
    /// and GetValue evaluates m * x + b. Before setup both fields are 0, so GetValue returns 0.
    /// </summary>
    internal class clsFktThrough2Points
    {

        #region Members
        private double m;
        private double b;
        #endregion //Members

        #region Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gleichungssystem_aufstellen(double x1, double y1, double x2, double y2)
        {
            // Example with (100, 5) and (200, 7): m = 0.02 and b = 7 - 4 = 3, so GetValue(150) =
            // 6. Equal x values divide by zero, which in double arithmetic gives infinity or NaN
            // rather than an exception.
            this.m = (y2 - y1) / (x2 - x1);
            this.b = y2 - this.m * x2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetValue(double x)
        {
            return (this.m * x) + this.b;
        }
        #endregion //Methods

    } //CLASS
}
