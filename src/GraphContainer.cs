/*
 * Builds the graph window in code: a menu whose items mostly forward to the owning tray form, a
 * status line, and tabs for the simple view (three value boxes over a rolling graph), the detailed
 * view (the whole session file graphed) and the settings page. The tray form feeds readings
 * through PlotBarGraph and PlotRollingGraph, which queue control updates with BeginInvoke. The
 * public alarm and unit fields are plain values: LoadSettings fills them from the registry at
 * construction, and Update_Click replaces and saves them. LoadDetailedView holds m_EvtFileLock
 * reset while it reads the file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ELUSBRTGraphControl;
using ELUSBRTPrintLibrary;
using Microsoft.Win32;

namespace ELUSBRT
{
    /// <summary>
    /// The graph window: current values, rolling and detailed graphs, settings, printing.
    /// Readings arrive on the tray form's reader thread, so every control change is marshalled
    /// to the UI thread; the settings stay in fields that the reader thread reads.
    /// </summary>
    public class GraphContainer : Form
    {
        /// <summary>
        /// Key under HKEY_CURRENT_USER; every value is a string, with flags as "1" or "0" and
        /// limits as invariant-culture decimal text.
        /// </summary>
        private const string SettingsKey = "Software\\Lansano Electronics Ltd.\\EL-USB-RT\\Settings";
        /// <summary>
        /// Must equal the email plug-in's PluginId; PluginManager matches it ignoring case, and
        /// when no loaded plug-in has it the Email Configuration button does nothing.
        /// </summary>
        private const string EmailPluginId = "{525FE74B-5172-4788-ADAA-EEE8FFD8A30D}";

        #region Variable Declaration
        /// <summary>
        /// Loads the plug-ins once, when the window is created; the Email Configuration button
        /// opens settings through it.
        /// </summary>
        public ELUSBRTPluginManager.PluginManager PM;
        // Reset while the detailed view reads the session file; the logger waits for it.
        public ManualResetEvent m_EvtFileLock = new ManualResetEvent(true);
        /// <summary>
        /// Set when the detailed view was reached by double-clicking the rolling graph, and cleared
        /// whenever the simple view is selected.
        /// </summary>
        public bool bDoubleClick;
        public PanelTabControl panelTabControl;
        public ToggleTabControl toggleTabControl;
        public ToolStripMenuItem printPreviewMenuItem, printMenuItem;
        private ToolStripMenuItem enableMonitoringMenuItem, disableMonitoringMenuItem, saveDataMenuItem, currentDataMenuItem;
        private Label labelStatus;
        private GraphControl rollingGraph, detailedGraph;
        private ProgressBar barTemperature, barHumidity, barDewPoint;
        private Label labelTemperature, labelHumidity, labelDewPoint;
        private RadioButton radioCelsius, radioFahrenheit;
        private CheckBox checkHighTemperature, checkLowTemperature, checkHighRH, checkLowRH, checkHighDewPoint, checkLowDewPoint, checkThresholdDewPoint;
        private NumericUpDown numHighTemperature, numLowTemperature, numHighRH, numLowRH, numHighDewPoint, numLowDewPoint, numThresholdDewPoint;
        private CheckBox checkMuteAlarm, checkNoBackup, checkDailyActivityLog;
        /// <summary>
        /// Volatile, so a read on one thread sees the latest value written on another without a
        /// lock.
        /// </summary>
        private volatile string m_strCurrentFileName;
        /// <summary>
        /// Seconds between rolling-graph points; 1 until SetDelayForGraph changes it.
        /// </summary>
        private int m_nGraphDelay = 1;
        /// <summary>
        /// MinValue makes the first reading always pass the delay check in PlotRollingGraph.
        /// </summary>
        private DateTime m_dtLastRollingPoint = DateTime.MinValue;
        // The unit that the limits on the Settings tab are shown in.
        private bool m_bSettingsInCelsius = true;
        #endregion

        #region Settings
        public bool IsCelcius = true;
        /// <summary>
        /// Each limit has an off value outside any real reading (300, -300, 200, -1): ShowLimit
        /// shows a limit that holds its off value as unticked, and Update_Click stores the off
        /// value when the box is unticked.
        /// </summary>
        public decimal HighTemperatureAlarmValue = 300, LowTemperatureAlarmValue = -300;
        public decimal HighRHAlarmValue = 200, LowRHAlarmValue = -1;
        public decimal HighDewPointAlarmValue = 300, LowDewPointAlarmValue = -300, ThresholdDewPointValue = -300;
        public bool MuteAlarm, NoBackup, CheckDailyActivityLog;
        #endregion

        public GraphContainer()
        {
            // Plug-ins first, then the controls, then LoadSettings, which writes into controls
            // that InitializeComponent creates.
            PM = new ELUSBRTPluginManager.PluginManager();
            InitializeComponent();
            LoadSettings();
        }

        public string CurrentFileName
        {
            get { return m_strCurrentFileName; }
            set { m_strCurrentFileName = value; }
        }

        #region Menu state
        public bool EnableMonitoring
        {
            // These properties touch menu items, so like any control access they must run on the
            // UI thread.
            get { return enableMonitoringMenuItem.Enabled; }
            set { enableMonitoringMenuItem.Enabled = value; }
        }

        public bool DisableMonitoring
        {
            get { return disableMonitoringMenuItem.Enabled; }
            set { disableMonitoringMenuItem.Enabled = value; }
        }

        public bool SaveData
        {
            get { return saveDataMenuItem.Enabled; }
            set { saveDataMenuItem.Enabled = value; }
        }

        public bool CurrentData
        {
            get { return currentDataMenuItem.Enabled; }
            set { currentDataMenuItem.Enabled = value; }
        }

        public bool DeviceConnected
        {
            // The state is read back from the status text, so the getter only recognises the two
            // strings the setter writes.
            get { return labelStatus.Text == "Device connected"; }
            set { labelStatus.Text = value ? "Device connected" : "Device not connected"; }
        }
        #endregion

        #region Graphs
        /// <summary>
        /// Least number of seconds between two points of the rolling graph.
        /// </summary>
        public void SetDelayForGraph(int seconds)
        {
            // A value of 0 or less lets every reading through the check in PlotRollingGraph.
            m_nGraphDelay = seconds;
        }

        /// <summary>
        /// Shows the current temperature, humidity and dew point (°C in, display unit out).
        /// </summary>
        public void PlotBarGraph(float temperature, byte humidity, float dewPoint)
        {
            // BeginInvoke needs a window handle; readings that come before the handle exists are
            // dropped, not queued.
            if (!IsHandleCreated)
                return;
            BeginInvoke((MethodInvoker)delegate
            {
                // The unit is read when the queued delegate runs on the UI thread, so a unit
                // switch in between shows the new unit.
                ShowValue(barTemperature, labelTemperature, ToDisplayUnit(temperature), IsCelcius ? " °C" : " °F");
                ShowValue(barHumidity, labelHumidity, humidity, " %RH");
                ShowValue(barDewPoint, labelDewPoint, ToDisplayUnit(dewPoint), IsCelcius ? " °C" : " °F");
            });
        }

        public void PlotRollingGraph(float temperature, byte humidity)
        {
            DateTime now = DateTime.Now;
            // Example: with a 5-second delay and a reading each second, about every fifth reading
            // is plotted; the time is stamped when the reading arrives, not when it is drawn.
            if (!IsHandleCreated || now.Subtract(m_dtLastRollingPoint).TotalSeconds < m_nGraphDelay)
                return;
            m_dtLastRollingPoint = now;
            BeginInvoke((MethodInvoker)delegate
            {
                // The point stays in °C; the graph converts it for display.
                rollingGraph.AddPoint(new GraphPoint(now, temperature, humidity));
            });
        }

        private double ToDisplayUnit(float celsius)
        {
            // Example: 20 °C shows as 68 when the unit is °F.
            return IsCelcius ? celsius : 9.0 * celsius / 5.0 + 32;
        }

        /// <summary>
        /// Example: the temperature box has Tag -20 and Maximum 160, so 25.4 rounds to 25 and gives
        /// 45; -30 clamps to 0 and 200 to 160. In °F the displayed value is placed on that same
        /// range.
        /// </summary>
        private static void ShowValue(ProgressBar bar, Label label, double value, string unit)
        {
            // The bar counts from its lowest value (in Tag), as a bar cannot go below zero.
            bar.Value = (int)Math.Max(0, Math.Min(bar.Maximum, Math.Round(value) - (int)bar.Tag));
            // Invariant culture keeps a dot as the decimal point.
            label.Text = Math.Round(value, 1).ToString("0.0", CultureInfo.InvariantCulture) + unit;
        }

        /// <summary>
        /// Graphs the whole session file; the logger waits while the file is read.
        /// </summary>
        private void LoadDetailedView()
        {
            List<GraphPoint> points = new List<GraphPoint>();
            // A local copy, so the path checked is the same one opened even if the property
            // changes meanwhile.
            string strFileName = CurrentFileName;
            if (strFileName != null && File.Exists(strFileName))
            {
                // Reset before opening and Set in finally, so the logger is released even when
                // reading fails.
                m_EvtFileLock.Reset();
                try
                {
                    // FileShare.ReadWrite lets the file open while another handle still has it
                    // open for writing.
                    using (StreamReader reader = new StreamReader(new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            string[] fields = line.Split(',');
                            DateTime time;
                            float temperature, humidity;
                            // Only lines with exactly 11 comma-separated fields become points: the
                            // second must be an en-US timestamp, and the third and sixth must
                            // parse as temperature and humidity. Headers and malformed lines are
                            // skipped.
                            if (fields.Length == 11
                                && DateTime.TryParseExact(fields[1], "MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-us"), DateTimeStyles.None, out time)
                                && float.TryParse(fields[2], NumberStyles.Any, CultureInfo.GetCultureInfo("en-us"), out temperature)
                                && float.TryParse(fields[5], NumberStyles.Any, CultureInfo.GetCultureInfo("en-us"), out humidity))
                            {
                                points.Add(new GraphPoint(time, temperature, humidity));
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    m_EvtFileLock.Set();
                }
            }
            // Outside the if, so a missing file clears the graph; after a read error, the points
            // read before it are still shown.
            detailedGraph.SetPoints(points);
        }

        private void RollingGraph_DoubleClick(object sender, EventArgs e)
        {
            // Set before switching views, so whatever handles the switch can see that it came from
            // a double-click.
            bDoubleClick = true;
            toggleTabControl.DetailedViewSelected_Click(sender, e);
        }
        #endregion

        #region Menu handlers
        private ELUSBRT TrayForm
        {
            // The cast needs Owner to be the ELUSBRT tray form; every forwarding menu item calls
            // through it.
            get { return (ELUSBRT)Owner; }
        }

        private void Print_Click(object sender, EventArgs e)
        {
            try
            {
                // Prints whichever view is showing.
                GraphControl graph = toggleTabControl.IsDetailedView ? detailedGraph : rollingGraph;
                GraphPrinter printer = new GraphPrinter(graph, "EL-USB-RT " + (toggleTabControl.IsDetailedView ? "Detailed View" : "Simple View"));
                // Both menu items share this handler; the sender tells them apart.
                if (sender == printPreviewMenuItem)
                    printer.PrintPreview(this);
                else
                    printer.Print();
            }
            catch (Exception ex)
            {
                // Print errors are shown to the user instead of being thrown.
                MessageBox.Show(this, "Failed to print: " + ex.Message, "TempElertUSB");
            }
        }

        private void GraphContainer_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The window only hides; it lives as long as the tray form.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
        #endregion

        #region Settings handlers
        private void LoadSettings()
        {
            try
            {
                // With no key, the field defaults stay as they are.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKey))
                {
                    if (key != null)
                    {
                        // Decimal.Parse throws on unreadable text; the catch then keeps the values
                        // already read and leaves the rest at what they held.
                        IsCelcius = ReadFlag(key, "IsCelcius", true);
                        HighTemperatureAlarmValue = ReadValue(key, "HighTemperatureAlarmValue", 300);
                        LowTemperatureAlarmValue = ReadValue(key, "LowTemperatureAlarmValue", -300);
                        HighRHAlarmValue = ReadValue(key, "HighRHAlarmValue", 200);
                        LowRHAlarmValue = ReadValue(key, "LowRHAlarmValue", -1);
                        HighDewPointAlarmValue = ReadValue(key, "HighDewPointAlarmValue", 300);
                        LowDewPointAlarmValue = ReadValue(key, "LowDewPointAlarmValue", -300);
                        ThresholdDewPointValue = ReadValue(key, "ThresholdDewPointValue", -300);
                        MuteAlarm = ReadFlag(key, "MuteAlarm", false);
                        NoBackup = ReadFlag(key, "NoBackup", false);
                        CheckDailyActivityLog = ReadFlag(key, "CheckDailyActivityLog", false);
                    }
                }
            }
            catch (Exception)
            {
            }

            // The radios go first: selecting °F fires Unit_CheckedChanged, which converts the
            // default limits (30 becomes 86) and marks the tab as °F. ShowLimit then overwrites
            // ticked limits with the stored values, which are kept in the unit they were saved in.
            radioCelsius.Checked = IsCelcius;
            radioFahrenheit.Checked = !IsCelcius;
            // A limit at its off value leaves the box unticked and its number at the page default.
            ShowLimit(checkHighTemperature, numHighTemperature, HighTemperatureAlarmValue, 300);
            ShowLimit(checkLowTemperature, numLowTemperature, LowTemperatureAlarmValue, -300);
            ShowLimit(checkHighRH, numHighRH, HighRHAlarmValue, 200);
            ShowLimit(checkLowRH, numLowRH, LowRHAlarmValue, -1);
            ShowLimit(checkHighDewPoint, numHighDewPoint, HighDewPointAlarmValue, 300);
            ShowLimit(checkLowDewPoint, numLowDewPoint, LowDewPointAlarmValue, -300);
            ShowLimit(checkThresholdDewPoint, numThresholdDewPoint, ThresholdDewPointValue, -300);
            checkMuteAlarm.Checked = MuteAlarm;
            checkNoBackup.Checked = NoBackup;
            checkDailyActivityLog.Checked = CheckDailyActivityLog;
            // Both graphs draw in the loaded unit.
            rollingGraph.IsCelsius = detailedGraph.IsCelsius = IsCelcius;
        }

        private static bool ReadFlag(RegistryKey key, string name, bool defaultValue)
        {
            object value = key.GetValue(name);
            // Any stored text other than "1" reads as false; a missing value gives the default.
            return value == null ? defaultValue : value.ToString() == "1";
        }

        private static decimal ReadValue(RegistryKey key, string name, decimal offValue)
        {
            object value = key.GetValue(name);
            // Parsed with the invariant culture, matching the format Update_Click writes.
            return value == null ? offValue : Decimal.Parse(value.ToString(), CultureInfo.InvariantCulture);
        }

        private static void ShowLimit(CheckBox check, NumericUpDown num, decimal value, decimal offValue)
        {
            check.Checked = value != offValue;
            if (value != offValue)
                num.Value = Math.Max(num.Minimum, Math.Min(num.Maximum, value));
        }

        /// <summary>
        /// Takes the settings from the Settings tab and saves them in the registry.
        /// </summary>
        private void Update_Click(object sender, EventArgs e)
        {
            // Limits are taken as shown on the tab, in the chosen unit, with no conversion to °C.
            IsCelcius = radioCelsius.Checked;
            // An unticked limit stores its off value.
            HighTemperatureAlarmValue = checkHighTemperature.Checked ? numHighTemperature.Value : 300;
            LowTemperatureAlarmValue = checkLowTemperature.Checked ? numLowTemperature.Value : -300;
            HighRHAlarmValue = checkHighRH.Checked ? numHighRH.Value : 200;
            LowRHAlarmValue = checkLowRH.Checked ? numLowRH.Value : -1;
            HighDewPointAlarmValue = checkHighDewPoint.Checked ? numHighDewPoint.Value : 300;
            LowDewPointAlarmValue = checkLowDewPoint.Checked ? numLowDewPoint.Value : -300;
            ThresholdDewPointValue = checkThresholdDewPoint.Checked ? numThresholdDewPoint.Value : -300;
            MuteAlarm = checkMuteAlarm.Checked;
            NoBackup = checkNoBackup.Checked;
            CheckDailyActivityLog = checkDailyActivityLog.Checked;
            // Setting IsCelsius repaints both graphs in the new unit.
            rollingGraph.IsCelsius = detailedGraph.IsCelsius = IsCelcius;

            try
            {
                // CreateSubKey opens the key or creates it; a registry error is ignored, and the
                // new values still apply to this session.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
                {
                    key.SetValue("IsCelcius", IsCelcius ? "1" : "0");
                    key.SetValue("HighTemperatureAlarmValue", HighTemperatureAlarmValue.ToString(CultureInfo.InvariantCulture));
                    key.SetValue("LowTemperatureAlarmValue", LowTemperatureAlarmValue.ToString(CultureInfo.InvariantCulture));
                    key.SetValue("HighRHAlarmValue", HighRHAlarmValue.ToString(CultureInfo.InvariantCulture));
                    key.SetValue("LowRHAlarmValue", LowRHAlarmValue.ToString(CultureInfo.InvariantCulture));
                    key.SetValue("HighDewPointAlarmValue", HighDewPointAlarmValue.ToString(CultureInfo.InvariantCulture));
                    key.SetValue("LowDewPointAlarmValue", LowDewPointAlarmValue.ToString(CultureInfo.InvariantCulture));
                    key.SetValue("ThresholdDewPointValue", ThresholdDewPointValue.ToString(CultureInfo.InvariantCulture));
                    key.SetValue("MuteAlarm", MuteAlarm ? "1" : "0");
                    key.SetValue("NoBackup", NoBackup ? "1" : "0");
                    key.SetValue("CheckDailyActivityLog", CheckDailyActivityLog ? "1" : "0");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Converts the temperature limits on the tab when the unit is switched; the dew-point
        /// threshold is a difference, so it is only scaled.
        /// </summary>
        private void Unit_CheckedChanged(object sender, EventArgs e)
        {
            // One switch raises CheckedChanged on both radios; this guard lets only the first
            // event convert.
            if (radioCelsius.Checked == m_bSettingsInCelsius)
                return;
            m_bSettingsInCelsius = radioCelsius.Checked;
            bool bToFahrenheit = !m_bSettingsInCelsius;
            foreach (NumericUpDown num in new NumericUpDown[] { numHighTemperature, numLowTemperature, numHighDewPoint, numLowDewPoint })
            {
                // Example: 30 °C becomes 86 °F, and 86 °F becomes 30 °C again; 10 °C becomes 50
                // °F.
                decimal value = bToFahrenheit ? num.Value * 9 / 5 + 32 : (num.Value - 32) * 5 / 9;
                // Rounded to one decimal and kept within -100 to 300.
                num.Value = Math.Max(num.Minimum, Math.Min(num.Maximum, Math.Round(value, 1)));
            }
            // Example: a threshold of 2 °C becomes 3.6 °F, and 3.6 becomes 2.0 again; humidity
            // limits are not touched.
            numThresholdDewPoint.Value = Math.Round(bToFahrenheit ? numThresholdDewPoint.Value * 9 / 5 : numThresholdDewPoint.Value * 5 / 9, 1);
        }

        private void EmailConfiguration_Click(object sender, EventArgs e)
        {
            // Shows nothing when no loaded plug-in has the id, since the false result is not
            // checked.
            PM.ShowPluginSettings(EmailPluginId, this);
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        /// WinForms docks controls in reverse order of adding. The fill panel is added before the
        /// status line and the menu so that those two take their space first, and the rolling graph
        /// is added before its value boxes for the same reason. File items start disabled until the
        /// tray form enables them through the menu-state properties.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            Text = "EL-USB-RT";
            Icon = global::ELUSBRT.Properties.Resources.EL_USB_RT;
            ClientSize = new Size(680, 520);
            StartPosition = FormStartPosition.CenterScreen;
            BackgroundImage = global::ELUSBRT.Properties.Resources.Image_formBgImage;
            FormClosing += new FormClosingEventHandler(GraphContainer_FormClosing);

            // Menu: every item runs the tray form's handler for the same job.
            MenuStrip menuStrip = new MenuStrip();
            menuStrip.BackgroundImage = global::ELUSBRT.Properties.Resources.menu_bg;
            ToolStripMenuItem fileMenu = new ToolStripMenuItem("File", global::ELUSBRT.Properties.Resources.menu_file);
            enableMonitoringMenuItem = new ToolStripMenuItem("Enable Monitoring", null, delegate (object s, EventArgs a) { TrayForm.enablemonitor_Click(s, a); });
            disableMonitoringMenuItem = new ToolStripMenuItem("Disable Monitoring", null, delegate (object s, EventArgs a) { TrayForm.disablemonitor_Click(s, a); });
            saveDataMenuItem = new ToolStripMenuItem("Save Data", null, delegate (object s, EventArgs a) { TrayForm.saveData_Click(s, a); });
            ToolStripMenuItem savedDataMenuItem = new ToolStripMenuItem("Export Saved Data to Excel", null, delegate (object s, EventArgs a) { TrayForm.savedDataToExcel_Click(s, a); });
            currentDataMenuItem = new ToolStripMenuItem("Export Current Data to Excel", null, delegate (object s, EventArgs a) { TrayForm.currentDataToExcel_Click(s, a); });
            printPreviewMenuItem = new ToolStripMenuItem("Print Preview", null, new EventHandler(Print_Click));
            printMenuItem = new ToolStripMenuItem("Print", null, new EventHandler(Print_Click));
            ToolStripMenuItem closeMenuItem = new ToolStripMenuItem("Close", null, delegate (object s, EventArgs a) { Hide(); });
            enableMonitoringMenuItem.Enabled = disableMonitoringMenuItem.Enabled = saveDataMenuItem.Enabled = false;
            currentDataMenuItem.Enabled = printPreviewMenuItem.Enabled = printMenuItem.Enabled = false;
            fileMenu.DropDownItems.AddRange(new ToolStripItem[] {
                enableMonitoringMenuItem, disableMonitoringMenuItem, saveDataMenuItem, savedDataMenuItem,
                currentDataMenuItem, printPreviewMenuItem, printMenuItem, closeMenuItem });
            ToolStripMenuItem helpMenu = new ToolStripMenuItem("Help", global::ELUSBRT.Properties.Resources.menu_help);
            helpMenu.DropDownItems.Add(new ToolStripMenuItem("About TempElertUSB", null, delegate (object s, EventArgs a) { TrayForm.aboutBoxItem_Click(s, a); }));
            menuStrip.Items.AddRange(new ToolStripItem[] { fileMenu, helpMenu });

            labelStatus = new Label();
            labelStatus.Dock = DockStyle.Bottom;
            labelStatus.Height = 22;
            DeviceConnected = false;

            panelTabControl = new PanelTabControl();
            panelTabControl.Dock = DockStyle.Fill;
            toggleTabControl = new ToggleTabControl();
            toggleTabControl.Dock = DockStyle.Fill;
            toggleTabControl.SimpleViewSelected += delegate { bDoubleClick = false; };
            toggleTabControl.DetailedViewSelected += delegate { LoadDetailedView(); };
            panelTabControl.RealTimePage.Controls.Add(toggleTabControl);

            // Simple View: the three current-value boxes above the rolling graph.
            Panel panelBoxes = new Panel();
            panelBoxes.Dock = DockStyle.Top;
            panelBoxes.Height = 90;
            panelBoxes.Controls.Add(CreateValueBox("Temperature", global::ELUSBRT.Properties.Resources.temp_box_new, 10, -20, 140, out barTemperature, out labelTemperature));
            panelBoxes.Controls.Add(CreateValueBox("Humidity", global::ELUSBRT.Properties.Resources.humid_box_new1, 230, 0, 100, out barHumidity, out labelHumidity));
            panelBoxes.Controls.Add(CreateValueBox("Dew Point", global::ELUSBRT.Properties.Resources.dew_box_new, 450, -60, 140, out barDewPoint, out labelDewPoint));
            rollingGraph = new GraphControl();
            rollingGraph.Dock = DockStyle.Fill;
            rollingGraph.MaxPoints = 300;
            rollingGraph.DoubleClick += new EventHandler(RollingGraph_DoubleClick);
            toggleTabControl.SimpleViewPage.Controls.Add(rollingGraph);
            toggleTabControl.SimpleViewPage.Controls.Add(panelBoxes);
            detailedGraph = new GraphControl();
            detailedGraph.Dock = DockStyle.Fill;
            toggleTabControl.DetailedViewPage.Controls.Add(detailedGraph);

            InitializeSettingsPage(panelTabControl.SettingsPage);

            Controls.Add(panelTabControl);
            Controls.Add(labelStatus);
            Controls.Add(menuStrip);
            MainMenuStrip = menuStrip;
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Example: a Temperature box with min -20 and max 140 gets a bar with Tag -20 and Maximum
        /// 160.
        /// </summary>
        private static GroupBox CreateValueBox(string text, Image image, int x, int min, int max, out ProgressBar bar, out Label label)
        {
            GroupBox box = new GroupBox();
            box.Text = text;
            box.BackgroundImage = image;
            box.Location = new Point(x, 4);
            box.Size = new Size(210, 80);
            bar = new ProgressBar();
            // Tag keeps the lowest value as a boxed int, which ShowValue reads back with an (int)
            // cast.
            bar.Tag = min;
            // Maximum is the width of the range, since the bar itself starts at 0.
            bar.Maximum = max - min;
            bar.Location = new Point(10, 22);
            bar.Size = new Size(190, 18);
            label = new Label();
            label.Name = text;
            label.Font = new Font("Tahoma", 12F, FontStyle.Bold);
            label.Location = new Point(10, 46);
            label.Size = new Size(190, 26);
            box.Controls.Add(bar);
            box.Controls.Add(label);
            return box;
        }

        /// <summary>
        /// Builds the Settings tab top to bottom, with y tracking the next free row.
        /// </summary>
        private void InitializeSettingsPage(Panel page)
        {
            radioCelsius = new RadioButton();
            radioCelsius.Text = "°C";
            radioCelsius.Location = new Point(20, 12);
            radioCelsius.Width = 60;
            radioFahrenheit = new RadioButton();
            radioFahrenheit.Text = "°F";
            radioFahrenheit.Location = new Point(90, 12);
            radioFahrenheit.Width = 60;
            page.Controls.Add(radioCelsius);
            page.Controls.Add(radioFahrenheit);

            int y = 45;
            // Each limit row is 30 pixels tall; the last argument is the number shown until a
            // stored limit replaces it.
            AddLimit(page, "High temperature alarm", -100, 300, 1, 30, ref y, out checkHighTemperature, out numHighTemperature);
            AddLimit(page, "Low temperature alarm", -100, 300, 1, 10, ref y, out checkLowTemperature, out numLowTemperature);
            AddLimit(page, "High humidity alarm (%RH)", 0, 100, 0, 70, ref y, out checkHighRH, out numHighRH);
            AddLimit(page, "Low humidity alarm (%RH)", 0, 100, 0, 30, ref y, out checkLowRH, out numLowRH);
            AddLimit(page, "High dew point alarm", -100, 300, 1, 20, ref y, out checkHighDewPoint, out numHighDewPoint);
            AddLimit(page, "Low dew point alarm", -100, 300, 1, 0, ref y, out checkLowDewPoint, out numLowDewPoint);
            AddLimit(page, "Dew point threshold", 0, 100, 1, 2, ref y, out checkThresholdDewPoint, out numThresholdDewPoint);
            checkMuteAlarm = AddCheck(page, "Mute alarm", ref y);
            checkNoBackup = AddCheck(page, "Do not ask to save data", ref y);
            checkDailyActivityLog = AddCheck(page, "Daily activity log", ref y);
            // Attached only after every number box exists, since the handler converts them.
            radioCelsius.CheckedChanged += new EventHandler(Unit_CheckedChanged);
            radioFahrenheit.CheckedChanged += new EventHandler(Unit_CheckedChanged);

            Button buttonEmail = new Button();
            buttonEmail.Text = "Email Configuration";
            buttonEmail.Image = global::ELUSBRT.Properties.Resources.btn_emailConfiguration;
            // Both buttons sit just below the last row.
            buttonEmail.Location = new Point(20, y + 5);
            buttonEmail.Size = new Size(150, 28);
            buttonEmail.Click += new EventHandler(EmailConfiguration_Click);
            page.Controls.Add(buttonEmail);
            Button buttonUpdate = new Button();
            buttonUpdate.Text = "Update";
            buttonUpdate.Image = global::ELUSBRT.Properties.Resources.btn_update;
            buttonUpdate.Location = new Point(190, y + 5);
            buttonUpdate.Size = new Size(100, 28);
            buttonUpdate.Click += new EventHandler(Update_Click);
            page.Controls.Add(buttonUpdate);
        }

        /// <summary>
        /// Adds a tick box and a number box on the same row; the tick box says whether the limit is
        /// on.
        /// </summary>
        private static void AddLimit(Panel page, string text, int min, int max, int decimals, decimal value, ref int y, out CheckBox check, out NumericUpDown num)
        {
            check = AddCheck(page, text, ref y);
            num = new NumericUpDown();
            num.Name = text;
            num.Minimum = min;
            num.Maximum = max;
            num.DecimalPlaces = decimals;
            // With one decimal place the arrows step by 0.1, otherwise by 1.
            num.Increment = decimals == 0 ? 1 : 0.1m;
            // Set after Minimum and Maximum so the default lies within range.
            num.Value = value;
            // check.Top is this row's position, since AddCheck has already moved y on.
            num.Location = new Point(240, check.Top);
            num.Width = 80;
            page.Controls.Add(num);
        }

        private static CheckBox AddCheck(Panel page, string text, ref int y)
        {
            CheckBox check = new CheckBox();
            check.Text = text;
            check.Location = new Point(20, y);
            check.Width = 210;
            page.Controls.Add(check);
            // Moves y to the next row, 30 pixels down.
            y += 30;
            return check;
        }
        #endregion
    }
}
