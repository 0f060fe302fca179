/*
 * Tests the email plug-in and the daily activity log through the graph window's plug-in manager,
 * with a loopback SMTP server catching the mail. EnableEmail writes the plug-in's registry
 * settings so mail goes to that server's port, and the settings dialog test checks the same
 * registry values from the dialog side. The alarm test puts a throwing plug-in first in the
 * manager's list and checks that each alarm is mailed once and mailed again only after a normal
 * reading. The daily log test backdates the tray's last reading so the next row crosses midnight,
 * under two cultures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ELUSBRTPluginManager;
using Microsoft.Win32;
using Xunit;

namespace TrayTests
{
    /// <summary>
    /// The email plug-in's settings, alarm mail and the daily activity log, through the plug-in
    /// manager of the graph window.
    /// </summary>
    public class PluginTests
    {
        /// <summary>
        /// Registry key under the current user that holds the email plug-in's settings; the dialog
        /// writes it and EnableEmail fills it directly.
        /// </summary>
        private const string EmailKey = "SOFTWARE\\Lansano Electronics Ltd.\\EL-USB-RT\\Plugin Setting\\{525FE74B-5172-4788-ADAA-EEE8FFD8A30D}";

        /// <summary>
        /// A loopback SMTP server that keeps each message it is given.
        /// </summary>
        private sealed class SmtpServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system choose a free loopback port, which Port reads back after
            /// Start has run.
            /// </summary>
            private readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// The server thread writes this list and tests read it, so both sides lock it.
            /// </summary>
            public readonly List<string> Messages = new List<string>();

            public SmtpServer()
            {
                m_listener.Start();
                // A background thread, so the blocked accept does not keep the test process alive.
                Thread thread = new Thread(Serve);
                thread.IsBackground = true;
                thread.Start();
            }

            public int Port
            {
                get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; }
            }

            /// <summary>
            /// Serves one client at a time with a minimal SMTP exchange. It sends a 220 greeting,
            /// answers 250 to every command until DATA and 354 to DATA, then gathers body lines
            /// until a lone "." stores the message and answers 250. QUIT or a closed stream ends
            /// the client with 221. When Dispose stops the listener, the blocked accept throws and
            /// the catch ends the thread.
            /// </summary>
            private void Serve()
            {
                try
                {
                    while (true)
                    {
                        using (TcpClient client = m_listener.AcceptTcpClient())
                        {
                            StreamReader reader = new StreamReader(client.GetStream());
                            StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                            writer.WriteLine("220 localhost");
                            StringBuilder data = null;
                            string line;
                            while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
                            {
                                if (data == null && line.StartsWith("DATA"))
                                {
                                    data = new StringBuilder();
                                    writer.WriteLine("354 go on");
                                }
                                else if (data == null || line == ".")
                                {
                                    if (data != null)
                                        lock (Messages)
                                            Messages.Add(Decode(data.ToString()));
                                    data = null;
                                    writer.WriteLine("250 OK");
                                }
                                else
                                {
                                    data.AppendLine(line);
                                }
                            }
                            writer.WriteLine("221 bye");
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// A one-part message is given with its base64 body decoded.
            /// </summary>
            private static string Decode(string message)
            {
                // ReadLine strips line ends and AppendLine adds Environment.NewLine, so where that
                // is \n the empty line between headers and body shows as \n\n.
                int body = message.IndexOf("\n\n");
                // Multipart and non-base64 messages, and ones with no blank line, are kept as
                // sent.
                if (!message.Contains("Content-Transfer-Encoding: base64") || message.Contains("multipart") || body < 0)
                    return message;
                // The base64 body lines are joined before decoding, so body lines SGVs and bG8=
                // decode to Hello.
                return message.Substring(0, body + 2) + Encoding.UTF8.GetString(Convert.FromBase64String(message.Substring(body + 2).Replace("\n", "")));
            }

            public string[] Received
            {
                // Returns a copy taken under the lock, so callers can index it while the server
                // adds messages.
                get { lock (Messages) return Messages.ToArray(); }
            }

            public void Dispose()
            {
                m_listener.Stop();
            }
        }

        /// <summary>
        /// A plug-in whose every member throws; placed ahead of the email plug-in, it lets the
        /// arriving alarm mail show that the manager still reaches the plug-ins after it.
        /// </summary>
        private class ThrowingPlugin : IELUSBRTPlugin
        {
            public string PluginId { get { return "throws"; } }
            public void DeviceConnected() { throw new InvalidOperationException(); }
            public void DeviceDisconnected() { throw new InvalidOperationException(); }
            public void DeviceDataRecived(object sender, ELUSBDataEventArgs e) { throw new InvalidOperationException(); }
            public void AlarmNotification(object sender, ELUSBNotificationEventArgs e) { throw new InvalidOperationException(); }
            public void DailyActivityLogSend(object sender, ELUSBRTDailyActivityMailNotification e) { throw new InvalidOperationException(); }
            public void ShowSettings(IWin32Window owner) { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// Turns the plug-in on with an address and the loopback server; the port is stored as an
        /// invariant-culture string, as the dialog stores it.
        /// </summary>
        private static void EnableEmail(int port)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(EmailKey))
            {
                key.SetValue("Enable Email", "1");
                key.SetValue("EmailId", "keeper@localhost");
                key.SetValue("SMTP Server", "127.0.0.1");
                key.SetValue("SMTP Port", port.ToString(CultureInfo.InvariantCulture));
            }
        }

        [Fact]
        public void EmailSettingsAreSavedWhereTheLoggerReadsThem()
        {
            using (ProgramHarness app = new ProgramHarness())
            {
                app.Call("settingsItem_Click", null, EventArgs.Empty);
                // Runs the dialog twice, first with an address and then with it empty. The empty
                // address must remove EmailId and turn IsMailSettingsEnabled false, while the
                // other values stay.
                for (int i = 0; i < 2; i++)
                {
                    // The dialog is modal, so the button click is posted and the test waits for
                    // the form.
                    app.Post(() => ProgramHarness.AllControls(app.Graph).OfType<Button>().First(b => b.Text == "Email Configuration").PerformClick());
                    Form dialog = app.WaitForForm("Email Configuration");
                    app.Ui(() =>
                    {
                        ProgramHarness.AllControls(dialog).OfType<CheckBox>().First().Checked = true;
                        dialog.Controls.Find("Email ID", false)[0].Text = i == 0 ? "keeper@localhost" : "";
                        dialog.Controls.Find("SMTP Server", false)[0].Text = "127.0.0.1";
                        dialog.Controls.Find("SMTP Port", false)[0].Text = "2525";
                    });
                    app.Click(dialog, "OK");
                    ProgramHarness.WaitFor(() => !app.IsFormOpen("Email Configuration"));
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(EmailKey))
                    {
                        Assert.Equal(new object[] { "1", "127.0.0.1", "2525" }, new[] { key.GetValue("Enable Email"), key.GetValue("SMTP Server"), key.GetValue("SMTP Port") });
                        Assert.Equal(i == 0 ? "keeper@localhost" : null, key.GetValue("EmailId"));
                    }
                    Assert.Equal(i == 0, app.Call("IsMailSettingsEnabled"));
                }
            }
        }

        [Fact]
        public void AlarmIsMailedOnceAndReArmedByANormalReading()
        {
            using (SmtpServer smtp = new SmtpServer())
            using (ProgramHarness app = new ProgramHarness())
            {
                EnableEmail(smtp.Port);
                ((IList)ProgramHarness.Get(app.Graph.PM, "m_listPlugins")).Insert(0, new ThrowingPlugin());
                // A 24 °C high limit makes the 25.0 reading an alarm.
                app.Graph.HighTemperatureAlarmValue = 24;
                app.PlugAndLog("25.0,50");
                // After three seconds of alarm readings only one mail may have arrived, so the
                // alarm is mailed once while it lasts.
                Thread.Sleep(3000);
                ProgramHarness.WaitFor(() => smtp.Received.Length == 1);
                string mail = smtp.Received[0];
                Assert.Contains("Subject: TempElertUSB alarm", mail);
                // The mail carries today's date as month/day/year.
                Assert.Contains(DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), mail);
                Assert.Contains("Temperature: 25.0", mail);
                Assert.Contains("Humidity: 50 %RH", mail);
                Assert.Contains("High temperature alarm", mail);
                Assert.DoesNotContain("Low temperature alarm", mail);

                // A 20.0 reading is normal, so no mail follows, but it re-arms the alarm so that
                // 26.0 sends a second mail.
                File.AppendAllText(app.DeviceFile, "20.0,50\n");
                Thread.Sleep(1500);
                Assert.Single(smtp.Received);
                File.AppendAllText(app.DeviceFile, "26.0,50\n");
                ProgramHarness.WaitFor(() => smtp.Received.Length == 2);
                Assert.Contains("Temperature: 26.0", smtp.Received[1]);
                ProgramHarness.WaitFor(() => ProgramHarness.DataRows(ProgramHarness.SessionFile).Last().Contains(",26.0,"));
            }
        }

        [Theory]
        [InlineData("en-US")]
        [InlineData("de-DE")]
        public void DailyActivityLogIsMailedWhenTheDateChanges(string culture)
        {
            // The program's threads take the culture.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.GetCultureInfo(culture);
            try
            {
                using (SmtpServer smtp = new SmtpServer())
                using (ProgramHarness app = new ProgramHarness())
                {
                    EnableEmail(smtp.Port);
                    // Turns on the daily activity log before the first reading.
                    app.Graph.CheckDailyActivityLog = true;
                    app.PlugAndLog("21.5,45");
                    // The last reading was yesterday: the next row crosses midnight.
                    ProgramHarness.Set(app.Tray, "m_dtPrevoiusDateTime", DateTime.Now.AddDays(-1));
                    File.AppendAllText(app.DeviceFile, "22.5,47\n");
                    ProgramHarness.WaitFor(() => smtp.Received.Length == 1);

                    // Log file names use an en-US day, month name and two-digit year whatever the
                    // thread culture; running under de-DE as well checks this.
                    string yesterday = "EL-USB-RTDailyActivityLogFile_" + DateTime.Now.AddDays(-1).ToString("dd MMM yy", CultureInfo.GetCultureInfo("en-us")) + ".txt";
                    string mail = smtp.Received[0];
                    Assert.Contains("Subject: TempElertUSB daily activity log", mail);
                    Assert.Contains(yesterday, mail);
                    string[] log = File.ReadAllLines(Path.Combine(ProgramHarness.AppData, yesterday));
                    // The fourth line of yesterday's log is its signed maximum, and its last row
                    // is the reading carried to 23:59:59.
                    Assert.Equal("Maximum Temperature = +21.5", log[3]);
                    Assert.Contains(" 23:59:59,21.5,", log.Last());
                    string today = Path.Combine(ProgramHarness.AppData, "EL-USB-RTDailyActivityLogFile_" + DateTime.Now.ToString("dd MMM yy", CultureInfo.GetCultureInfo("en-us")) + ".txt");
                    ProgramHarness.WaitFor(() => File.Exists(today) && ProgramHarness.Lines(today).Any(l => l.Contains(",22.5,")));
                    // Today's log has the same reading at 00:00:00 on its twelfth line.
                    Assert.Contains(" 00:00:00,21.5,", ProgramHarness.Lines(today)[11]);
                }
            }
            finally
            {
                // Null restores the default, so later tests' threads take the system culture.
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
        }
    }
}
