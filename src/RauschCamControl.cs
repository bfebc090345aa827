/*
 * Controls an external macro program through a native macro library and Windows messages, and
 * loads camera calibration data from an INI file. Init must run first: it creates a shared
 * wnkw32.ini in the temp folder, writes that folder to the registry, starts the macro and reads
 * the macro's window handle back from that INI. Later calls pass parameters by writing INI keys,
 * then send numbered command messages to that window. SetConfiguration also fills the X/Y
 * calibration arrays. Every command sequence is wrapped in TimerStartStop(false) and
 * TimerStartStop(true) calls.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;

using TORLATIX.Core;

namespace TORLATIX.LaserScan
{
	class clsRauschCamControl
	{
		// DLL-Import
		[DllImport("DmacroP.DLL", EntryPoint = "Start_Macro", CharSet = CharSet.Ansi)]
		public static extern IntPtr Start_Macro(int hwnd);

		[DllImport("DmacroP.DLL", EntryPoint = "End_Macro", CharSet = CharSet.Ansi)]
		public static extern void End_Macro();

		[DllImport("DmacroP.DLL", EntryPoint = "GetTemperatur", CharSet = CharSet.Ansi)]
		public static extern void GetTemperatur();

		[DllImport("DmacroP.DLL", EntryPoint = "RM_GetKreisen", CharSet = CharSet.Ansi)]
		public static extern void RM_GetKreisen();

		[DllImport("user32.dll")]
		private static extern System.IntPtr SendMessage(System.IntPtr hWnd, uint Msg, int wParam, int lParam);

		/// <summary>
		/// Receives false just before a command sequence and true just after it. It is raised only
		/// when macro control is enabled, so a subscriber can hold its timer while the commands
		/// run.
		/// </summary>
		public delegate void TimerStartStopEvent(bool StartStop);
		public event TimerStartStopEvent TimerStartStop;

		/// <summary>
		/// Mirrors a native structure with sequential layout and 4-byte packing. Field order and
		/// each SizeConst set the byte offsets, so changing any size or order shifts every field
		/// after it.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public class MACRO_TYPE
		{
			public short Handle;		// Macro-Fensterhandle
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 51)]public byte[] Info;		// Infofenster
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 51)]public byte[] Kreisen;	// Kreismakro
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 51)]public byte[] Schwenken;	// Schwenkmakro
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 51)]public byte[] Focus;		// Öffne Rechte Klappe makro
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 51)]public byte[] Temperatur;	// Makro zum Abfragen der Temperatur

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]public byte[] Druck;		// Druck in Bar
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]public byte[] Wasser;		// Wassertemperatur
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 191)]public byte[] dummy;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]public byte[] distanz;		// Abstand zwischen Kreiszentrum und Mirror
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]public byte[] Neigung;		// Neigung des Mirrors
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]public byte[] ADruck1;		// Arbeitsdruck im Luftlager1 in Bar
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]public byte[] ADruck2;		// Arbeitsdruck im Luftlager2 in Bar
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]public byte[] ADruck3;		// Arbeitsdruck im Luftlager3 in Bar
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]public byte[] ADruck4;		// Arbeitsdruck im Luftlager4 in Bar
			public MACRO_TYPE() { }
		}

		// Globale Variable
		private IntPtr pMACRO_TYPE;
		private System.Text.Encoding m_encoding = System.Text.Encoding.GetEncoding(1252);
		private clsConfiguration m_cfgWINKANAL;
		private clsConfiguration m_cfgScanCam;
		private IntPtr m_HWD_Macro;
		private IntPtr m_WinHandle;
		/// <summary>
		/// Set to 3 in Init and written to the SPEED key by StartScan.
		/// </summary>
		private int m_ScanSpeed;
		/// <summary>
		/// When true, the scan and iris methods return at once without sending commands.
		/// SetConfiguration still reads the calibration points.
		/// </summary>
		private Boolean m_NoMacroControl;
		private Boolean m_IsRauschKS135;
		/// <summary>
		/// The four arrays are allocated once with five entries each, and the properties return
		/// these same instances. A caller holding a reference therefore sees the new values after
		/// each SetConfiguration.
		/// </summary>
		private double[] m_XValues;
		private double[] m_XValuesLeft;
		private double[] m_XValuesRight;
		private double[] m_YValues;
		private double m_CenterOffset;
		private string m_CamserSerialNo;

		public clsRauschCamControl()
		{
			m_XValues = new double[5];
			m_XValuesLeft = new double[5];
			m_XValuesRight = new double[5];
			m_YValues = new double[5];
		}

		public string CamserSerialNo
		{
			get { return m_CamserSerialNo; }
		}

		public double[] XValues
		{
			get { return m_XValues; }
		}

		public double[] XValuesLeft
		{
			get { return m_XValuesLeft; }
		}

		public double[] XValuesRight
		{
			get { return m_XValuesRight; }
		}

		public double[] YValues
		{
			get { return m_YValues; }
		}

		public double CameraCenterOffset
		{
			get { return m_CenterOffset; }
		}
		/// <summary>
		/// Returns false when the ScanCamIni file is missing, when its document does not load, or
		/// when any step throws. The registry value and the wnkw32.ini object are already set
		/// before the file check, so a failed Init can still leave them changed.
		/// </summary>
		public Boolean Init(IntPtr WinHandle, int ComPort, string ScanCamIni, Boolean NoMacroControl, Boolean isRauschKS135)
		{
			try
			{
				m_IsRauschKS135 = isRauschKS135;
				m_WinHandle = WinHandle;
				// The temp folder holds wnkw32.ini, and SetIniPath writes the same folder to the
				// registry.
				string PathToWnkW32Ini = System.IO.Path.GetTempPath();
				m_cfgWINKANAL = new clsConfiguration(PathToWnkW32Ini, "", "wnkw32.ini");
				m_ScanSpeed = 3;			// Default 3
				m_NoMacroControl = NoMacroControl;
				SetIniPath(PathToWnkW32Ini);
				clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "Init", "Path in Registry is " + PathToWnkW32Ini);
				if (!System.IO.File.Exists(ScanCamIni))
					return false;
				string path = System.IO.Path.GetDirectoryName(ScanCamIni);
				string file = System.IO.Path.GetFileName(ScanCamIni);
				m_cfgScanCam = new clsConfiguration(path, "", file);
				clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "Init", "Use file " + ScanCamIni);

				// These are read before the DocumentExists check. A missing key leaves offset 0 or
				// an empty serial number.
				m_CenterOffset = m_cfgScanCam.GetDouble("CENTERCALIB", "CenterOffset", 0);
				m_CamserSerialNo = m_cfgScanCam.GetString("CAMERACALIB", "CamerSerial", "");

				if (!m_cfgScanCam.DocumentExists)
					return false;
				// The WINKANAL values are written without quotation marks. Scan speeds start at 0
				// here until SetConfiguration and StartScan set them.
				m_cfgWINKANAL.DontEmbedStringsInQuotationMarks = true;
				m_cfgWINKANAL.Set("WINKANAL", "COMPORT", ComPort);
				m_cfgWINKANAL.Set("WINKANAL", "DEBUGENABLE", "N");
				m_cfgWINKANAL.Set("WINKANAL", "CALIBSPEED", "0");
				m_cfgWINKANAL.Set("WINKANAL", "SPEED", "0");
				// The macro is started with this window's handle. The handle read next comes from
				// the HDL key in wnkw32.ini, so it is zero unless that key holds a value by this
				// point.
				pMACRO_TYPE = Start_Macro(WinHandle.ToInt32());

				m_HWD_Macro = GetHWD_Macro();
				clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "Init", "done");
			}
			catch (Exception pEX)
			{
				clsLogging.WriteException(clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "Init", "", pEX);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Any exception from End_Macro is swallowed, so Close never throws.
		/// </summary>
		public void Close()
		{
			try
			{
				End_Macro();
			}
			catch
			{ }
		}

		/// <summary>
		/// Lists steps "1".."StepCount" from CALIBRATIONSTEPS, using the first semicolon field of
		/// each. A missing or empty step still adds "-unknown-", which keeps item index equal to
		/// step number minus one. Example: StepCount 3 with StepValue "B" and step 2 "B;4" gives
		/// three items with index 1 selected. Nothing is selected when StepCount is 0.
		/// </summary>
		public void FillCboConfigurations(ComboBox cbo)
		{
			if (m_cfgScanCam == null)
			{
				clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "FillCboConfigurations", "Configuration not set yet.");
				return;
			}
			int anzconf = m_cfgScanCam.GetInt("CALIBRATIONSTEPS", "StepCount", 0);
			string lastconf = m_cfgScanCam.GetString("CALIBRATIONSTEPS", "StepValue", "");

			int last = 0;
			cbo.Items.Clear();
			for (int i = 1; i <= anzconf; i++)
			{
				if (!m_cfgScanCam.IsMissingOrEmpty("CALIBRATIONSTEPS", i.ToString()))
				{
					string[] val = m_cfgScanCam.GetStrings("CALIBRATIONSTEPS", i.ToString(), "", ';');
					cbo.Items.Add(val[0]);
					if (val[0] == lastconf)
						last = i - 1; //-1 could be 0 to fit combobox
				}
				else
					cbo.Items.Add("-unknown-");
			}
			if (cbo.Items.Count > 0) cbo.SelectedIndex = last;
		}

		/// <summary>
		/// calibrationNo is the 1-based step number, i.e. combobox index plus one; values below 1
		/// return false. Example: calibrationNo 2 with entry "Fine;4" gives speed 4, stores "Fine"
		/// as StepValue so the combobox preselects it later, and reads CENTER from section
		/// CALIBRATIONSTEPVALUES2.
		/// </summary>
		public Boolean SetConfiguration(int calibrationNo)
		{
			string calibConfig;
			int speedVal = 0;
			int positionVal = 0;
			if (calibrationNo >= 1)
			{
				string[] val = m_cfgScanCam.GetStrings("CALIBRATIONSTEPS", calibrationNo.ToString(), "", ';');
				speedVal = int.Parse(val[1]);
				calibConfig = m_cfgScanCam.GetString("CALIBRATIONSTEPS", calibrationNo.ToString(), "");
				clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "SetConfiguration", "read from ini CALIBRATIONSTEPS Value: " + calibConfig);
				clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "SetConfiguration", "read from ini CALIBRATIONSTEPS Speed: " + speedVal.ToString());
				m_cfgScanCam.Set("CALIBRATIONSTEPS", "StepValue", val[0]);
			}
			else
				return false;
			positionVal = m_cfgScanCam.GetInt("CALIBRATIONSTEPVALUES" + calibrationNo.ToString(), "CENTER", 0);
			clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "SetConfiguration", "read from ini CALIBRATIONSTEPVALUES Position (CENTER): " + positionVal.ToString());
			// Each INI key is written before the command that follows it. CalibConfig is written
			// before the first two commands and CALIBSPEED before the third, so that order must be
			// kept.
			if (!m_NoMacroControl)
			{
				if (TimerStartStop != null) TimerStartStop(false);
				m_cfgWINKANAL.Set("WINKANAL", "CalibConfig", positionVal);
				clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "SetConfiguration", "write to WINKANAL CalibConfig");
				SendMessage(m_HWD_Macro, 1025, 1048/*COMMAND*/, m_WinHandle.ToInt32());	// AufrollenVorChecken
				clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "SetConfiguration", "AufrollenVorchecken");
				SendMessage(m_HWD_Macro, 1025, 1057/*COMMAND*/, m_WinHandle.ToInt32());	// AufrollenVor
				m_cfgWINKANAL.Set("WINKANAL", "CALIBSPEED", speedVal);
				clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "SetConfiguration", "write to WINKANAL CALIBSPEED");
				SendMessage(m_HWD_Macro, 1025, 1029/*COMMAND*/, m_WinHandle.ToInt32());	// AufrollenVorSetzen
				if (TimerStartStop != null) TimerStartStop(true);
			}
			// Runs whether or not macro control is enabled, so the calibration arrays are always
			// refreshed for the chosen step.
			ReadCalibrationPoints(calibrationNo);
			clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "SetConfiguration", "done");
			return true;
		}

		/// <summary>
		/// Sends three commands in a fixed order: set the camera calibration position, calibrate,
		/// then close the iris.
		/// </summary>
		public Boolean BeforeScan(int calibrationNo)
		{
			if (m_NoMacroControl)
				return true;
			if (TimerStartStop != null) TimerStartStop(false);
			clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "BeforeScan", "Winkanal_UpdateConfigNoSpeed");
			SendMessage(m_HWD_Macro, 1025, 1050, m_WinHandle.ToInt32());	// CamCalibrationPos setzen
			clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "BeforeScan", "RM_CamCalibrationPos");
			SendMessage(m_HWD_Macro, 1025, 1043, m_WinHandle.ToInt32());	// Cam kalibrieren
			clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "BeforeScan", "RM_IrisZu");
			SendMessage(m_HWD_Macro, 1025, 1031, m_WinHandle.ToInt32());	// Iris zumachen
			clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "BeforeScan", "done");
			if (TimerStartStop != null) TimerStartStop(true);
			return true;
		}

		/// <summary>
		/// Only the non-KS135 variant sends the roll-up scan command; KS135 just logs. SPEED is
		/// then written from m_ScanSpeed, and the caller's thread sleeps one second before circling
		/// is switched on.
		/// </summary>
		public Boolean StartScan()
		{
			if (m_NoMacroControl)
				return true;

			if (TimerStartStop != null) TimerStartStop(false);
			if (!m_IsRauschKS135)
			{
				clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "StartScan", "RM_AufrollenStart");
				SendMessage(m_HWD_Macro, 1025, 1051, m_WinHandle.ToInt32());	// Aufrollen Scan
			}
			else
			{
				clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "StartScan", "RM_TiltingPosition");
			}
			clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "StartScan", "Scanspeed to: " + m_ScanSpeed.ToString());
			m_cfgWINKANAL.Set("WINKANAL", "SPEED", m_ScanSpeed);
			System.Threading.Thread.Sleep(1000);
			clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "StartScan", "RM_AufSabandleAn");
			SendMessage(m_HWD_Macro, 1025, 1026, m_WinHandle.ToInt32());	//Kreisen einschalten
			clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "StartScan", "done");
			if (TimerStartStop != null) TimerStartStop(true);
			return true;
		}

		/// <summary>
		/// Sends four commands in order: switch circling off, fetch the measurements, turn the base
		/// rotation, and read the wavelength.
		/// </summary>
		public Boolean AfterScan()
		{
			if (m_NoMacroControl)
				return true;

			if (TimerStartStop != null) TimerStartStop(false);
			clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "AfterScan", "RM_AufSabandleAus");
			SendMessage(m_HWD_Macro, 1025, 1027, m_WinHandle.ToInt32());	//Kreisen ausschalten			
			clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "AfterScan", "RM_Messholen");
			SendMessage(m_HWD_Macro, 1025, 1041, m_WinHandle.ToInt32());	// Messungen aus Macro holen
			clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "AfterScan", "RM_Aufrollen0Grunddrehung");
			SendMessage(m_HWD_Macro, 1025, 1049, m_WinHandle.ToInt32());	// Grunddrehung von 0 auf -90 Grad
			clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "AfterScan", "RM_GetKreisenWavelength");
			SendMessage(m_HWD_Macro, 1025, 1094, m_WinHandle.ToInt32());	// wavelength von Spiegel holen
			clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "AfterScan", "wavelength read");
			clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "AfterScan", "done");
			if (TimerStartStop != null) TimerStartStop(true);
			return true;
		}

		/// <summary>
		/// Sends the same command that BeforeScan uses for camera calibration.
		/// </summary>
		public void IrisDown()
		{
			if (m_NoMacroControl)
				return;
			if (TimerStartStop != null) TimerStartStop(false);
			clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "IrisDown", "RM_CamCalibrationPos");
			SendMessage(m_HWD_Macro, 1025, 1043, m_WinHandle.ToInt32());	// Iris down
			clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "IrisDown", "done");
			if (TimerStartStop != null) TimerStartStop(true);
		}

		public void IrisUp()
		{
			if (m_NoMacroControl)
				return;
			if (TimerStartStop != null) TimerStartStop(false);
			clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "IrisUp", "RM_IrisZu");
			SendMessage(m_HWD_Macro, 1025, 1042, m_WinHandle.ToInt32());	// Iris up
			clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "IrisUp", "done");
			if (TimerStartStop != null) TimerStartStop(true);
		}


		/// <summary>
		/// Reads the HDL integer from wnkw32.ini; a missing key yields a zero handle.
		/// </summary>
		private IntPtr GetHWD_Macro()
		{
			int hdl = m_cfgWINKANAL.GetInt("WINKANAL", "HDL", 0);
			return new IntPtr(hdl);
		}

		/// <summary>
		/// Creates the current-user subkey if it is absent and sets WDRIVE to the path. It always
		/// returns true; any registry exception reaches Init's catch.
		/// </summary>
		private Boolean SetIniPath(string path)
		{
			Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;
			using Microsoft.Win32.RegistryKey rkWN = rk.CreateSubKey("Software\\Schwenk24");
			rkWN.SetValue("WDRIVE", path);
			return true;
		}

		/// <summary>
		/// Reads keys "1".."5" of section CALIBRATIONSTEPVALUESn, each as "Y;right;left". Key i is
		/// stored at index 5-i, so key 5 lands at index 0 and key 1 at index 4. X is half of right
		/// minus left. Example: key 1 = "10;30;-10" gives Y[4]=10, XRight[4]=30, XLeft[4]=-10 and
		/// X[4]=20. double.Parse follows the current culture's number format.
		/// </summary>
		private void ReadCalibrationPoints(int calibrationNo)
		{
			string[] val;
			for (int i = 1; i <= 5; i++) 
			{
				val = m_cfgScanCam.GetStrings("CALIBRATIONSTEPVALUES" + calibrationNo.ToString(), i.ToString(), "", ';');
				m_YValues[5 - i] = double.Parse(val[0]);
				m_XValuesLeft[5 - i] = double.Parse(val[2]);
				m_XValuesRight[5 - i] = double.Parse(val[1]);
				m_XValues[5 - i] = (double.Parse(val[1]) - double.Parse(val[2])) / 2;
			}
			for (int i = 0; i <= 4; i++) 
				clsLogging.WriteForcedMsg(clsLogging.enmMsgTypes.tAlways, clsCore.enmClassTypes.LaserScan, "clsRauschCamControl", "ReadCalibrationPoints", "Point " + i.ToString() + " X: " + m_XValues[i].ToString() + " Y: " + m_YValues[i].ToString());
		}
	}
}
