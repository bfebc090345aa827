// Stand-in for the maker's library TORLATIX.WinCan (not served anywhere): the button icons of its
// resource pool (no art here) and the host's Rausch KS60D settings dialog (a plain dialog).
using System.Drawing;
using System.Windows.Forms;
using TORLATIX.Tech.Multimedia;

namespace TORLATIX.WinCan.ResourcesPool
{
    public static class ImageResources
    {
        /// <summary>A blank 32x32 placeholder for the named icon.</summary>
        public static Image ButtonIcon32x32(string name)
        {
            return new Bitmap(32, 32);
        }
    }
}

namespace TORLATIX.WinCan
{
    /// <summary>Plain stand-in for the host's settings dialog of the Rausch KS60D camera.</summary>
    public class dlgSettingsRauschKS60D : Form
    {
        public clsVCR vcr;

        public dlgSettingsRauschKS60D()
        {
            Text = "Rausch KS60D settings";
            ClientSize = new Size(280, 90);
            Controls.Add(new Label { Text = "The camera settings belong to the host program.", Location = new Point(8, 8), Size = new Size(264, 32) });
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(100, 50) };
            Controls.Add(btnOK);
            AcceptButton = btnOK;
        }
    }
}
