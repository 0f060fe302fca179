/*
 * Shows a fixed-size, always-on-top modal dialog with a message and either one OK button or Yes
 * and No buttons. The private constructor builds it in code, and it is reached only through
 * ShowCustomMessgeBox, which disposes the form after it closes and returns the chosen
 * DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ELUSBRTMessageBox
{
    /// <summary>
    /// Modal message dialog of the program, with an OK button or Yes and No buttons.
    /// </summary>
    public class CustomMessageBox : Form
    {
        public enum CustomMessageBoxButtons { Ok, YesNo }

        private CustomMessageBox(string text, string caption, CustomMessageBoxButtons buttons)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            ClientSize = new Size(340, 110);

            Label labelMessage = new Label();
            labelMessage.Name = "labelMessage";
            labelMessage.Text = text;
            labelMessage.Location = new Point(12, 12);
            labelMessage.Size = new Size(316, 50);
            Controls.Add(labelMessage);

            if (buttons == CustomMessageBoxButtons.YesNo)
            {
                // Enter answers Yes and Esc answers No.
                AcceptButton = AddButton("Yes", DialogResult.Yes, 170);
                CancelButton = AddButton("No", DialogResult.No, 255);
            }
            else
            {
                // The one button serves both Enter and Esc, so either key gives OK.
                AcceptButton = CancelButton = AddButton("OK", DialogResult.OK, 255);
            }
        }

        private Button AddButton(string text, DialogResult result, int x)
        {
            Button button = new Button();
            button.Text = text;
            // A button with a DialogResult closes the modal form with that result.
            button.DialogResult = result;
            button.Location = new Point(x, 72);
            button.Size = new Size(75, 26);
            Controls.Add(button);
            return button;
        }

        public static DialogResult ShowCustomMessgeBox(string text, string caption, CustomMessageBoxButtons buttons)
        {
            using (CustomMessageBox box = new CustomMessageBox(text, caption, buttons))
            {
                // The result is read before the using block disposes the form.
                return box.ShowDialog();
            }
        }
    }
}
