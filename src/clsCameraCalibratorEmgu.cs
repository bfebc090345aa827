/*
 * Calibrates a camera from a folder of chessboard photos with Emgu CV, then uses the resulting
 * intrinsic parameters to undistort images and to report the principal point and field of view.
 * Calibrate and Calibrate2 both find and refine board corners in each image, pair each full
 * detection with a grid of board coordinates, run CalibrateCamera and write the intrinsics to XML
 * through toXML. Calibrate also keeps the parameters on the instance and shows results in two
 * picture boxes, while Calibrate2 only writes the file. UndistortImg needs intrinsics from
 * Calibrate or LoadIntrinsicCameraParametersFromXML, and it caches remap tables that both of those
 * clear.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

public class clsCameraCalibratorEmgu
{
	/// <summary>
	/// Set by the path constructor, or by Calibrate to the XML file it wrote; stays null after the
	/// parameterless constructor until then.
	/// </summary>
	private FileInfo m_calibFile;

	/// <summary>
	/// Intrinsic matrix and distortion; null until Calibrate succeeds or a file is loaded, and
	/// while it is null the accessors return -1 and UndistortImg returns null.
	/// </summary>
	private IntrinsicCameraParameters m_intrParam;

	/// <summary>
	/// Source x coordinate for every destination pixel, built lazily by UndistortImg for one image
	/// size; setting it to null forces a rebuild of both maps.
	/// </summary>
	private Matrix<float> m_mapx;

	private Matrix<float> m_mapy;

	/// <summary>
	/// Only Calibrate sets this; loading parameters from XML leaves it unchanged.
	/// </summary>
	private bool m_isCalibrated;

	public FileInfo CalibFile
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return m_calibFile;
		}
	}

	public bool IsCalibrated
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return m_isCalibrated;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public float CenterX()
	{
		if (m_intrParam != null)
		{
			// Element (0,2) of the intrinsic matrix is the principal point x in pixels, and (1,2)
			// below is its y.
			return (float)m_intrParam.IntrinsicMatrix.Data[0, 2];
		}
		return -1f;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public float CenterY()
	{
		if (m_intrParam != null)
		{
			return (float)m_intrParam.IntrinsicMatrix.Data[1, 2];
		}
		return -1f;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public float FOVY()
	{
		if (m_intrParam != null)
		{
			double focalLength = m_intrParam.IntrinsicMatrix[1, 1];
			double center = m_intrParam.IntrinsicMatrix[1, 2];
			// Half the view spans center pixels at focal-length distance, so the angle is twice
			// the arctangent, converted from radians to degrees; center 240 with focal length 240
			// gives 2 × 45 = 90 degrees.
			return (float)(2.0 * Math.Atan(center / focalLength) * 57.29577951308232);
		}
		return -1f;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public float FOVX()
	{
		if (m_intrParam != null)
		{
			double focalLength = m_intrParam.IntrinsicMatrix[0, 0];
			double center = m_intrParam.IntrinsicMatrix[0, 2];
			// Same formula on the x row: center 320 with focal length 554 gives about 2 × 30 = 60
			// degrees.
			return (float)(2.0 * Math.Atan(center / focalLength) * 57.29577951308232);
		}
		return -1f;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public clsCameraCalibratorEmgu(string calibFile)
	{
		m_calibFile = new FileInfo(calibFile);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public clsCameraCalibratorEmgu()
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool Calibrate(string imgFolder, PictureBox picOriginal, PictureBox picUndistorted, int chessBoardX, int chessBoardY)
	{
		try
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(imgFolder);
			// Files are chosen by a pattern from the string table, and a second pattern is tried
			// only if the first finds nothing.
			FileInfo[] files = directoryInfo.GetFiles(CipherHelpers.StringTable.GetString(0));
			if (files.Length == 0)
			{
				files = directoryInfo.GetFiles(CipherHelpers.StringTable.GetString(14));
			}
			if (files.Length == 0)
			{
				return false;
			}
			IntrinsicCameraParameters intrinsicCameraParameters = null;
			ExtrinsicCameraParameters[] outExtrs;
			Image<Bgr, byte> image = null;
			int viewCount = 0;
			// A view counts only if all corners are found, so a 9 by 6 board must yield exactly
			// 54.
			int cornerCount = chessBoardX * chessBoardY;
			Size patternSize = new Size(chessBoardX, chessBoardY);
			Size imageSize = default(Size);
			// Sized for every file; only the first viewCount slots are filled, in the order of
			// successful views.
			PointF[][] imagePoints = new PointF[files.Length][];
			MCvPoint3D32f[][] objectPoints = new MCvPoint3D32f[files.Length][];
			PointF[] corners;
			for (int i = 0; i < files.Length; i++)
			{
				// Disposes the previous image so only the last loaded one stays alive; it is shown
				// again after calibration.
				if (image != null) image.Dispose();
				image = new Image<Bgr, byte>(files[i].FullName);
				using Image<Gray, byte> grayImage = image.Convert<Gray, byte>();
				imageSize = new Size(image.Width, image.Height);
				corners = CameraCalibration.FindChessboardCorners(grayImage, patternSize, CALIB_CB_TYPE.DEFAULT);
				if (corners != null)
				{
					// Refines the corners to sub-pixel accuracy in a 10 by 10 half-window with no
					// dead zone, stopping at epsilon 0.05.
					grayImage.FindCornerSubPix(new PointF[1][] { corners }, new Size(10, 10), new Size(-1, -1), new MCvTermCriteria(0.05));
					CameraCalibration.DrawChessboardCorners(grayImage, patternSize, corners);
					// The bitmap is cloned because grayImage is disposed at the end of this
					// iteration.
					picOriginal.Image = (Bitmap)grayImage.Bitmap.Clone();
					picOriginal.SizeMode = PictureBoxSizeMode.Zoom;
					picOriginal.Refresh();
					if (corners.Length == cornerCount)
					{
						// Board coordinates are in square units with z left at zero, so on a
						// 9-wide board corner 10 gets x = 10 / 9 = 1 and y = 10 % 9 = 1.
						objectPoints[viewCount] = new MCvPoint3D32f[cornerCount];
						for (int j = 0; j < cornerCount; j++)
						{
							imagePoints[viewCount] = corners;
							objectPoints[viewCount][j].x = j / chessBoardX;
							objectPoints[viewCount][j].y = j % chessBoardX;
						}
						viewCount++;
						Console.WriteLine(CipherHelpers.StringTable.GetString(28), corners.Length, files.Length - viewCount);
					}
				}
			}
			if (viewCount == 0)
			{
				return false;
			}
			// Copies the filled prefix into arrays of exact length, since CalibrateCamera takes
			// one entry per view.
			PointF[][] viewImagePoints = new PointF[viewCount][];
			MCvPoint3D32f[][] viewObjectPoints = new MCvPoint3D32f[viewCount][];
			intrinsicCameraParameters = new IntrinsicCameraParameters();
			outExtrs = new ExtrinsicCameraParameters[viewCount];
			for (int k = 0; k < viewCount; k++)
			{
				viewImagePoints[k] = imagePoints[k];
				viewObjectPoints[k] = objectPoints[k];
				outExtrs[k] = new ExtrinsicCameraParameters();
			}
			CameraCalibration.CalibrateCamera(viewObjectPoints, viewImagePoints, imageSize, intrinsicCameraParameters, CALIB_TYPE.DEFAULT, out outExtrs);
			// The output path joins the folder path, the folder name and two string-table pieces.
			string xmlFile = string.Concat(new object[] { directoryInfo, CipherHelpers.StringTable.GetString(106), directoryInfo.Name, CipherHelpers.StringTable.GetString(142) });
			toXML(intrinsicCameraParameters, xmlFile);
			m_intrParam = intrinsicCameraParameters;
			// Clearing the x map makes the next UndistortImg rebuild both maps for the new
			// parameters.
			m_mapx = null;
			m_calibFile = new FileInfo(xmlFile);
			m_isCalibrated = true;
			// The last file is undistorted as a preview, which works only because m_intrParam was
			// set just above.
			Image<Bgr, byte> lastImage = new Image<Bgr, byte>(files[files.Length - 1].FullName);
			Image<Bgr, byte> undistortedImage = UndistortImg(lastImage);
			lastImage.Dispose();
			picOriginal.Image = image.Bitmap;
			picOriginal.SizeMode = PictureBoxSizeMode.Zoom;
			picOriginal.Refresh();
			picUndistorted.Image = undistortedImage.Bitmap;
			picUndistorted.SizeMode = PictureBoxSizeMode.Zoom;
			picUndistorted.Refresh();
		}
		catch (Exception ex)
		{
			// Any failure, such as an unreadable image or a calibration error, is shown in a
			// message box and reported as false.
			MessageBox.Show(ex.ToString());
			return false;
		}
		return true;
	}

	/// <summary>
	/// Runs the same detection and calibration as Calibrate with no display and writes to the given
	/// XML path, leaving this instance's parameters, maps and flags untouched.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool Calibrate2(string imgFolder, int chessBoardX, int chessBoardY, string xmlPath)
	{
		try
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(imgFolder);
			FileInfo[] files = directoryInfo.GetFiles(CipherHelpers.StringTable.GetString(0));
			if (files.Length == 0)
			{
				files = directoryInfo.GetFiles(CipherHelpers.StringTable.GetString(14));
			}
			IntrinsicCameraParameters intrinsicCameraParameters = null;
			ExtrinsicCameraParameters[] outExtrs;
			Image<Bgr, byte> image = null;
			int viewCount = 0;
			int cornerCount = chessBoardX * chessBoardY;
			Size patternSize = new Size(chessBoardX, chessBoardY);
			Size imageSize = default(Size);
			PointF[][] imagePoints = new PointF[files.Length][];
			MCvPoint3D32f[][] objectPoints = new MCvPoint3D32f[files.Length][];
			for (int i = 0; i < files.Length; i++)
			{
				image = new Image<Bgr, byte>(files[i].FullName);
				using Image<Gray, byte> grayImage = image.Convert<Gray, byte>();
				imageSize = new Size(image.Width, image.Height);
				// Only the size is needed from the colour image, so it is disposed before the
				// corner search on the gray copy.
				image.Dispose();
				PointF[] corners = CameraCalibration.FindChessboardCorners(grayImage, patternSize, CALIB_CB_TYPE.DEFAULT);
				if (corners == null)
				{
					continue;
				}
				grayImage.FindCornerSubPix(new PointF[1][] { corners }, new Size(10, 10), new Size(-1, -1), new MCvTermCriteria(0.05));
				CameraCalibration.DrawChessboardCorners(grayImage, patternSize, corners);
				if (corners.Length == cornerCount)
				{
					objectPoints[viewCount] = new MCvPoint3D32f[cornerCount];
					for (int j = 0; j < cornerCount; j++)
					{
						imagePoints[viewCount] = corners;
						objectPoints[viewCount][j].x = j / chessBoardX;
						objectPoints[viewCount][j].y = j % chessBoardX;
					}
					viewCount++;
				}
			}
			// Trims both arrays in place to the views that had every corner.
			Array.Resize(ref imagePoints, viewCount);
			Array.Resize(ref objectPoints, viewCount);
			intrinsicCameraParameters = new IntrinsicCameraParameters();
			outExtrs = new ExtrinsicCameraParameters[viewCount];
			for (int k = 0; k < viewCount; k++)
			{
				outExtrs[k] = new ExtrinsicCameraParameters();
			}
			CameraCalibration.CalibrateCamera(objectPoints, imagePoints, imageSize, intrinsicCameraParameters, CALIB_TYPE.DEFAULT, out outExtrs);
			toXML(intrinsicCameraParameters, xmlPath);
			return true;
		}
		catch (Exception ex)
		{
			MessageBox.Show(ex.ToString());
			return false;
		}
	}

	/// <summary>
	/// Returns a new undistorted copy that the caller owns, or null when there are no parameters,
	/// no source image or the remap throws.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public Image<Bgr, byte> UndistortImg(Image<Bgr, byte> srcImage)
	{
		if (m_intrParam != null && srcImage != null)
		{
			try
			{
				// Maps are rebuilt only when missing or when the image size differs, so repeated
				// frames of one size reuse them.
				if (m_mapx == null || m_mapx.Cols != srcImage.Width || m_mapx.Rows != srcImage.Height)
				{
					m_intrParam.InitUndistortMap(srcImage.Width, srcImage.Height, out m_mapx, out m_mapy);
				}
				Image<Bgr, byte> image = srcImage.Clone();
				// Remaps from the source into the clone, and pixels that map outside the source
				// are filled with zero.
				CvInvoke.cvRemap(srcImage.Ptr, image.Ptr, m_mapx.Ptr, m_mapy.Ptr, 8, new MCvScalar(0.0));
				return image;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
				return null;
			}
		}
		return null;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void LoadIntrinsicCameraParametersFromXML(string path)
	{
		// Clearing m_mapx makes the next undistort build maps from the loaded parameters;
		// IsCalibrated and CalibFile are not updated.
		m_intrParam = fromXML(path);
		m_mapx = null;
	}

	/// <summary>
	/// Serializes to a string, parses that into a document and saves it through a UTF-8 writer at
	/// path, replacing any existing file.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void toXML(IntrinsicCameraParameters parameters, string path)
	{
		XmlTextWriter xmlTextWriter = new XmlTextWriter(path, Encoding.UTF8);
		StringBuilder stringBuilder = new StringBuilder();
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(IntrinsicCameraParameters));
		StringWriter stringWriter = new StringWriter(stringBuilder);
		xmlSerializer.Serialize(stringWriter, parameters);
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.LoadXml(stringBuilder.ToString());
		xmlDocument.Save(xmlTextWriter);
		xmlTextWriter.Flush();
		xmlTextWriter.Close();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private IntrinsicCameraParameters fromXML(string path)
	{
		// The reader prohibits DTDs and has no resolver, and neither does the document, before the
		// loaded nodes are deserialized into parameters.
		XmlTextReader reader = new XmlTextReader(path)
		{
			WhitespaceHandling = WhitespaceHandling.None,
			DtdProcessing = DtdProcessing.Prohibit,
			XmlResolver = null
		};
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.XmlResolver = null;
		xmlDocument.Load(reader);
		reader.Close();
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(IntrinsicCameraParameters));
		XmlNodeReader nodeReader = new XmlNodeReader(xmlDocument);
		return (IntrinsicCameraParameters)xmlSerializer.Deserialize(nodeReader);
	}
}
