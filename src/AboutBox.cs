/*
 * Builds in code a fixed dialog that shows a logo, the product name and the version of the
 * assembly that contains this class, over a background image from the program's resources.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ELUSBRT
{
    /// <summary>
    /// About TempElertUSB: logo, product name, version and an OK button.
    /// </summary>
    public class AboutBox : Form
    {
        public AboutBox()
        {
            Text = "About TempElertUSB";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 150);
            BackgroundImage = global::ELUSBRT.Properties.Resources.about_lansano_bg;

            PictureBox pictureLogo = new PictureBox();
            pictureLogo.Image = global::ELUSBRT.Properties.Resources.logo_lansano;
            pictureLogo.Location = new Point(12, 12);
            pictureLogo.Size = new Size(64, 64);
            Controls.Add(pictureLogo);

            Label labelProduct = new Label();
            labelProduct.Text = "TempElertUSB";
            labelProduct.Font = new Font("Tahoma", 12F, FontStyle.Bold);
            labelProduct.Location = new Point(90, 15);
            labelProduct.AutoSize = true;
            Controls.Add(labelProduct);

            Label labelVersion = new Label();
            // Version is that of the executing assembly, the one holding AboutBox, as written by
            // Version.ToString.
            labelVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
            labelVersion.Location = new Point(90, 45);
            labelVersion.AutoSize = true;
            Controls.Add(labelVersion);

            Button buttonOk = new Button();
            buttonOk.Text = "OK";
            // Its DialogResult closes the dialog when it is shown modally.
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Location = new Point(232, 112);
            Controls.Add(buttonOk);
            AcceptButton = buttonOk;
            // Enter and Esc both press OK.
            CancelButton = buttonOk;
        }
    }
}
