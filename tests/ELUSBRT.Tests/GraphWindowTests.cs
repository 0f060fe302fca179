/*
 * Drives the tray program's graph window through ProgramHarness, which runs the tray form on a UI
 * thread of its own. Every control read or change goes through app.Ui, and handlers that open
 * modal dialogs go through Post so the test thread can answer them. Each test plugs in a reading
 * and waits for the session file to log it. It then checks what the window shows or does: current
 * values and the rolling graph, the detailed view loaded from the session file, saved and
 * converted settings, alarm beeps, the File menu and printing.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ELUSBRT;
using ELUSBRTGraphControl;
using Microsoft.Win32;
using Xunit;

namespace TrayTests
{
    /// <summary>
    /// The graph window: views, settings, alarms, its menu and printing.
    /// </summary>
    public class GraphWindowTests
    {
        /// <summary>
        /// Reads the graph's private point list by reflection; the tests call it inside app.Ui so
        /// the list is read on the window's thread.
        /// </summary>
        private static int PointCount(GraphControl graph)
        {
            return ((ICollection)ProgramHarness.Get(graph, "m_listPoints")).Count;
        }

        /// <summary>
        /// Ticks the checkbox captioned with the limit's name and sets the NumericUpDown of the
        /// same name, both found by searching every nested control of the window. First throws if
        /// either control is missing.
        /// </summary>
        private static void Check(ProgramHarness app, string limit, decimal value)
        {
            GraphContainer graph = app.Graph;
            app.Ui(() =>
            {
                NumericUpDown num = ProgramHarness.AllControls(graph).OfType<NumericUpDown>().First(n => n.Name == limit);
                ProgramHarness.AllControls(graph).OfType<CheckBox>().First(c => c.Text == limit).Checked = true;
                num.Value = value;
            });
        }

        /// <summary>
        /// Clicks the settings page's Update button; the tests do this before reading the saved
        /// values back or expecting the alarm to follow them.
        /// </summary>
        private static void Update(ProgramHarness app)
        {
            app.Ui(() => ProgramHarness.AllControls(app.Graph).OfType<Button>().First(b => b.Text == "Update").PerformClick());
        }

        [Fact]
        public void OpenGraphDataShowsTheCurrentValuesAndTheRollingGraph()
        {
            using (ProgramHarness app = new ProgramHarness())
            {
                app.PlugAndLog("25.0,50");
                app.Call("graphData_Click", null, EventArgs.Empty);
                GraphContainer graph = app.Graph;
                // Opening the graph lands on the real-time panel and the simple view.
                Assert.True(app.Ui(() => graph.Visible && graph.panelTabControl.RealTimePage.Visible && graph.toggleTabControl.SimpleViewPage.Visible));
                // The labels fill in after the window opens, so the test waits for the dew point;
                // 25.0 °C at 50 %RH gives a dew point of 13.9 °C.
                ProgramHarness.WaitFor(() => app.Ui(() => graph.Controls.Find("Dew Point", true)[0].Text) == "13.9 °C");
                Assert.Equal("25.0 °C", app.Ui(() => graph.Controls.Find("Temperature", true)[0].Text));
                Assert.Equal("50.0 %RH", app.Ui(() => graph.Controls.Find("Humidity", true)[0].Text));

                GraphControl rolling = (GraphControl)ProgramHarness.Get(graph, "rollingGraph");
                int before = app.Ui(() => PointCount(rolling));
                // Three seconds should add about one point a second; the range 2 to 4 leaves room
                // for timer slack.
                Thread.Sleep(3000);
                int added = app.Ui(() => PointCount(rolling)) - before;
                Assert.InRange(added, 2, 4);

                // Hiding the window and then double-clicking the tray icon must show the same
                // window again.
                app.Ui(() => graph.Hide());
                app.Call("notifyIcon_DoubleClick", null, EventArgs.Empty);
                Assert.True(app.Ui(() => graph.Visible));
            }
        }

        [Fact]
        public void DetailedViewGraphsTheWholeSessionFile()
        {
            using (ProgramHarness app = new ProgramHarness())
            {
                app.PlugAndLog("21.5,45");
                // A second device line gives the session file two rows, so the detailed graph has
                // more than the first reading to draw.
                File.AppendAllText(app.DeviceFile, "23.0,50\n");
                ProgramHarness.WaitFor(() => ProgramHarness.DataRows(ProgramHarness.SessionFile).Length >= 2);
                app.Call("graphData_Click", null, EventArgs.Empty);
                GraphContainer graph = app.Graph;
                GraphControl detailed = (GraphControl)ProgramHarness.Get(graph, "detailedGraph");

                // OnDoubleClick is protected, so it is invoked by reflection on the UI thread;
                // this switches the window to the detailed view.
                app.Ui(() => ProgramHarness.Get(graph, "rollingGraph").GetType().GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(ProgramHarness.Get(graph, "rollingGraph"), new object[] { EventArgs.Empty }));
                Assert.True(app.Ui(() => graph.toggleTabControl.DetailedViewPage.Visible && graph.bDoubleClick));
                int rows = ProgramHarness.DataRows(ProgramHarness.SessionFile).Length;
                // The detailed graph holds the whole session; one row fewer is allowed because a
                // new row may be logged between the load and the count.
                Assert.InRange(app.Ui(() => PointCount(detailed)), rows - 1, rows);
                // WaitOne(0) returns at once; true shows the file-lock event is set again after
                // the detailed graph has read the file.
                Assert.True(graph.m_EvtFileLock.WaitOne(0));

                // Reopening the graph keeps the detailed view; only the simple-view tab returns to
                // the simple view and clears bDoubleClick.
                app.Call("graphData_Click", null, EventArgs.Empty);
                Assert.True(app.Ui(() => graph.toggleTabControl.DetailedViewPage.Visible));
                app.Ui(() => graph.toggleTabControl.SimpleViewSelected_Click(null, EventArgs.Empty));
                Assert.True(app.Ui(() => graph.toggleTabControl.SimpleViewPage.Visible && !graph.bDoubleClick));
            }
        }

        [Fact]
        public void SettingsAreSavedConvertedAndFollowed()
        {
            using (ProgramHarness app = new ProgramHarness())
            {
                app.Call("settingsItem_Click", null, EventArgs.Empty);
                GraphContainer graph = app.Graph;
                Assert.True(app.Ui(() => graph.Visible && graph.panelTabControl.SettingsPage.Visible));
                // Limits are entered in °C. Switching the unit to °F converts them on screen at
                // once, so 35 °C shows as 95 (35 × 9/5 + 32).
                Check(app, "High temperature alarm", 35);
                Check(app, "Low humidity alarm (%RH)", 20);
                app.Ui(() => ProgramHarness.AllControls(graph).OfType<RadioButton>().First(r => r.Text == "°F").Checked = true);
                Assert.Equal(95m, app.Ui(() => ProgramHarness.AllControls(graph).OfType<NumericUpDown>().First(n => n.Name == "High temperature alarm").Value));
                // This checkbox sets NoBackup, which the second harness reads back.
                app.Ui(() => ProgramHarness.AllControls(graph).OfType<CheckBox>().First(c => c.Text == "Do not ask to save data").Checked = true);
                Update(app);
                Assert.False(graph.IsCelcius);
                Assert.Equal(95m, graph.HighTemperatureAlarmValue);
                // Limits left unchecked read back as 300 for a high limit and -300 for a low one.
                Assert.Equal(300m, graph.HighDewPointAlarmValue);

                app.PlugAndLog("25.0,50");
                app.Call("notifyIcon_MouseMove", null, null);
                // The tray tooltip shows the reading in °F, rounded to whole degrees: 25 °C is 77
                // °F and the 13.9 °C dew point is 57 °F.
                Assert.Equal("TempElertUSB\n77 °F \n50 %RH \n57 °F", app.Ui(() => ((NotifyIcon)app.Get("notifyIcon")).Text));
                ProgramHarness.WaitFor(() => app.Ui(() => graph.Controls.Find("Temperature", true)[0].Text) == "77.0 °F");
                // The file keeps °C: the high limit column is 35.0, the low RH column 20.
                Assert.Equal("35.0,,50,,20", string.Join(",", ProgramHarness.DataRows(ProgramHarness.SessionFile)[0].Split(',').Skip(3).Take(5)));
            }
            // Passing false keeps the folders and registry from the first run, so the settings
            // must load back as saved, the unchecked low limit included.
            using (ProgramHarness app = new ProgramHarness(false))
            {
                Assert.False(app.Graph.IsCelcius);
                Assert.Equal(95m, app.Graph.HighTemperatureAlarmValue);
                Assert.Equal(20m, app.Graph.LowRHAlarmValue);
                Assert.Equal(-300m, app.Graph.LowTemperatureAlarmValue);
                Assert.True(app.Graph.NoBackup);
            }
        }

        [Fact]
        public void AlarmBeepsAtMostEveryFiveSecondsUnlessMuted()
        {
            // The program writes each beep as one line to the file named by ELUSBRT_BEEP_LOG;
            // finally clears the variable so later tests do not log beeps.
            string beeps = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("ELUSBRT_BEEP_LOG", beeps);
            try
            {
                using (ProgramHarness app = new ProgramHarness())
                {
                    app.Call("settingsItem_Click", null, EventArgs.Empty);
                    Check(app, "High temperature alarm", 20);
                    Update(app);
                    app.PlugAndLog("25.0,50");
                    // A 20 °C limit with a 25 °C reading alarms at once; over seven seconds, a
                    // five-second spacing allows exactly two beeps.
                    Thread.Sleep(7000);
                    Assert.Equal(new[] { "500 300", "500 300" }, File.ReadAllLines(beeps));

                    app.Ui(() => ProgramHarness.AllControls(app.Graph).OfType<CheckBox>().First(c => c.Text == "Mute alarm").Checked = true);
                    Update(app);
                    // The log is emptied after muting, so it shows only beeps made while muted;
                    // there must be none, yet rows must keep being logged.
                    File.WriteAllText(beeps, "");
                    int rows = ProgramHarness.DataRows(ProgramHarness.SessionFile).Length;
                    File.AppendAllText(app.DeviceFile, "26.0,50\n");
                    Thread.Sleep(6000);
                    Assert.Empty(File.ReadAllLines(beeps));
                    Assert.True(ProgramHarness.DataRows(ProgramHarness.SessionFile).Length > rows);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("ELUSBRT_BEEP_LOG", null);
            }
        }

        [Fact]
        public void FileMenuRunsTheTrayJobsAndFollowsTheirState()
        {
            using (ProgramHarness app = new ProgramHarness())
            {
                GraphContainer graph = app.Graph;
                ToolStripMenuItem[] items = app.Ui(() => ((ToolStripMenuItem)graph.MainMenuStrip.Items[0]).DropDownItems.OfType<ToolStripMenuItem>().ToArray());
                Func<string, ToolStripMenuItem> item = text => items.First(i => i.Text == text);
                // With no device plugged in, the monitoring, save and print items start disabled.
                Assert.False(app.Ui(() => item("Disable Monitoring").Enabled || item("Save Data").Enabled || item("Print").Enabled));

                app.PlugAndLog("21.5,45");
                Assert.True(app.Ui(() => item("Disable Monitoring").Enabled && item("Save Data").Enabled && item("Export Current Data to Excel").Enabled && item("Print Preview").Enabled));
                // Disable Monitoring opens the modal save prompt, so it is posted and answered No
                // from the test thread. The wait ends when both the tray's and the window's enable
                // items turn on.
                app.Post(() => item("Disable Monitoring").PerformClick());
                app.AnswerSavePrompt("No");
                ProgramHarness.WaitFor(() => app.Ui(() => ((ToolStripMenuItem)app.Get("enableMonitorItem")).Enabled && item("Enable Monitoring").Enabled));
                Assert.Equal(2, ProgramHarness.DataRows(ProgramHarness.SessionFile).Length);

                // The first item of the second top-level menu opens the About box.
                app.Post(() => ((ToolStripMenuItem)graph.MainMenuStrip.Items[1]).DropDownItems[0].PerformClick());
                Form about = app.WaitForForm("About TempElertUSB");
                app.Click(about, "OK");

                app.Call("graphData_Click", null, EventArgs.Empty);
                // Close only hides the window and does not dispose it, so graphData_Click shows
                // the same instance again.
                app.Ui(() => item("Close").PerformClick());
                Assert.False(app.Ui(() => graph.Visible || graph.IsDisposed));
                app.Call("graphData_Click", null, EventArgs.Empty);
                Assert.True(app.Ui(() => graph.Visible));
            }
        }

        /// <summary>
        /// The box around a page's ink (dark pixels), in fractions of the page.
        /// </summary>
        private static RectangleF InkBox(int width, int height, Func<int, int, bool> dark)
        {
            // The box starts inverted and each dark pixel widens it, so a page with no ink returns
            // (1, 1, 0, 0). Edges are pixel indices: on a 100 × 200 page, ink spanning x 10–89 and
            // y 20–179 gives 0.1, 0.1, 0.89, 0.895.
            int left = width, top = height, right = 0, bottom = 0;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    if (dark(x, y))
                    {
                        left = Math.Min(left, x);
                        top = Math.Min(top, y);
                        right = Math.Max(right, x);
                        bottom = Math.Max(bottom, y);
                    }
            return RectangleF.FromLTRB((float)left / width, (float)top / height, (float)right / width, (float)bottom / height);
        }

        [Fact]
        public void PrintPutsThePreviewedPageOnPaper()
        {
            // The home folder is the sixth field of the user's entry in the system account file;
            // printed pages are expected as PDF files in its PDF folder.
            string home = File.ReadAllLines("/etc/passwd").Select(l => l.Split(':')).First(f => f[0] == Environment.UserName)[5];
            string pdfFolder = Path.Combine(home, "PDF");
            // Starting one second back admits a file whose write time is stamped slightly before
            // this moment.
            DateTime start = DateTime.Now.AddSeconds(-1);
            using (ProgramHarness app = new ProgramHarness())
            {
                app.PlugAndLog("21.5,45");
                app.Call("graphData_Click", null, EventArgs.Empty);
                app.Ui(() => app.Graph.printMenuItem.PerformClick());
                FileInfo pdf = null;
                // Waits up to 60 s for a PDF written since the start and over 1000 bytes, then one
                // second more so the writer can finish the file.
                ProgramHarness.WaitFor(() => Directory.Exists(pdfFolder) && (pdf = new DirectoryInfo(pdfFolder).GetFiles("*.pdf").FirstOrDefault(f => f.LastWriteTime >= start && f.Length > 1000)) != null, 60);
                Thread.Sleep(1000);
                string pgm = Path.Combine(Path.GetTempPath(), "elusbrt-page-" + Guid.NewGuid());
                // Renders the page at 30 dpi in grey to one PGM file. Its header holds the magic,
                // width, height and maximum value, and the pixels are its last width × height
                // bytes, one byte each.
                System.Diagnostics.Process.Start("pdftoppm", "-r 30 -gray -singlefile \"" + pdf.FullName + "\" " + pgm).WaitForExit();
                byte[] data = File.ReadAllBytes(pgm + ".pgm");
                string[] header = System.Text.Encoding.ASCII.GetString(data, 0, 20).Split(new[] { ' ', '\n' }, 5);
                int width = int.Parse(header[1]), height = int.Parse(header[2]), offset = data.Length - width * height;
                // A byte below 160 of 255 here and a brightness below 0.63 in the preview are the
                // same dark threshold (160 / 255 ≈ 0.627).
                RectangleF printed = InkBox(width, height, (x, y) => data[offset + y * width + x] < 160);

                // The preview dialog is modal, so it is posted. Its document is then printed again
                // to a preview controller, and the first page is scaled to the PDF's pixel size.
                app.Post(() => app.Graph.printPreviewMenuItem.PerformClick());
                Form preview = app.WaitForForm("EL-USB-RT Simple View");
                RectangleF previewed = app.Ui(() =>
                {
                    PrintDocument document = ((PrintPreviewDialog)preview).Document;
                    PreviewPrintController controller = new PreviewPrintController();
                    document.PrintController = controller;
                    document.Print();
                    using (Bitmap page = new Bitmap(controller.GetPreviewPageInfo()[0].Image, width, height))
                        return InkBox(width, height, (x, y) => page.GetPixel(x, y).GetBrightness() < 0.63f);
                });
                app.Ui(() => preview.Close());
                // Each edge of the printed ink must lie within 2% of the page of the matching
                // previewed edge.
                foreach (float[] edge in new[] { new[] { printed.Left, previewed.Left }, new[] { printed.Top, previewed.Top }, new[] { printed.Right, previewed.Right }, new[] { printed.Bottom, previewed.Bottom } })
                    Assert.InRange(edge[0], edge[1] - 0.02f, edge[1] + 0.02f);
            }
        }
    }
}
