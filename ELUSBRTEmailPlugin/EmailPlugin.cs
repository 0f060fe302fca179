/*
 * Mails an alarm message when an alarm starts or its mix of alarm states changes, and mails the
 * daily activity log with its file attached. Readings and alarms share two lock-guarded fields.
 * Each alarm records that it arrived and what kind it is. Each reading clears the kind when no
 * alarm came since the previous reading, so a new alarm mail goes out only after a quiet reading
 * or a change of kind. SendMail reads the registry settings on every send and hands the SMTP work
 * to the thread pool, and EmailSettingsForm edits those same registry values.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net.Mail;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ELUSBRTPluginManager;
using Microsoft.Win32;

namespace ELUSBRTEmailPlugin
{
    /// <summary>
    /// Mails alarms and the daily activity log through the SMTP server of its settings.
    /// </summary>
    public class EmailPlugin : IELUSBRTPlugin
    {
        /// <summary>
        /// Key under HKEY_CURRENT_USER that both SendMail and EmailSettingsForm use; it holds the
        /// string values "Enable Email", "EmailId", "SMTP Server" and "SMTP Port".
        /// </summary>
        public const string SettingsKey = "SOFTWARE\\Lansano Electronics Ltd.\\EL-USB-RT\\Plugin Setting\\{525FE74B-5172-4788-ADAA-EEE8FFD8A30D}";

        /// <summary>
        /// Guards the two alarm fields below, which are read and changed together by readings and
        /// alarms.
        /// </summary>
        private readonly object m_objLock = new object();
        // The alarm kind last mailed; null when no alarm is running.
        private string m_strLastAlarmKind;
        /// <summary>
        /// Set by every alarm and cleared by every reading, so at each reading it tells whether an
        /// alarm came in since the reading before.
        /// </summary>
        private bool m_bAlarmSinceLastReading;

        public string PluginId
        {
            // PluginManager matches this id, ignoring case, when the host asks to open this
            // plug-in's settings.
            get { return "{525FE74B-5172-4788-ADAA-EEE8FFD8A30D}"; }
        }

        /// <summary>
        /// A new device session starts with no alarm running.
        /// </summary>
        public void DeviceConnected()
        {
            // Clearing the kind means the next alarm of any kind is mailed.
            lock (m_objLock)
                m_strLastAlarmKind = null;
        }

        /// <summary>
        /// Unplugging ends the running alarm.
        /// </summary>
        public void DeviceDisconnected()
        {
            // Same reset as on connect, so an alarm still running when the device was unplugged is
            // mailed again after it reconnects.
            DeviceConnected();
        }

        /// <summary>
        /// A reading comes before its alarm; when the reading before this one had no alarm, the
        /// alarm mail is armed again.
        /// </summary>
        public void DeviceDataRecived(object sender, ELUSBDataEventArgs e)
        {
            lock (m_objLock)
            {
                // Trace: reading, alarm A (mailed), reading, alarm A again (not mailed, since the
                // flag kept the kind), reading with no alarm after it, then a further reading
                // clears the kind, so a later alarm A is mailed again.
                if (!m_bAlarmSinceLastReading)
                    m_strLastAlarmKind = null;
                m_bAlarmSinceLastReading = false;
            }
        }

        /// <summary>
        /// Mails an alarm when it starts or its kind changes.
        /// </summary>
        public void AlarmNotification(object sender, ELUSBNotificationEventArgs e)
        {
            // The four enum names joined, e.g.
            // "TemperatureHigh,RHNormal,DewPointNormal,DewPointNormal"; any state that changes
            // gives a new string.
            string strKind = e.TemperatureType + "," + e.RHType + "," + e.DewPointType + "," + e.DewPointThresholdType;
            lock (m_objLock)
            {
                m_bAlarmSinceLastReading = true;
                // Same combination as the last mail while the alarm is still running: nothing is
                // sent.
                if (strKind == m_strLastAlarmKind)
                    return;
                m_strLastAlarmKind = strKind;
            }

            // The mail text is built outside the lock, since only the kind check needs it.
            string strUnit = e.IsCelcius ? " °C" : " °F";
            StringBuilder body = new StringBuilder();
            // Invariant culture keeps the timestamp format the same whatever the user's locale.
            body.AppendLine("TempElertUSB alarm at " + e.MeasurementDateTime.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
            // ToUnit treats the value as °C and converts it only when the event says the display
            // is in °F.
            body.AppendLine("Temperature: " + ToUnit(e.Temperature, e.IsCelcius) + strUnit);
            body.AppendLine("Humidity: " + e.RH + " %RH");
            body.AppendLine("Dew point: " + ToUnit(e.DewPoint, e.IsCelcius) + strUnit);
            AppendCondition(body, e.TemperatureType == ELUSBDataType.TemperatureHigh, "High temperature alarm");
            AppendCondition(body, e.TemperatureType == ELUSBDataType.TemperatureLow, "Low temperature alarm");
            AppendCondition(body, e.RHType == ELUSBDataType.RHHigh, "High humidity alarm");
            AppendCondition(body, e.RHType == ELUSBDataType.RHLow, "Low humidity alarm");
            AppendCondition(body, e.DewPointType == ELUSBDataType.DewPointHigh, "High dew point alarm");
            AppendCondition(body, e.DewPointType == ELUSBDataType.DewPointLow, "Low dew point alarm");
            // The threshold value is written as it stands, with the same unit suffix, and with no
            // conversion.
            AppendCondition(body, e.DewPointThresholdType == ELUSBDataType.DewPointThresholdType,
                "Dew point threshold alarm: temperature within " + e.DewThresholdValue.ToString("0.0", CultureInfo.InvariantCulture) + strUnit + " of the dew point");
            // Alarm mails carry no attachment.
            SendMail("TempElertUSB alarm", body.ToString(), null);
        }

        public void DailyActivityLogSend(object sender, ELUSBRTDailyActivityMailNotification e)
        {
            // The content may be null (SendMail sends an empty body then); the named file is read
            // before this call returns.
            SendMail("TempElertUSB daily activity log", e.Content, e.FileName);
        }

        public void ShowSettings(IWin32Window owner)
        {
            // The form saves its own values on OK, so the dialog result is not needed here.
            using (EmailSettingsForm form = new EmailSettingsForm())
            {
                form.ShowDialog(owner);
            }
        }

        private static string ToUnit(float celsius, bool isCelsius)
        {
            // Example: 25 °C with isCelsius false gives 9*25/5+32 = 77, written as "77.0".
            double value = isCelsius ? celsius : 9.0 * celsius / 5.0 + 32;
            return value.ToString("0.0", CultureInfo.InvariantCulture);
        }

        private static void AppendCondition(StringBuilder body, bool condition, string text)
        {
            if (condition)
                body.AppendLine(text);
        }

        /// <summary>
        /// Sends off the caller's thread, when email is enabled and a recipient is set. The
        /// attachment is read first, as the caller may recreate the file next.
        /// </summary>
        private static void SendMail(string subject, string body, string attachment)
        {
            string strRecipient, strServer;
            int nPort;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKey))
            {
                // Only the string "1" enables mail, and that is what the settings form writes; a
                // missing key means nothing is sent.
                if (key == null || !"1".Equals(key.GetValue("Enable Email")))
                    return;
                strRecipient = (string)key.GetValue("EmailId");
                strServer = (string)key.GetValue("SMTP Server");
                // The port defaults to "25" when the value is missing; text that is not an integer
                // stops the send.
                if (String.IsNullOrEmpty(strRecipient) || String.IsNullOrEmpty(strServer)
                    || !Int32.TryParse((string)key.GetValue("SMTP Port", "25"), out nPort))
                    return;
            }

            // The file is read here on the caller's thread, so a read error reaches the caller
            // before anything is queued.
            byte[] content = attachment != null ? File.ReadAllBytes(attachment) : null;
            // The caller returns at once; the send runs on a pool thread.
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    // The configured address is both sender and recipient.
                    using (MailMessage message = new MailMessage(strRecipient, strRecipient, subject, body ?? ""))
                    using (SmtpClient client = new SmtpClient(strServer, nPort))
                    {
                        // The attachment keeps only the file's name and is sent as text/plain from
                        // the bytes read earlier.
                        if (content != null)
                            message.Attachments.Add(new Attachment(new MemoryStream(content), Path.GetFileName(attachment), "text/plain"));
                        // Disposing the message also disposes its attachments and their memory
                        // streams; send errors are swallowed by the empty catch.
                        client.Send(message);
                    }
                }
                catch (Exception)
                {
                }
            });
        }
    }

    /// <summary>
    /// Edits the email settings in the registry.
    /// </summary>
    public class EmailSettingsForm : Form
    {
        /// <summary>
        /// Created with the form so AddField can place and name them.
        /// </summary>
        private CheckBox checkBoxEnable = new CheckBox();
        private TextBox textBoxEmailId = new TextBox();
        private TextBox textBoxServer = new TextBox();
        private TextBox textBoxPort = new TextBox();

        public EmailSettingsForm()
        {
            Text = "Email Configuration";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 170);

            checkBoxEnable.Text = "Enable Email";
            checkBoxEnable.Location = new Point(12, 12);
            Controls.Add(checkBoxEnable);
            // Rows sit 30 pixels apart, each label 3 pixels below its box's top to line up the
            // text.
            AddField("Email ID", textBoxEmailId, 45);
            AddField("SMTP Server", textBoxServer, 75);
            AddField("SMTP Port", textBoxPort, 105);

            Button buttonOk = new Button();
            buttonOk.Text = "OK";
            buttonOk.Location = new Point(150, 135);
            // OK sets no DialogResult here, so OK_Click can keep the dialog open when the port is
            // invalid.
            buttonOk.Click += new EventHandler(OK_Click);
            Controls.Add(buttonOk);
            Button buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            // Cancel closes without writing to the registry.
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(235, 135);
            Controls.Add(buttonCancel);
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;

            // With no key yet, the boxes stay empty and the port shows the same 25 that SendMail
            // assumes.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(EmailPlugin.SettingsKey))
            {
                if (key != null)
                {
                    checkBoxEnable.Checked = "1".Equals(key.GetValue("Enable Email"));
                    textBoxEmailId.Text = (string)key.GetValue("EmailId", "");
                    textBoxServer.Text = (string)key.GetValue("SMTP Server", "");
                    textBoxPort.Text = (string)key.GetValue("SMTP Port", "25");
                }
                else
                {
                    textBoxPort.Text = "25";
                }
            }
        }

        private void AddField(string text, TextBox textBox, int y)
        {
            Label label = new Label();
            label.Text = text;
            label.Location = new Point(12, y + 3);
            label.Size = new Size(90, 20);
            Controls.Add(label);
            // The box is named after its label text.
            textBox.Name = text;
            textBox.Location = new Point(105, y);
            textBox.Size = new Size(200, 22);
            Controls.Add(textBox);
        }

        /// <summary>
        /// Saves the settings; an empty Email ID is not stored, so no mail goes out.
        /// </summary>
        private void OK_Click(object sender, EventArgs e)
        {
            int nPort;
            // A port that is not a number shows a message and leaves the dialog open with nothing
            // saved.
            if (!Int32.TryParse(textBoxPort.Text.Trim(), out nPort))
            {
                MessageBox.Show(this, "Enter the SMTP port as a number.", "Email Configuration");
                return;
            }

            // CreateSubKey opens the key or creates it on first save.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(EmailPlugin.SettingsKey))
            {
                key.SetValue("Enable Email", checkBoxEnable.Checked ? "1" : "0");
                // An empty or whitespace-only Email ID removes the value; passing false means no
                // error when it is already absent.
                if (textBoxEmailId.Text.Trim().Length != 0)
                    key.SetValue("EmailId", textBoxEmailId.Text.Trim());
                else
                    key.DeleteValue("EmailId", false);
                // The server is saved even when empty; SendMail then skips sending.
                key.SetValue("SMTP Server", textBoxServer.Text.Trim());
                key.SetValue("SMTP Port", nPort.ToString(CultureInfo.InvariantCulture));
            }
            // Setting DialogResult closes the modal dialog.
            DialogResult = DialogResult.OK;
        }
    }
}
