// Stand-in for CustomizeOpenFileDialog.dll, an open dialog with an add-on window. Here it is the
// plain OpenFileDialog; a chosen file that is not a data file (its first line is not
// "[MetaData]") is refused with a message and sets bInvalidFile.
using System;
using System.IO;
using System.Windows.Forms;

namespace CustomizeOpenFileDialog.Controls
{
    public enum AddonWindowLocation { Default, Right, Bottom, ScreenCenter }
}

namespace CustomizeOpenFileDialog.OS
{
    public enum FolderViewMode { Default, Icon, SmallIcon, List, Details, Thumbnails, Title, Thumbstrip }
}

namespace CustomizeOpenFileDialog
{
    public class CustomizeOpenFileDialog
    {
        public OpenFileDialog OpenDialog = new OpenFileDialog();
        public Controls.AddonWindowLocation StartLocation;
        public OS.FolderViewMode DefaultViewMode;
        public bool bInvalidFile;

        public DialogResult ShowDialog(IWin32Window owner)
        {
            DialogResult result = OpenDialog.ShowDialog(owner);
            if (result == DialogResult.OK)
            {
                string strFirstLine = null;
                try
                {
                    using (StreamReader reader = new StreamReader(OpenDialog.FileName))
                    {
                        strFirstLine = reader.ReadLine();
                    }
                }
                catch (Exception)
                {
                }

                if (strFirstLine != "[MetaData]")
                {
                    bInvalidFile = true;
                    MessageBox.Show(owner, "The selected file is not a valid EL-USB-RT data file.", "TempElertUSB");
                }
            }
            return result;
        }
    }
}
