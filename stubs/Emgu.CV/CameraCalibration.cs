// Stand-in for Emgu CV 2.x (Emgu.CV.dll), not served by any registry: only the members that
// clsCameraCalibratorEmgu calls, handing the work on to OpenCvSharp.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using OpenCvSharp;
using Size = System.Drawing.Size;

namespace Emgu.CV
{
    public static class CameraCalibration
    {
        /// <summary>The inner corners of the chessboard, or <c>null</c> when the pattern is not found.</summary>
        public static PointF[] FindChessboardCorners(Image<Gray, byte> image, Size patternSize, CALIB_CB_TYPE flags)
        {
            Point2f[] corners;
            if (!Cv2.FindChessboardCorners(image.m_mat, new OpenCvSharp.Size(patternSize.Width, patternSize.Height), out corners, (ChessboardFlags)flags))
                return null;
            return corners.Select(p => new PointF(p.X, p.Y)).ToArray();
        }

        public static void DrawChessboardCorners(Image<Gray, byte> image, Size patternSize, PointF[] corners)
        {
            Cv2.DrawChessboardCorners(image.m_mat, new OpenCvSharp.Size(patternSize.Width, patternSize.Height), corners.Select(p => new Point2f(p.X, p.Y)), true);
        }

        public static double CalibrateCamera(MCvPoint3D32f[][] objectPoints, PointF[][] imagePoints, Size imageSize, IntrinsicCameraParameters intrinsicParam, CALIB_TYPE flags, out ExtrinsicCameraParameters[] extrinsicParams)
        {
            double[,] cameraMatrix = intrinsicParam.IntrinsicMatrix.Data;
            double[] distCoeffs = new double[5];
            Vec3d[] rvecs, tvecs;
            double error = Cv2.CalibrateCamera(
                objectPoints.Select(v => v.Select(p => new Point3f(p.x, p.y, p.z))),
                imagePoints.Select(v => v.Select(p => new Point2f(p.X, p.Y))),
                new OpenCvSharp.Size(imageSize.Width, imageSize.Height), cameraMatrix, distCoeffs, out rvecs, out tvecs, (CalibrationFlags)flags);
            for (int i = 0; i < distCoeffs.Length; i++) intrinsicParam.DistortionCoeffs.Data[i, 0] = distCoeffs[i];
            // The rotation and translation vectors from OpenCV are dropped, so each element is an
            // empty object, whereas Emgu CV fills one object per view with that view's pose.
            extrinsicParams = rvecs.Select(r => new ExtrinsicCameraParameters()).ToArray();
            return error;
        }
    }

    /// <summary>Camera matrix and distortion coefficients; survives an <c>XmlSerializer</c> round trip.</summary>
    public class IntrinsicCameraParameters
    {
        public Matrix<double> IntrinsicMatrix { get; set; }

        public Matrix<double> DistortionCoeffs { get; set; }

        public IntrinsicCameraParameters()
        {
            IntrinsicMatrix = new Matrix<double>(3, 3);
            DistortionCoeffs = new Matrix<double>(5, 1);
        }

        public void InitUndistortMap(int width, int height, out Matrix<float> mapx, out Matrix<float> mapy)
        {
            using (Mat k = IntrinsicMatrix.ToMat())
            using (Mat d = DistortionCoeffs.ToMat())
            using (Mat mx = new Mat())
            using (Mat my = new Mat())
            {
                Cv2.InitUndistortRectifyMap(k, d, new Mat(), k, new OpenCvSharp.Size(width, height), MatType.CV_32FC1, mx, my);
                mapx = Matrix<float>.FromMat(mx);
                mapy = Matrix<float>.FromMat(my);
            }
        }
    }

    public class ExtrinsicCameraParameters
    {
    }

    /// <summary>A matrix of <typeparamref name="T"/>; serialised as its rows, columns and values.</summary>
    public class Matrix<T> where T : unmanaged
    {
        private Mat m_mat;

        [XmlIgnore]
        public T[,] Data { get; private set; }

        public int Rows
        {
            get { return Data.GetLength(0); }
            set { Data = new T[value, Cols]; }
        }

        public int Cols
        {
            get { return Data.GetLength(1); }
            set { Data = new T[Rows, value]; }
        }

        public T[] Values
        {
            get { return Data.Cast<T>().ToArray(); }
            set { Buffer.BlockCopy(value, 0, Data, 0, Buffer.ByteLength(value)); }
        }

        public Matrix()
        {
            Data = new T[0, 0];
        }

        public Matrix(int rows, int cols)
        {
            Data = new T[rows, cols];
        }

        public T this[int row, int col]
        {
            get { return Data[row, col]; }
            set { Data[row, col] = value; }
        }

        /// <summary>A native cv::Mat holding the values, for <see cref="CvInvoke"/>.</summary>
        public IntPtr Ptr
        {
            get
            {
                if (m_mat == null) m_mat = ToMat();
                return CvInvoke.Register(m_mat);
            }
        }

        internal Mat ToMat()
        {
            Mat mat = new Mat(Rows, Cols, typeof(T) == typeof(float) ? MatType.CV_32FC1 : MatType.CV_64FC1);
            mat.SetArray(Values);
            return mat;
        }

        internal static Matrix<T> FromMat(Mat mat)
        {
            Matrix<T> m = new Matrix<T>(mat.Rows, mat.Cols);
            T[] values;
            mat.GetArray(out values);
            m.Values = values;
            return m;
        }
    }

    public static class CvInvoke
    {
        private static readonly Dictionary<IntPtr, Mat> m_mats = new Dictionary<IntPtr, Mat>();

        /// <summary>Notes the Mat behind a pointer handed out by <c>Ptr</c> until a call here takes it.</summary>
        internal static IntPtr Register(Mat mat)
        {
            lock (m_mats) m_mats[mat.CvPtr] = mat;
            return mat.CvPtr;
        }

        private static Mat Take(IntPtr ptr)
        {
            lock (m_mats)
            {
                Mat mat = m_mats[ptr];
                m_mats.Remove(ptr);
                return mat;
            }
        }

        /// <summary>Remaps the image behind <paramref name="src"/> into the one behind <paramref name="dst"/>.</summary>
        public static void cvRemap(IntPtr src, IntPtr dst, IntPtr mapx, IntPtr mapy, int flags, MCvScalar fillval)
        {
            // Only a pointer handed out by Ptr since its last use here is accepted, because Take
            // removes it and another one throws KeyNotFoundException, which Emgu CV does not
            // require. Only the low three flag bits are passed on, as the interpolation mode. The
            // border is always constant and filled from v0 alone, whereas Emgu CV's MCvScalar
            // carries v0 to v3.
            Cv2.Remap(Take(src), Take(dst), Take(mapx), Take(mapy), (InterpolationFlags)(flags & 7), BorderTypes.Constant, new Scalar(fillval.v0));
        }
    }
}

namespace Emgu.CV.Structure
{
    public struct MCvPoint3D32f
    {
        public float x;
        public float y;
        public float z;
    }

    /// <summary>
    /// Holds only epsilon, whereas Emgu CV's MCvTermCriteria also carries an iteration limit and a
    /// criteria type.
    /// </summary>
    public struct MCvTermCriteria
    {
        public double epsilon;

        public MCvTermCriteria(double eps)
        {
            epsilon = eps;
        }

        internal TermCriteria ToTermCriteria()
        {
            return new TermCriteria(CriteriaTypes.Eps, 0, epsilon);
        }
    }

    public struct MCvScalar
    {
        public double v0;

        public MCvScalar(double v0)
        {
            this.v0 = v0;
        }
    }
}

namespace Emgu.CV.CvEnum
{
    public enum CALIB_CB_TYPE
    {
        DEFAULT = 3
    }

    public enum CALIB_TYPE
    {
        DEFAULT = 0
    }
}
