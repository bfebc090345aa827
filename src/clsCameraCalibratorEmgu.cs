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
	private FileInfo m_calibFile;

	private IntrinsicCameraParameters m_intrParam;

	private Matrix<float> m_mapx;

	private Matrix<float> m_mapy;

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
			double num = m_intrParam.IntrinsicMatrix[1, 1];
			double num2 = m_intrParam.IntrinsicMatrix[1, 2];
			double num3 = 2.0 * Math.Atan(num2 / num) * 57.29577951308232;
			return (float)num3;
		}
		return -1f;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public float FOVX()
	{
		if (m_intrParam != null)
		{
			double num = m_intrParam.IntrinsicMatrix[0, 0];
			double num2 = m_intrParam.IntrinsicMatrix[0, 2];
			double num3 = 2.0 * Math.Atan(num2 / num) * 57.29577951308232;
			return (float)num3;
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
			FileInfo[] files = directoryInfo.GetFiles(CipherHelpers.StringTable.GetString(0));
			if (files.Length == 0)
			{
				files = directoryInfo.GetFiles(CipherHelpers.StringTable.GetString(14));
			}
			int num = files.Length;
			if (files.Length == 0)
			{
				return false;
			}
			IntrinsicCameraParameters intrinsicCameraParameters = null;
			ExtrinsicCameraParameters[] outExtrs;
			Image<Bgr, byte> image = null;
			int num2 = 0;
			int num3 = chessBoardX;
			int num4 = chessBoardY;
			int num5 = num3 * num4;
			Size patternSize = new Size(num3, num4);
			Size imageSize = default(Size);
			PointF[][] array = new PointF[num][];
			MCvPoint3D32f[][] array2 = new MCvPoint3D32f[num][];
			MCvPoint3D32f[] array3 = new MCvPoint3D32f[chessBoardX * chessBoardY * num];
			PointF[] array4;
			for (int num6 = 0; num6 < num; num6++)
			{
				image = new Image<Bgr, byte>(files[num6].FullName);
				Image<Gray, byte> image2 = image.Convert<Gray, byte>();
				imageSize = new Size(image.Width, image.Height);
				array4 = CameraCalibration.FindChessboardCorners(image2, patternSize, CALIB_CB_TYPE.DEFAULT);
				if (array4 != null)
				{
					CameraCalibration.DrawChessboardCorners(image2, patternSize, array4);
					image2.FindCornerSubPix(new PointF[1][] { array4 }, new Size(10, 10), new Size(-1, -1), new MCvTermCriteria(0.05));
					picOriginal.Image = image2.Bitmap;
					picOriginal.SizeMode = PictureBoxSizeMode.Zoom;
					picOriginal.Refresh();
					if (array4.Length == num5)
					{
						array2[num2] = new MCvPoint3D32f[num5];
						for (int num7 = 0; num7 < num5; num7++)
						{
							array[num2] = array4;
							array2[num2][num7].x = num7 / chessBoardX;
							array2[num2][num7].y = num7 % chessBoardX;
						}
						num2++;
						Console.WriteLine(CipherHelpers.StringTable.GetString(28), array4.Length, num - num2);
					}
				}
			}
			if (num2 == 0)
			{
				return false;
			}
			PointF[][] array5 = new PointF[num2][];
			MCvPoint3D32f[][] array6 = new MCvPoint3D32f[num2][];
			intrinsicCameraParameters = new IntrinsicCameraParameters();
			outExtrs = new ExtrinsicCameraParameters[num2];
			for (int num8 = 0; num8 < num2; num8++)
			{
				array5[num8] = array[num8];
				array6[num8] = array2[num8];
				outExtrs[num8] = new ExtrinsicCameraParameters();
			}
			CameraCalibration.CalibrateCamera(array6, array5, imageSize, intrinsicCameraParameters, CALIB_TYPE.DEFAULT, out outExtrs);
			double num9 = intrinsicCameraParameters.IntrinsicMatrix[0, 0];
			double num10 = intrinsicCameraParameters.IntrinsicMatrix[1, 1];
			double num11 = intrinsicCameraParameters.IntrinsicMatrix[0, 2];
			double num12 = intrinsicCameraParameters.IntrinsicMatrix[1, 2];
			double num13 = 2.0 * Math.Atan(num11 / num9) * 57.29577951308232;
			double num14 = 2.0 * Math.Atan(num12 / num10) * 57.29577951308232;
			string obj = string.Concat(new object[] { directoryInfo, CipherHelpers.StringTable.GetString(106), directoryInfo.Name, CipherHelpers.StringTable.GetString(142) });
			toXML(intrinsicCameraParameters, obj);
			m_intrParam = intrinsicCameraParameters;
			m_mapx = null;
			m_calibFile = new FileInfo(obj);
			m_isCalibrated = true;
			Image<Bgr, byte> lastImage = new Image<Bgr, byte>(files[files.Length - 1].FullName);
			Image<Bgr, byte> image3 = UndistortImg(lastImage);
			picOriginal.Image = image.Bitmap;
			picOriginal.SizeMode = PictureBoxSizeMode.Zoom;
			picOriginal.Refresh();
			picUndistorted.Image = image3.Bitmap;
			picUndistorted.SizeMode = PictureBoxSizeMode.Zoom;
			picUndistorted.Refresh();
		}
		catch (Exception ex)
		{
			Exception ex3 = ex;
			MessageBox.Show(ex3.ToString());
			return false;
		}
		return true;
	}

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
			int num = files.Length;
			IntrinsicCameraParameters intrinsicCameraParameters = null;
			ExtrinsicCameraParameters[] outExtrs;
			Image<Bgr, byte> image = null;
			int num2 = 0;
			int num3 = chessBoardX;
			int num4 = chessBoardY;
			int num5 = num3 * num4;
			Size patternSize = new Size(num3, num4);
			Size imageSize = default(Size);
			PointF[][] array = new PointF[num][];
			MCvPoint3D32f[][] array2 = new MCvPoint3D32f[num][];
			for (int i = 0; i < num; i++)
			{
				image = new Image<Bgr, byte>(files[i].FullName);
				Image<Gray, byte> image2 = image.Convert<Gray, byte>();
				imageSize = new Size(image.Width, image.Height);
				PointF[] array3 = CameraCalibration.FindChessboardCorners(image2, patternSize, CALIB_CB_TYPE.DEFAULT);
				if (array3 == null)
				{
					continue;
				}
				CameraCalibration.DrawChessboardCorners(image2, patternSize, array3);
				image2.FindCornerSubPix(new PointF[1][] { array3 }, new Size(10, 10), new Size(-1, -1), new MCvTermCriteria(0.05));
				if (array3.Length == num5)
				{
					array2[num2] = new MCvPoint3D32f[num5];
					for (int j = 0; j < num5; j++)
					{
						array[num2] = array3;
						array2[num2][j].x = j / chessBoardX;
						array2[num2][j].y = j % chessBoardX;
					}
					num2++;
				}
			}
			Array.Resize(ref array, num2);
			Array.Resize(ref array2, num2);
			intrinsicCameraParameters = new IntrinsicCameraParameters();
			outExtrs = new ExtrinsicCameraParameters[num2];
			for (int k = 0; k < num2; k++)
			{
				outExtrs[k] = new ExtrinsicCameraParameters();
			}
			CameraCalibration.CalibrateCamera(array2, array, imageSize, intrinsicCameraParameters, CALIB_TYPE.DEFAULT, out outExtrs);
			toXML(intrinsicCameraParameters, xmlPath);
			return true;
		}
		catch (Exception ex)
		{
			Exception ex2 = ex;
			MessageBox.Show(ex2.ToString());
			return false;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public Image<Bgr, byte> UndistortImg(Image<Bgr, byte> srcImage)
	{
		if (m_intrParam != null && srcImage != null)
		{
			try
			{
				if (m_mapx == null || m_mapx.Cols != srcImage.Width || m_mapx.Rows != srcImage.Height)
				{
					m_intrParam.InitUndistortMap(srcImage.Width, srcImage.Height, out m_mapx, out m_mapy);
				}
				Image<Bgr, byte> image = srcImage.Clone();
				CvInvoke.cvRemap(srcImage.Ptr, image.Ptr, m_mapx.Ptr, m_mapy.Ptr, 8, new MCvScalar(0.0));
				return image;
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				MessageBox.Show(ex2.ToString());
				return null;
			}
		}
		return null;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void LoadIntrinsicCameraParametersFromXML(string path)
	{
		m_intrParam = fromXML(path);
		m_mapx = null;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void toXML(IntrinsicCameraParameters npr, string path)
	{
		XmlTextWriter xmlTextWriter = new XmlTextWriter(path, Encoding.UTF8);
		StringBuilder stringBuilder = new StringBuilder();
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(IntrinsicCameraParameters));
		StringWriter stringWriter = new StringWriter(stringBuilder);
		xmlSerializer.Serialize(stringWriter, npr);
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.LoadXml(stringBuilder.ToString());
		xmlDocument.Save(xmlTextWriter);
		xmlTextWriter.Flush();
		xmlTextWriter.Close();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private IntrinsicCameraParameters fromXML(string path)
	{
		IntrinsicCameraParameters result = new IntrinsicCameraParameters();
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
		XmlNodeReader reader2 = new XmlNodeReader(xmlDocument);
		result = (IntrinsicCameraParameters)xmlSerializer.Deserialize(reader2);
		return result;
	}
}
