using System.Runtime.InteropServices;
using System.Windows.Forms;
using TORLATIX.Core;
using TORLATIX.Tech.CS;
namespace TORLATIX.LaserScan {
	/// <summary>
	/// COM clients bind to this GUID and these DispIds, so changing either breaks clients that are
	/// already registered.
	/// </summary>
	[GuidAttribute("6CCCEAA7-D4CF-473B-B996-7075AD4F2CEE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
    public interface IdlgLaserScan
    {
        [DispId(1)]
        void StartFromCOM(int hWndOwner, bool inIDE);

        [DispId(2)]
        void BitmapFileCreatedCOM(string BitmapFilename);

        [DispId(3)]
        string DataPath
        {
            set;
            get;
        }

    }

    /// <summary>
    /// Event sink interface. Late-bound clients receive events by DispId through IDispatch.
    /// </summary>
    [GuidAttribute("C4D2CB63-F357-4E2C-B6C4-AB2E82C2FB35")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisible(true)]
    public interface IdlgLaserScanEvents
    {
        [DispId(1)]
        void Finished(bool ExitOK, float diameter);

        [DispId(2)]
        bool EvTest(string s);

    }

}
