// Stand-in for clsCore, clsLogging, clsMaW and IFaceVXTranslation of the maker's library TORLATIX.Core
// (not served anywhere): only the members the plug-in calls.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TORLATIX.Core
{
    public static class clsCore
    {
        public enum enmClassTypes
        {
            SystemClass,
            Laser,
            LaserScan
        }

        /// <summary>The name of the running program.</summary>
        public static string RunningAppName
        {
            get { return Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName); }
        }
    }

    /// <summary>Appends lines to TORLATIX.log in the user's application data folder TORLATIX.</summary>
    public static class clsLogging
    {
        public enum enmMsgTypes
        {
            tAlways,
            Msg
        }

        public static readonly string LogFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TORLATIX", "TORLATIX.log");

        public static void WriteForcedMsg(enmMsgTypes type, clsCore.enmClassTypes classType, string className, string method, string message)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
            lock (LogFile)
                File.AppendAllText(LogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}\t{2}\t{3}.{4}\t{5}{6}",
                    DateTime.Now, type, classType, className, method, message, Environment.NewLine));
        }

        public static void WriteException(clsCore.enmClassTypes classType, string className, string method, string message, Exception ex)
        {
            WriteForcedMsg(enmMsgTypes.tAlways, classType, className, method, message + " " + ex);
        }
    }

    /// <summary>Places forms on the screen or relative to another window.</summary>
    public static class clsMaW
    {
        public enum enmPositions
        {
            UpperLeft,
            Center,
            TopCenter
        }

        /// <summary>Puts the form's <paramref name="formPoint"/> onto the <paramref name="screenPoint"/> of the working area.</summary>
        public static void MoveFormToPosition(Form form, enmPositions formPoint, enmPositions screenPoint)
        {
            MoveFormToPosition(form, formPoint, screenPoint, Screen.FromControl(form).WorkingArea, 0, 0);
        }

        /// <summary>Puts the form's <paramref name="formPoint"/> onto the <paramref name="targetPoint"/> of <paramref name="target"/>, moved by the offsets.</summary>
        public static void MoveFormToPosition(Form form, enmPositions formPoint, enmPositions targetPoint, Rectangle target, int offsetX, int offsetY)
        {
            Point to = Anchor(target, targetPoint);
            Point from = Anchor(new Rectangle(Point.Empty, form.Size), formPoint);
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(to.X - from.X + offsetX, to.Y - from.Y + offsetY);
        }

        /// <summary>The position of the window that puts its <paramref name="windowPoint"/> onto the <paramref name="superiorPoint"/> of the superior window.</summary>
        public static bool WindowDockToSuperiorWindow(IntPtr window, IntPtr superiorWindow, ref int X, ref int Y, enmPositions windowPoint, enmPositions superiorPoint)
        {
            Control win = Control.FromHandle(window);
            Control superior = Control.FromHandle(superiorWindow);
            if (win == null || superior == null) return false;
            Point to = Anchor(superior.Bounds, superiorPoint);
            Point from = Anchor(new Rectangle(Point.Empty, win.Size), windowPoint);
            X = to.X - from.X;
            Y = to.Y - from.Y;
            return true;
        }

        private static Point Anchor(Rectangle r, enmPositions position)
        {
            switch (position)
            {
                case enmPositions.Center: return new Point(r.Left + r.Width / 2, r.Top + r.Height / 2);
                case enmPositions.TopCenter: return new Point(r.Left + r.Width / 2, r.Top);
                default: return r.Location;
            }
        }
    }

    /// <summary>Translations: there is no translation table here, so the default text.</summary>
    public static class IFaceVXTranslation
    {
        public static string Txt(string context, string key, string defaultText)
        {
            return defaultText;
        }

        public static string Msg(string context, string key, string defaultText)
        {
            return defaultText;
        }
    }
}
