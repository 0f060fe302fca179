/*
 * Tests that drive the tray program through ProgramHarness, which starts the form, reads and calls
 * its private members by name, feeds readings by appending to the device file and answers its
 * dialogs. Results are checked in the session file, the rotated and archived files, the menu state
 * and the registry. The program logs on its own schedule, so each test polls with WaitFor or
 * sleeps before asserting rather than reading at once. Control reads go through app.Ui.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using TrayForm = ELUSBRT.ELUSBRT;

namespace TrayTests
{
    /// <summary>
    /// Start, logging of a device session, the save prompt, Save Data, the command-line
    /// arguments and the about box.
    /// </summary>
    public class TrayProgramTests
    {
        [Fact]
        public void StartShowsTheTrayMenu()
        {
            using (ProgramHarness app = new ProgramHarness())
            {
                ContextMenuStrip menu = (ContextMenuStrip)app.Get("contextMenuStrip");
                // Assert.Equal compares element by element, so both the text and the order of the
                // menu items are checked.
                Assert.Equal(new[] { "Enable Monitoring", "Disable Monitoring", "Save Data", "Export Data to Excel", "Settings", "About TempElertUSB", "Open Graph Data", "Exit" },
                    app.Ui(() => menu.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray()));
                Assert.True(app.Ui(() => ((NotifyIcon)app.Get("notifyIcon")).Visible));
            }
        }

        [Fact]
        public void MissingRequiredFileShowsItsNameAndOpensNoForm()
        {
            // The test host's folder holds none of the program's files, so the first one checked
            // is reported.
            string message = null;
            // The timer is created on the test's own thread so that its ticks run inside the
            // message loop the entry point starts there.
            System.Windows.Forms.Timer watcher = null;
            Thread main = new Thread(delegate ()
            {
                watcher = new System.Windows.Forms.Timer();
                watcher.Interval = 200;
                watcher.Tick += delegate
                {
                    // Polling every 200 ms finds the message box by title, reads its private
                    // msgbox_text and closes it; without the close the entry point would not
                    // return and Join would time out.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "TempElertUSB");
                    if (box == null)
                        return;
                    message = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                    box.Close();
                };
                watcher.Start();
                // Runs the program's real Main with no arguments, as if it were started from the
                // shell.
                typeof(TrayForm).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is TrayForm);
            });
            // Windows Forms needs a single-threaded apartment on the thread that shows forms.
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            // The 20 second bound turns a hang into a failure.
            Assert.True(main.Join(20000));
            Assert.Equal("Required file not found : ELUSBRTEmailPlugin.dll", message);
        }

        [Fact]
        public void PluggedDeviceIsLoggedAndTheOldSessionsRotate()
        {
            using (ProgramHarness app = new ProgramHarness())
            {
                Directory.CreateDirectory(ProgramHarness.AppData);
                // Seeds two earlier sessions so that the rotation on plugging can be traced: the
                // current file becomes Previous and Previous becomes Previous_Previous.
                File.WriteAllText(ProgramHarness.SessionFile, "last session");
                File.WriteAllText(Path.Combine(ProgramHarness.AppData, "EL-USB-RT_Previous_Session.txt"), "session before");

                app.PlugAndLog("21.5,45");
                // The pauses let the logged time move on between readings, which the four numbered
                // rows below depend on.
                Thread.Sleep(2500);
                File.AppendAllText(app.DeviceFile, "22.0,50\n");
                ProgramHarness.WaitFor(() => ProgramHarness.DataRows(ProgramHarness.SessionFile).Any(r => r.Contains(",22.0,")));
                Thread.Sleep(2500);

                string[] lines = ProgramHarness.Lines(ProgramHarness.SessionFile);
                Assert.Equal("[MetaData]", lines[0]);
                Assert.StartsWith("Temperature\\Humidity Graph,Time,", lines[10]);
                string[] rows = lines.Skip(11).ToArray();
                // A run of one reading is its first row and one row whose time moves on.
                Assert.Equal(new[] { "1", "2", "3", "4" }, rows.Select(r => r.Split(',')[0]).ToArray());
                Assert.Equal(new[] { "21.5", "21.5", "22.0", "22.0" }, rows.Select(r => r.Split(',')[2]).ToArray());
                // From column 2 on: temperature, two blanks, humidity, two blanks, then a value
                // computed from the reading and written zero-padded as 009.1.
                Assert.Equal("21.5,,,45,,,009.1,,", string.Join(",", rows[0].Split(',').Skip(2)));
                Assert.Equal("last session", File.ReadAllText(Path.Combine(ProgramHarness.AppData, "EL-USB-RT_Previous_Session.txt")));
                Assert.Equal("session before", File.ReadAllText(Path.Combine(ProgramHarness.AppData, "EL-USB-RT_Previous_Previous_Session.txt")));
            }
        }

        [Fact]
        public void TooltipShowsTheCurrentValues()
        {
            using (ProgramHarness app = new ProgramHarness())
            {
                app.PlugAndLog("25.0,50");
                // The handler is called directly with null sender and args, so it must not touch
                // either.
                app.Call("notifyIcon_MouseMove", null, null);
                // 25.0 and 50 are shown without decimals, and the third line is a value computed
                // from the reading.
                Assert.Equal("TempElertUSB\n25 °C \n50 %RH \n13.9 °C", app.Ui(() => ((NotifyIcon)app.Get("notifyIcon")).Text));
            }
        }

        [Fact]
        public void DisableThenEnableMonitoringEndsTheSessionAndStartsANewOne()
        {
            using (ProgramHarness app = new ProgramHarness())
            {
                app.PlugAndLog("21.5,45");
                app.Post("disablemonitor_Click");
                // Disabling asks whether to save; answering No lets the session end with a first
                // and a final row.
                app.AnswerSavePrompt("No");
                ProgramHarness.WaitFor(() => !app.IsFormOpen("TempElertUSB"));
                Assert.Equal(2, ProgramHarness.DataRows(ProgramHarness.SessionFile).Length);
                Assert.True(app.Ui(() => ((ToolStripMenuItem)app.Get("enableMonitorItem")).Enabled));

                // Enabling starts a new session: the two-row file moves to Previous_Session and
                // the new file holds only the first reading.
                app.Call("enablemonitor_Click", null, EventArgs.Empty);
                ProgramHarness.WaitFor(() => File.Exists(Path.Combine(ProgramHarness.AppData, "EL-USB-RT_Previous_Session.txt")));
                ProgramHarness.WaitFor(() => ProgramHarness.DataRows(ProgramHarness.SessionFile).Length == 1);
                Assert.Equal(2, ProgramHarness.DataRows(Path.Combine(ProgramHarness.AppData, "EL-USB-RT_Previous_Session.txt")).Length);
                Assert.False(app.Ui(() => ((ToolStripMenuItem)app.Get("enableMonitorItem")).Enabled));
            }
        }

        [Fact]
        public void SaveDataWritesTheComputedHeaderAndRemembersTheFolder()
        {
            using (ProgramHarness app = new ProgramHarness())
            {
                app.PlugAndLog("20.0,40");
                // Two readings give known extremes. Temperature averages (20.0 + 24.0) / 2 = 22.00
                // and humidity (40 + 60) / 2 = 50.0.
                File.AppendAllText(app.DeviceFile, "24.0,60\n");
                ProgramHarness.WaitFor(() => ProgramHarness.DataRows(ProgramHarness.SessionFile).Length >= 2);
                string saved = Path.Combine(Path.GetTempPath(), "elusbrt-saved-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(saved);
                string file = Path.Combine(saved, "session.txt");

                app.Post("saveData_Click");
                app.ChooseFile("Save As...", file);
                // Waits for the last summary line, so that a file that is only partly written is
                // not read.
                ProgramHarness.WaitFor(() => File.Exists(file) && File.ReadAllText(file).Contains("Average Humidity = 50.0"));

                string[] lines = ProgramHarness.Lines(file);
                // The start time in the header must equal the time of the first data row, in the
                // same MM/dd/yyyy HH:mm:ss format.
                DateTime started = DateTime.ParseExact(lines[1].Substring("Started = ".Length), "MM/dd/yyyy HH:mm:ss", null);
                Assert.Equal(ProgramHarness.DataRows(file)[0].Split(',')[1], started.ToString("MM/dd/yyyy HH:mm:ss"));
                Assert.Matches("^Duration = 000:00:0[0-9]$", lines[2]);
                // File.ReadAllLines keeps the blank line after [/End MetaData]; Lines(file)[10] is
                // the column header, so Lines drops that blank.
                Assert.Equal(new[] { "Maximum Temperature = +24.0", "Minimum Temperature = +20.0", "Average Temperature = +22.00",
                    "Maximum Humidity = 60", "Minimum Humidity = 40", "Average Humidity = 50.0", "[/End MetaData]", "" },
                    File.ReadAllLines(file).Skip(3).Take(8).ToArray());
                Assert.StartsWith("Temperature\\Humidity Graph,Time,Celsius", lines[10]);
                // The folder chosen in the dialog is stored under the program's Settings key as
                // Saved Directory.
                Assert.Equal(saved, Registry.CurrentUser.OpenSubKey("Software\\Lansano Electronics Ltd.\\EL-USB-RT\\Settings").GetValue("Saved Directory"));
            }
        }

        [Fact]
        public void UnplugAndExitWriteAFinalRowAndAskToSave()
        {
            using (ProgramHarness app = new ProgramHarness())
            {
                app.PlugAndLog("21.5,45");
                // Unplugging ends the session with a final row that repeats the last reading:
                // temperature in column 2 and humidity in column 5.
                app.Unplug();
                app.AnswerSavePrompt("No");
                string[] rows = ProgramHarness.DataRows(ProgramHarness.SessionFile);
                Assert.Equal(2, rows.Length);
                Assert.Equal("21.5", rows[1].Split(',')[2]);
                Assert.Equal("45", rows[1].Split(',')[5]);
                // With no device the Save Data item is disabled.
                Assert.False(app.Ui(() => ((ToolStripMenuItem)app.Get("saveDataItem")).Enabled));

                app.Plug("21.5,45");
                ProgramHarness.WaitFor(() => ProgramHarness.DataRows(ProgramHarness.SessionFile).Length == 1);
                // Exit also asks to save, then disposes the tray form and writes the closing row,
                // so the second session again has two rows.
                app.Post("exitItem_Click");
                app.AnswerSavePrompt("No");
                ProgramHarness.WaitFor(() => app.Tray.IsDisposed);
                ProgramHarness.WaitFor(() => ProgramHarness.DataRows(ProgramHarness.SessionFile).Length == 2);
            }
        }

        [Fact]
        public void DebugArgumentCopiesEveryReadingAndFileLimitOrSevenDaysArchiveTheSession()
        {
            // Arguments come in name-value pairs: Debug stands alone, and fileLimit is followed by
            // its count.
            using (ProgramHarness app = new ProgramHarness("Debug", "fileLimit", "5"))
            {
                app.PlugAndLog("21.5,45");
                for (int i = 0; i < 5; i++)
                {
                    // Five more readings about 1.3 s apart bring the session past a limit of five
                    // rows, so it is archived to Documents with exactly five data rows.
                    File.AppendAllText(app.DeviceFile, (22 + i) + ".0,45\n");
                    Thread.Sleep(1300);
                }
                ProgramHarness.WaitFor(() => Directory.Exists(ProgramHarness.Documents) && Directory.GetFiles(ProgramHarness.Documents, "EL-USB-RT_*.txt").Length == 1);
                string archive = Directory.GetFiles(ProgramHarness.Documents, "EL-USB-RT_*.txt")[0];
                Assert.Equal(5, ProgramHarness.DataRows(archive).Length);
                Assert.DoesNotContain("xx", File.ReadAllText(archive));
                Assert.True(ProgramHarness.DataRows(ProgramHarness.SessionFile).Length < 5);
                // In debug mode every reading read from the device is also copied, oldest first,
                // to CheckFileELUSBRT.txt, so the file outgrows the session.
                string[] debug = ProgramHarness.Lines(Path.Combine(ProgramHarness.AppData, "CheckFileELUSBRT.txt"));
                Assert.True(debug.Length > 20);
                Assert.EndsWith(",21.5,45", debug[0]);
            }
            using (ProgramHarness app = new ProgramHarness("fileLimit", "many"))
            {
                // A fileLimit value that is not a number leaves the limit at 31999.
                Assert.Equal(31999, app.Get("m_iFileLimit"));
            }
            // Seven days on, from a current folder where no file can be made.
            string cwd = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = "/proc";
                using (ProgramHarness app = new ProgramHarness())
                {
                    app.PlugAndLog("21.5,45");
                    // Moving the file start time back seven days triggers archiving even though
                    // the row limit is not reached. Here the archive lands in AppData under the
                    // EL-USB-RT_??_ pattern.
                    ProgramHarness.Set(app.Tray, "m_dtFileTime", DateTime.Now.AddDays(-7));
                    ProgramHarness.WaitFor(() => Directory.GetFiles(ProgramHarness.AppData, "EL-USB-RT_??_*.txt").Length == 1);
                    File.AppendAllText(app.DeviceFile, "22.0,45\n");
                    // Logging carries on in the new session after the archive is made.
                    ProgramHarness.WaitFor(() => ProgramHarness.DataRows(ProgramHarness.SessionFile).Any(r => r.Contains(",22.0,")));
                }
            }
            finally
            {
                // The current folder is process-wide, so it is restored even when an assertion
                // fails.
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void AboutOpensTheAboutBox()
        {
            using (ProgramHarness app = new ProgramHarness())
            {
                // Post queues the click so the test thread stays free to find and close the modal
                // about box.
                app.Post("aboutBoxItem_Click");
                Form about = app.WaitForForm("About TempElertUSB");
                Assert.Contains("TempElertUSB", app.Ui(() => ProgramHarness.AllControls(about).Select(c => c.Text).ToArray()));
                app.Click(about, "OK");
                ProgramHarness.WaitFor(() => !app.IsFormOpen("About TempElertUSB"));
            }
        }
    }
}
