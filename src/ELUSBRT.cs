/*
 * Runs a hidden tray form that reads temperature and humidity through USBComponent on a background
 * thread and appends each reading to a session file in the local application-data folder. Each
 * reading is written as an 11-field comma-separated row, and the same reading also drives the
 * graph window, the alarm checks and the notifications passed to objGraphPage.PM. Device connect
 * and disconnect events, the tray menu and the Windows end-session message start or stop that
 * thread; every stop appends one last row, closes the file and may offer to save a copy. The
 * session file opens with a placeholder metadata block that WriteMetaDataInFile later overwrites
 * with statistics from CalculateMinMaxValue. The file rolls over after seven days or at a row
 * limit, and when the daily-log option and the email settings are both on, a separate daily file
 * is kept and sent at each change of day. The reader thread and the UI handlers share the file
 * streams, the serial counter and the last-reading fields.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using System.Collections.Generic;

using System.Diagnostics;
using System.Runtime.InteropServices;
using EL_USB_RT_USBLib;
using Microsoft.Win32;
using ELUSBRTMessageBox;
using System.IO;
using ELUSBRTPluginManager;
namespace ELUSBRT
{
    /// <summary>
    /// Tray form that monitors the device and logs its data.
    /// </summary>
    /// 
    public class ELUSBRT : System.Windows.Forms.Form
    {
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripMenuItem enableMonitorItem;
        private System.Windows.Forms.ToolStripMenuItem disableMonitorItem;
        private System.Windows.Forms.ToolStripMenuItem exitItem;
        private System.Windows.Forms.ToolStripMenuItem saveDataItem;
        private System.Windows.Forms.ToolStripMenuItem graphDataItem;
        private System.Windows.Forms.ToolStripMenuItem excelGraphItem;
        private System.Windows.Forms.ToolStripMenuItem settingsItem;
        private System.Windows.Forms.ToolStripMenuItem savedDataToExcelItem;
        private System.Windows.Forms.ToolStripMenuItem currentDataToExcelItem;
        private System.Windows.Forms.ToolStripMenuItem aboutBoxItem;
        /// <summary>
        /// Background thread running ThreadProcess. A new one is created on every connect or
        /// enable, and the old one is aborted before each closing row so the two threads never
        /// write to the session file at once.
        /// </summary>
        private System.Threading.Thread ProcessThread;
        /// <summary>
        /// Writer over fileStreamCurrentData for the live session file. WriteCurrentData flushes it
        /// after every row, so a later rewrite can seek the underlying stream without losing
        /// buffered text.
        /// </summary>
        public StreamWriter fileCurrentData;
        public FileStream fileStreamCurrentData;
        /// <summary>
        /// Paths of the live Current_Session file and its two rotated backups. ThreadProcess sets
        /// them; TakeBackup, SaveData, StartNewSession and the chart export use them.
        /// </summary>
        private string m_strDataFileName, m_strPreviousDataFileName, m_strPrevPreviousDataFileName;
        /// <summary>
        /// m_bDeviceRemoved starts true and is cleared on connect. Together with
        /// m_bMonitoringDisabled it decides whether exit and end-session write a closing row and
        /// prompt to save, and whether the tooltip shows readings.
        /// </summary>
        private bool m_bDeviceRemoved, m_bMonitoringDisabled;
        /// <summary>
        /// m_bSerialNoModified is set while a run of unchanged readings is folded into one
        /// rewritten row. It lets the next changed reading restore the serial that the rewrite took
        /// back.
        /// </summary>
        private bool m_bSetInitialDirectory, m_bSerialNoModified;
        /// <summary>
        /// m_n7DaysHours is the session age, in whole hours, at which DoSessionOverProcess rolls
        /// the file over.
        /// </summary>
        private int m_nSerialNo, m_n7DaysHours;
        /// <summary>
        /// Latest and previous temperature in °C. The value -300 means no reading, and
        /// WriteDataToFile compares against the previous value to choose between appending a row
        /// and rewriting one.
        /// </summary>
        private double m_dbTemperature, m_dbPreviousTemperature;
        /// <summary>
        /// Latest and previous humidity in %RH. The value 200 means no reading; these pair with the
        /// temperatures above.
        /// </summary>
        private byte m_byteHumidity, m_bytePreviousHumidity;
        /// <summary>
        /// Boxed time of the last beep. Null means there has been no beep yet, which
        /// IsNextBeepTimeReached treats as due.
        /// </summary>
        private object m_objLastBeepTime;
        /// <summary>
        /// Minimum number of seconds between two beeps.
        /// </summary>
        private int m_nNextBeepTime;
        /// <summary>
        /// m_lOverWriteCurrentDataOffset is the stream position just after the last changed row. A
        /// run of equal readings keeps rewriting a single row at this position.
        /// </summary>
        private long m_lOverWriteOffset, m_lOverWriteCurrentDataOffset;
        /// <summary>
        /// m_dtPrevoiusDateTime is the time of the last handled reading, and WriteCurrentData
        /// watches its day for a day change. m_dtPreviousWriteTime is the time of the last row
        /// actually written to the session file.
        /// </summary>
        private DateTime m_dtPrevoiusDateTime, m_dtPreviousWriteTime;
        /// <summary>
        /// m_dtFileTime is when the current session file was opened, which starts the seven-day
        /// count. m_dtDataTime is the time of the latest reading.
        /// </summary>
        private DateTime m_dtFileTime, m_dtDataTime;

        #region Variable Decalaration
        /// <summary>
        /// Stream and writer for today's daily activity file. They are opened at a day change, or
        /// again when that file reaches the row limit.
        /// </summary>
        private FileStream m_fStreamDailyActivityLog;
        private StreamWriter m_sWriterDailyActivityLog;
        /// <summary>
        /// Row counter inside the daily file. It restarts at 0 each time the file is recreated.
        /// </summary>
        private int m_iSerialNoDailyActivityLog;
        /// <summary>
        /// Session serial of the last row copied into the daily file. It stops a held row that is
        /// rewritten again and again from being copied more than once.
        /// </summary>
        private int preSerialNo;
        /// <summary>
        /// Fields of a recent session row split on commas. The synthesized 00:00:00 and 23:59:59
        /// rows reuse its limit and dew point fields (indices 3, 4 and 6 to 10).
        /// </summary>
        private string[] strWriteDataInDailyActivityLog;

        #endregion
        /// <summary>
        /// Device access object. It receives the window handle in OnHandleCreated, and WndProc
        /// passes it the window messages.
        /// </summary>
        private USBHidComponent USBComponent;
        /// <summary>
        /// Graph window that holds the display unit, the alarm limits, mirrors of the tray menu
        /// items and several flags. Most handlers use it without a null check, so it must exist
        /// from the constructor on.
        /// </summary>
        private GraphContainer objGraphPage = null;

        #region ObjectDeclaration
        /// <summary>
        /// These flags stop a second menu click from opening another About box or save dialog while
        /// one is already open.
        /// </summary>
        private bool m_bAboutBoxExist;
        private bool m_bSaveDataDialogExist;
        private AboutBox ab = null;
        private ELUSBRTTimer elusbrtTimerForm;
        #endregion
        /// <summary>
        /// Row count at which the session file, and separately the daily file, is restarted. It is
        /// 31999 unless SetFileLimit reads a value from the command line.
        /// </summary>
        private int m_iFileLimit;
        /// <summary>
        /// Check file opened by the constructor. ThreadProcess writes every valid reading to it,
        /// numbered by check_count, only when the command-line arguments contain "Debug".
        /// </summary>
        FileStream fStream;
        StreamWriter sWriter;
        int check_count;

        /// <summary>
        /// Latest dew point in °C. WriteCurrentData computes it; the tooltip, the bar graph and the
        /// alarm check read it.
        /// </summary>
        public double dbDewPoint = 0.0;

        /// <summary>
        /// One notification object reused for every reading. CheckForAlarmCondition overwrites its
        /// type fields, and ThreadProcess fills in the values before sending it.
        /// </summary>
        ELUSBRTPluginManager.ELUSBNotificationEventArgs elusbrtNotification = null;

        /// <summary>
        /// Native chart export. The flag asks for Fahrenheit and is passed as the negation of the
        /// graph page's Celsius setting.
        /// </summary>
        [DllImport("ELUSBRTExportToExcel.dll", SetLastError = true)]
        internal static extern void GenerateChart([MarshalAs(UnmanagedType.LPTStr)] string fileName, bool bGenChartWithFahrenheit);

        /// <summary>
        /// Win32 Beep: frequency in hertz, duration in milliseconds.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool Beep(Int32 freq, Int32 dur);

        /// <summary>
        /// Sets the no-reading markers and limits, prepares the data folder, deletes the error log
        /// and any daily activity files left from earlier runs, and wires the device and closing
        /// events. Any exception is swallowed, so a failure part way through leaves the later steps
        /// undone.
        /// </summary>
        public ELUSBRT()
        {
            try
            {
                #region Initialize

                // InitializeComponent creates USBComponent together with the other components, so
                // it must run before the device handlers are attached below.
                InitializeComponent();

                objGraphPage = new GraphContainer();

                elusbrtNotification = new ELUSBRTPluginManager.ELUSBNotificationEventArgs();

                m_dtPrevoiusDateTime = DateTime.Now;
                m_dtDataTime = DateTime.Now;
                m_dtPreviousWriteTime = DateTime.Now;
                m_objLastBeepTime = null;
                // IsNextBeepTimeReached spaces beeps at least five seconds apart.
                m_nNextBeepTime = 5;
                m_lOverWriteOffset = 0;
                m_n7DaysHours = 7 * 24; //number of hours in week

                dbDewPoint = 0.0;

                // Default row limit. SetFileLimit replaces it when the command line gives a valid
                // number.
                m_iFileLimit = 31999;
                SetFileLimit();

                m_bAboutBoxExist = false;
                m_bSaveDataDialogExist = false;
                // No device is assumed present until OnDeviceConnected clears this flag.
                m_bDeviceRemoved = true;
                m_bSetInitialDirectory = true;
                m_bSerialNoModified = false;

                m_nSerialNo = 0;
                // -300 and 200 are the no-reading markers tested by WriteDataToFile,
                // CheckForAlarmCondition and the daily log. Nothing is written or alarmed until
                // the first real reading arrives.
                m_dbTemperature = -300;
                m_byteHumidity = 200;

                m_dbPreviousTemperature = -300;
                m_bytePreviousHumidity = 200;
                preSerialNo = 0;
                #endregion

                #region Data folder

                string strFolderPath = 
                    Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                   
                strFolderPath += "\\EL-USB-RT";
                check_count = 0;

                if (!Directory.Exists(strFolderPath))
                {
                    Directory.CreateDirectory(strFolderPath);
                }

                // FileMode.Create empties the check file on every start. The file stays open for
                // the life of the form.
                fStream = new FileStream(strFolderPath+"\\CheckFileELUSBRT.txt",FileMode.Create, FileAccess.ReadWrite);
                sWriter = new StreamWriter(fStream);

                #endregion

                #region Delete Log Files and DailyActivityLogFile files
                string strFilePath = 
                    strFolderPath + "\\Error.log";
                // The error log in the application folder is removed on every start.
                if (File.Exists(strFilePath))
                {
                    File.Delete(strFilePath);
                }

                DirectoryInfo dir = new DirectoryInfo(strFolderPath);
                // WriteCurrentData creates a daily activity file again at the next change of day,
                // so none of these files survive a restart.
                foreach (FileInfo d in dir.GetFiles("EL-USB-RTDailyActivityLogFile*.*"))
                {
                    d.Delete(); //Delete all files which prefix with "EL-USB-RTDailyActivityLogFile"
                }
                #endregion

                #region Set handlers
                // These two events drive monitoring: a connect starts ThreadProcess, and a
                // disconnect stops it and closes the session file.
                USBComponent.OnELUSBRTDeviceConnected += new EventHandler(OnDeviceConnected);
                USBComponent.OnELUSBRTDeviceDisconnected += new EventHandler(OnDeviceDisconnected);
                objGraphPage.Owner = this;
                // Showing and then hiding the graph window creates its handle but keeps it
                // invisible until the user opens it.
                objGraphPage.Show();
                objGraphPage.Hide();
                this.FormClosing += new FormClosingEventHandler(OnFormClosingEvent);
                #endregion
            }

            catch (Exception)
            {

            }
        }


        #region FormClosingHandler 

        /// <summary>
        /// Never cancels a close, so the Close calls from the load handler and the Exit item always
        /// go through.
        /// </summary>
        private void OnFormClosingEvent(object sernder, FormClosingEventArgs e)
        {
            e.Cancel = false;
        }
        #endregion

        #region WndProc
        /// <summary>
        /// WndProc method is called when a windows message is passed to the application
        /// </summary>
        /// <param name="m">windows message</param>

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // When Windows asks to end the session, this stops monitoring the same way Exit does;
            // every other message follows the normal path.
            try
            {
                // WM_QUERYENDSESSION asks whether the Windows session may end. Answering 1 allows
                // it, and the handler uses that moment to finish the session file.
                int WM_QUERYENDSESSION = 0x0011;

                if (m.Msg == WM_QUERYENDSESSION)
                {
                    m.Result = new IntPtr(1);

                    // The reader thread is stopped before the final row and the close, so it
                    // cannot write at the same time.
                    if (ProcessThread != null)
                        ProcessThread.Abort();

                    // The counter is raised here and again inside WriteCurrentData, so the closing
                    // row gets the counter plus two. After a run of rewritten rows the counter
                    // sits one below the held row, so this is the number that follows the held
                    // row.
                    if (objGraphPage != null && !m_bDeviceRemoved)
                    {
                        m_nSerialNo++;
                        WriteCurrentData(0);
                    }

                    if (fileCurrentData != null)
                        fileCurrentData.Close();

                    if (fileStreamCurrentData != null)
                        fileStreamCurrentData.Close();

                    // With the counter at 0, the next session starts in the first-row branch of
                    // WriteDataToFile.
                    m_nSerialNo = 0;

                    // SessionGraphData.txt in the application folder is deleted whenever
                    // monitoring stops.
                    string strFilePath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) +
                        "\\EL-USB-RT\\SessionGraphData.txt";
                    if (File.Exists(strFilePath))
                        File.Delete(strFilePath);

                   
                    // The save prompt appears only when a device is present, monitoring is on and
                    // the graph page's NoBackup is off.
                    if (!m_bDeviceRemoved && !m_bMonitoringDisabled && objGraphPage != null && objGraphPage.NoBackup == false)
                    {
                        DialogResult result = CustomMessageBox.ShowCustomMessgeBox("Do you want to save data for current session?", "TempElertUSB", ELUSBRTMessageBox.CustomMessageBox.CustomMessageBoxButtons.YesNo);
                        if (result == DialogResult.Yes)
                        {
                            SaveData();
                        }
                    }
                }
                else
                {
                    // Every other message goes to the USB component before normal form handling.
                    // The end-session query is never passed to base.WndProc.
                    USBComponent.ProcessMessages(ref m);
                    base.WndProc(ref m);
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region OnHandleCreated
        /// <summary>
        /// OnHandleCreated method is called when handle is created
        /// </summary>
        /// <param name="e">event arguments</param>
        protected override void OnHandleCreated(EventArgs e)
        {
            try
            {
                base.OnHandleCreated(e);
                // The USB component needs a real window handle, so registration waits until base
                // has created it. Dispose reverses it with UnRegisterWindowsHandle.
                USBComponent.RegisterWindowsHandle(Handle);
            }
            catch (Exception)
            {

            }
        }

        #endregion

        #region Load handler
        /// <summary>
        /// ELUSBRT_Load method is called when this form is loaded
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">event arguments</param>
        private void ELUSBRT_Load(object sender, System.EventArgs e)
        {
            try
            {
                // A result of -1 means neither supported runtime was found; the message is shown
                // and the form closes, which OnFormClosingEvent never blocks.
                double vesion  = CheckDotNetVersion();

                if (vesion == -1)
                {
                    CustomMessageBox.ShowCustomMessgeBox("TempElertUSB needs .Net vesion 2.0", "TempElertUSB", ELUSBRTMessageBox.CustomMessageBox.CustomMessageBoxButtons.Ok);
                    Close();
                }

                // Keeps the 10×10 borderless form hidden, so only the tray icon is visible.
                Visible = false;
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region To check dot net version
        /// <summary>
        /// To check DotNet version
        /// </summary>
        /// <returns></returns>
        private double CheckDotNetVersion()
        {
            // Reads the runtime setup keys under HKEY_LOCAL_MACHINE. Returns 2 when the v2.0.50727
            // Install value is 1, otherwise 3 when the v3.0 InstallSuccess value is 1, and
            // otherwise -1.
            try
            {
                RegistryKey rk = Registry.LocalMachine;
                string subkey = @"Software\Microsoft\NET Framework Setup\NDP\v2.0.50727";
                string install = "Install";
                RegistryKey newKey = rk.OpenSubKey(subkey);
                int installed;

                if (newKey != null)
                {
                    // If the value is missing, GetValue returns null and the int unboxing throws.
                    // The catch then returns -1 without trying the next key.
                    installed = (int)newKey.GetValue(install);
                    if (installed == 1)
                    {
                        return (2);
                    }
                    else
                    {
                        rk.Close();
                    }
                }
                subkey = @"Software\Microsoft\NET Framework Setup\NDP\v3.0\Setup";
                install = "InstallSuccess";
                newKey = rk.OpenSubKey(subkey);
                int installSuccess;
                if (newKey != null)
                {
                    installSuccess = (int)newKey.GetValue(install);
                    if (installSuccess == 1)
                        return 3;
                    else
                        rk.Close();
                }
                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }
        #endregion

        #region Mouse Handlers
        /// <summary>
        /// OnMouseMove method is called when mouse move events occurs
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">event arguments</param>
        private void notifyIcon_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                // With no device or with monitoring off, the tooltip shows a fixed title instead
                // of the last values.
                if (m_bDeviceRemoved || m_bMonitoringDisabled)
                {
                    this.notifyIcon.Text = "TempElertUSB - Real time Temperature\\Humidity monitor";

                }
                else
                {
                    string str = "TempElertUSB" +"\n";

                    // Readings are in Celsius and are converted only for display. In Fahrenheit,
                    // 25.0 becomes 9 × 25 / 5 + 32 = 77.0.
                    if (objGraphPage.IsCelcius == true)
                    {
                        double dbTemp = Math.Round(m_dbTemperature, 1);

                        str += dbTemp.ToString();
                        str += " °C \n";
                    }
                    else
                    {
                        double dbTempF = Math.Round(9.0 * m_dbTemperature / 5.0 + 32, 1);

                        str += dbTempF.ToString();
                        str += " °F \n";
                    }

                    // Humidity is shown as a whole number, with no unit conversion.
                    str += m_byteHumidity.ToString();
                    str += " %RH \n";

                    if (objGraphPage.IsCelcius == true)
                    {
                        // dbDewPoint holds the value computed for the last row written, which may
                        // lag behind the very latest reading.
                        double dbDew = Math.Round(dbDewPoint, 1);

                        str += dbDew.ToString();
                        str += " °C";
                    }
                    else
                    {
                        double dbDewF = Math.Round(9.0 * dbDewPoint / 5.0 + 32, 1);
                        str += dbDewF.ToString();
                        str += " °F";
                    }
                    this.notifyIcon.Text = str;
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region event Handlers
        /// <summary>
        /// EnableMonitoring_Click method is called when "Enable Monitoring" menu item is selected
        /// </summary>
        /// <param name="Sender">object</param>
        /// <param name="e">event arguments</param>
        public void enablemonitor_Click(object Sender, System.EventArgs e)
        {
            try
            {
                // Restarts device reading and a new ThreadProcess. That thread rotates the old
                // session file with TakeBackup and then creates a new one with FileMode.Create.
                USBComponent.StartReadingFromDevice();
              
               
                    ProcessThread = new Thread(new ThreadStart(ThreadProcess));
                    ProcessThread.Start();
              
                // Each tray menu item and its mirror on the graph page are toggled together, so
                // both menus offer the same actions.
                enableMonitorItem.Enabled = false;
                objGraphPage.EnableMonitoring = false;
                disableMonitorItem.Enabled = true;
                objGraphPage.DisableMonitoring = true;
                m_bMonitoringDisabled = false;

                this.notifyIcon.ShowBalloonTip(1, "TempElertUSB", "Data monitoring enabled", ToolTipIcon.Info);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// DisableMonitoring_Click method is called when "Disable Monitoring" menu item is selected
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">event arguments</param>
        public void disablemonitor_Click(object Sender, System.EventArgs e)
        {
            try
            {
                // The thread is aborted before the closing row is written, so the two threads do
                // not write the session file at the same time.
                if (ProcessThread != null)
                    ProcessThread.Abort();
                USBComponent.StopReadingFromDevice();

                if (objGraphPage != null)
                {
                    // Appends a closing row with the last reading and the same serial handling as
                    // in WndProc.
                    m_nSerialNo++;
                    WriteCurrentData(0L);
                }

                if (fileCurrentData != null)
                    fileCurrentData.Close();

                if (fileStreamCurrentData != null)
                    fileStreamCurrentData.Close();

                // Resetting the counter makes the next ThreadProcess start from row 1.
                m_nSerialNo = 0;

                string strFilePath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) +
                        "\\EL-USB-RT\\SessionGraphData.txt";

                if (File.Exists(strFilePath))
                    File.Delete(strFilePath);

                enableMonitorItem.Enabled = true;
                objGraphPage.EnableMonitoring = true;
                disableMonitorItem.Enabled = false;
                objGraphPage.DisableMonitoring = false;
                m_bMonitoringDisabled = true;

                // Unlike Exit and end-session, this prompt does not depend on m_bDeviceRemoved.
                if (objGraphPage != null && objGraphPage.NoBackup == false)
                {
                    DialogResult result = CustomMessageBox.ShowCustomMessgeBox("Do you want to save data for the current session?", "TempElertUSB", ELUSBRTMessageBox.CustomMessageBox.CustomMessageBoxButtons.YesNo);
                    if (result == DialogResult.Yes)
                    {
                        SaveData();
                    }

                }
                this.notifyIcon.ShowBalloonTip(1, "TempElertUSB", "Data monitoring disabled", ToolTipIcon.Info);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// SaveData_Click method is called when "Save Data" menu item is selected
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">event arguments</param>
        public void saveData_Click(object Sender, System.EventArgs e)
        {
            SaveData();
        }

        /// <summary>
        /// Copies the live session file to a .txt file the user chooses and fills the copy's
        /// metadata block with statistics. It records the copy under the Saved Files registry key
        /// and stores the chosen folder as Saved Directory, which StartNewSession uses.
        /// m_bSaveDataDialogExist makes overlapping calls return at once, and any exception is
        /// shown to the user.
        /// </summary>
        private void SaveData()
        {
            try
            {
                if (!m_bSaveDataDialogExist)
                {
                    m_bSaveDataDialogExist = true;

                    string strFolderPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    strFolderPath += "\\EL-USB-RT";

                    if (!Directory.Exists(strFolderPath))
                    {
                        Directory.CreateDirectory(strFolderPath);
                    }

                    System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
                    dlg.Title = "Save As...";

                    // The Documents subfolder is suggested only the first time. After that,
                    // RestoreDirectory and the dialog keep the user's last choice.
                    if (m_bSetInitialDirectory)
                    {
                        dlg.InitialDirectory = strFolderPath;
                        m_bSetInitialDirectory = false;
                    }

                    dlg.Filter = "ELUSBRT Download Files (*.txt)|*.txt";
                    dlg.FilterIndex = 1;
                    dlg.RestoreDirectory = true;
                    // The suggested name uses the current time in en-US form: year, full month
                    // name and day, then hours, minutes and seconds separated by spaces.
                    dlg.FileName = "EL-USB-RT_" +
                        DateTime.Now.ToString("yyyy MMMM dd_HH mm ss", CultureInfo.GetCultureInfo("en-us")) + ".txt";

                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        m_bSaveDataDialogExist = false;

                        // Overwrites an existing file with the same name. The copy, not the live
                        // file, then gets its metadata filled in.
                        File.Copy(m_strDataFileName, dlg.FileName, true);

                        WriteMetaDataInFile(dlg.FileName);

                        WriteInRegisty(dlg.FileName);
                    }

                    // Saved Directory is the folder part of the dialog's file name.
                    // StartNewSession later copies rolled-over sessions into that folder.
                    RegistryKey rk = Registry.CurrentUser;
                    string subkey = "Software\\Lansano Electronics Ltd.\\EL-USB-RT\\Settings";
                    int i = dlg.FileName.LastIndexOf(Path.DirectorySeparatorChar);
                    string strDirPath = "";

                    if (i != -1)
                    {
                        strDirPath = dlg.FileName.Substring(0, i);
                    }
                    RegistryKey newKey = rk.CreateSubKey(subkey);

                    // A cancelled dialog keeps the suggested name, which has no folder.
                    if (newKey != null && i != -1)
                    {
                        newKey.SetValue("Saved Directory", strDirPath, RegistryValueKind.String);
                        newKey.Close();
                    }
                    m_bSaveDataDialogExist = false;
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                CustomMessageBox.ShowCustomMessgeBox("Data could not be saved. " + ex.Message, "TempElertUSB", ELUSBRTMessageBox.CustomMessageBox.CustomMessageBoxButtons.Ok);
            }
        }

        /// <summary>
        /// Adds one string value to the Saved Files key that names a saved copy. The value name is
        /// "File_" plus the current time to the second in en-US form, so two saves within the same
        /// second share a name and the later path replaces the earlier one. Failures are ignored.
        /// </summary>
        private void WriteInRegisty(string strFileName)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser;
                string subkey = "Software\\Lansano Electronics Ltd.\\EL-USB-RT\\Saved Files";
                string valueName = "File_" + DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-us"));
                RegistryKey newKey = rk.CreateSubKey(subkey);

                if (newKey != null)
                {
                    newKey.SetValue(valueName, strFileName, RegistryValueKind.String);
                    newKey.Close();
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region Graph Display Event handlers
        /// <summary>
        /// GraphData_Click method is called when "Open Graph" menu item is selected
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">event arguments</param>
        private void graphData_Click(object Sender, System.EventArgs e)
        {
            ShowGraph();
        }
        #endregion

        #region ShowGraph
        /// <summary>
        /// ShowGraph method shows graph window based on users selected chart view
        /// </summary>
        private void ShowGraph()
        {
            try
            {
                if (objGraphPage == null)
                    objGraphPage = new GraphContainer();

                // Unless the graph page's bDoubleClick is set, opening the graph first switches it
                // to the real-time tab in simple view.
                if (objGraphPage.bDoubleClick == false)
                {
                    ActivateRollingGraph();
                }
                objGraphPage.WindowState = FormWindowState.Normal;
                // Makes the real-time tab visible whichever path was taken above.
                objGraphPage.panelTabControl.VisibilityRealTimeTab = true;

                objGraphPage.Show();
                objGraphPage.BringToFront();
                objGraphPage.Activate();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Selects the real-time tab and the simple view by calling those controls' click handlers
        /// directly with a null sender and null arguments, so those handlers must accept nulls.
        /// </summary>
        private void ActivateRollingGraph()
        {
            try
            {
                objGraphPage.panelTabControl.MouseClick_RealTimeTab(null, null);
                objGraphPage.toggleTabControl.SimpleViewSelected_Click(null, null);
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region SavedDataToExcel event handler
        /// <summary>
        /// SavedDataToExcel_Click method is called when "Saved Data" submenu item is selected
        /// </summary>
        /// <param name="Sender">object</param>
        /// <param name="e">event arguments</param>

        public void savedDataToExcel_Click(object Sender, System.EventArgs e)
        {
            try
            {
                // The picker opens in the Documents subfolder, which is created first so
                // InitialDirectory points to an existing folder.
                string strFolderPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                strFolderPath += "\\EL-USB-RT";
                if (!Directory.Exists(strFolderPath))
                {
                    Directory.CreateDirectory(strFolderPath);
                }

                if (!Directory.Exists(strFolderPath))
                {
                    Directory.CreateDirectory(strFolderPath);
                }

                CustomizeOpenFileDialog.CustomizeOpenFileDialog csf = new CustomizeOpenFileDialog.CustomizeOpenFileDialog();

                csf.OpenDialog.Title = "Open";
                csf.StartLocation = CustomizeOpenFileDialog.Controls.AddonWindowLocation.ScreenCenter;
                csf.DefaultViewMode = CustomizeOpenFileDialog.OS.FolderViewMode.List;
                csf.OpenDialog.InitialDirectory = strFolderPath;
                csf.OpenDialog.Filter = "ELUSBRT Downloaded file (*.txt)|*.txt";
                csf.OpenDialog.RestoreDirectory = true;

                if (csf.ShowDialog(this) == DialogResult.OK)
                {
                    // create chart only if we have valid file
                    if (csf.bInvalidFile == true)
                    {
                        csf.bInvalidFile = false;
                        return;
                    }

                    // Charts the chosen file, asking for Fahrenheit when the graph page is not in
                    // Celsius. Exceptions from the native call are shown in a message box.
                    GenerateChart(csf.OpenDialog.FileName, (objGraphPage.IsCelcius == false));
                }
            }
            catch (Exception ex)
            {
                string strMsg = "Failed to export chart data: " + ex.Message;
                System.Windows.Forms.MessageBox.Show(strMsg);
            }
        }
        #endregion

        #region CurrentDataToExcel event handler
        /// <summary>
        /// CurrentDataToExcel_Click method is called when "Current Data" submenu item is selected
        /// </summary>
        /// <param name="Sender">object</param>
        /// <param name="e">event arguments</param>
        public void currentDataToExcel_Click(object Sender, System.EventArgs e)
        {
            try
            {
                // Charts the live session file. ThreadProcess sets m_strDataFileName; this menu
                // item starts disabled and only OnDeviceConnected enables it.
                GenerateChart(m_strDataFileName, (objGraphPage.IsCelcius == false));
            }
            catch (Exception ex)
            {
                string strMsg = "Failed to export chart data: " + ex.Message;
                System.Windows.Forms.MessageBox.Show(strMsg);
            }
        }
        #endregion

        #region Settings event handler
        /// <summary>
        /// Settings_Click method is called when Settings menu item is selected
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">event arguments</param>
        private void settingsItem_Click(object Sender, System.EventArgs e)
        {
            try
            {
                if (objGraphPage == null)
                    objGraphPage = new GraphContainer();

                // Calls the settings tab's click handler directly, then shows and focuses the
                // graph window.
                objGraphPage.panelTabControl.MouseClick_SettingsTab(null, null);
                objGraphPage.Show();
                objGraphPage.BringToFront();
                objGraphPage.Activate();
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region Exit event handler
        /// <summary>
        /// Exit_Click method is called when Exit menu item is selected
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">event arguments</param>
        private void exitItem_Click(object Sender, System.EventArgs e)
        {
            try
            {
                // Shuts down like the end-session path in WndProc: stop the thread, append a
                // closing row, close and forget the session, and maybe offer a save. Close is
                // called even if a step throws.
                if (ProcessThread != null)
                    ProcessThread.Abort();

                if (objGraphPage != null && !m_bDeviceRemoved)
                {
                    m_nSerialNo++;
                    WriteCurrentData(0);
                }

                if (fileCurrentData != null)
                    fileCurrentData.Close();

                if (fileStreamCurrentData != null)
                    fileStreamCurrentData.Close();

                m_nSerialNo = 0;

                string strFilePath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) +
                        "\\EL-USB-RT\\SessionGraphData.txt";
                if (File.Exists(strFilePath))
                        File.Delete(strFilePath);


                if (!m_bDeviceRemoved && !m_bMonitoringDisabled)
                {
                    if (objGraphPage != null && objGraphPage.NoBackup == false)
                    {
                        DialogResult result = CustomMessageBox.ShowCustomMessgeBox("Do you want to save data for current session?", "TempElertUSB", ELUSBRTMessageBox.CustomMessageBox.CustomMessageBoxButtons.YesNo);
                        if (result == DialogResult.Yes)
                        {
                            SaveData();
                        }
                    }

                    // With a device present and monitoring on, daily activity files are also
                    // deleted, the same cleanup the constructor does at start.
                    string strFolderPath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\EL-USB-RT";
                    DirectoryInfo dir = new DirectoryInfo(strFolderPath);
                    foreach (FileInfo d in dir.GetFiles("EL-USB-RTDailyActivityLogFile*.*")) 
                    {
                        d.Delete(); //Delete all files which prefix with "EL-USB-RTDailyActivityLogFile"
                    }
                }

                Close();
            }
            catch (Exception)
            {
                Close();
            }
        }
        #endregion

        #region About handler
        /// <summary>
        /// About_Click method is called when "About TempElertUSB" menu item is selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void aboutBoxItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The flag stays set while the modal dialog is open. A second request focuses the
                // existing box instead of opening another one.
                if (!m_bAboutBoxExist)
                {
                    m_bAboutBoxExist = true;

                    ab = new AboutBox();
                    ab.ShowDialog();
                    m_bAboutBoxExist = false;
                }
                else
                {
                    ab.Focus();
                    return;
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region Thread

        /// <summary>
        /// Reads data from the device and writes it in EL-USB-RT_Current_Session.txt file.
        /// </summary>
        private void ThreadProcess()
        {
            try
            {
                // Runs until aborted. It prepares a new session file, throws away the first
                // readings, and then for each reading writes it, plots it, checks alarms and may
                // beep.
                string strFolderPath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                strFolderPath += "\\EL-USB-RT";
                m_strDataFileName = strFolderPath + "\\EL-USB-RT_Current_Session.txt";
                m_strPreviousDataFileName = strFolderPath + "\\EL-USB-RT_Previous_Session.txt";
                m_strPrevPreviousDataFileName = strFolderPath + "\\EL-USB-RT_Previous_Previous_Session.txt";

                if (!Directory.Exists(strFolderPath))
                {
                    Directory.CreateDirectory(strFolderPath);
                }

                // TakeBackup moves any existing current file into the backup chain before
                // FileMode.Create empties that path.
                TakeBackup();
                objGraphPage.CurrentFileName = m_strDataFileName;
                // FileShare.ReadWrite lets other code open the live file while this stream writes
                // to it.
                fileStreamCurrentData = File.Open(m_strDataFileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                m_dtFileTime = DateTime.Now;
                fileCurrentData = new StreamWriter(fileStreamCurrentData);

                // Writes the placeholder metadata block, a blank line and the column header.
                // CalculateMinMaxValue skips these when it reads the file.
                AppendMetaDataSection(true);

                objGraphPage.SetDelayForGraph(1);

                /*Skip the First twenty sample*/
                double dbTemp = -300;
                byte byteHumi = 200;
                // These readings stay in the locals and never reach the fields, so nothing is
                // written, plotted or alarmed from them.
                for (int i = 0; i < 20; i++)
                {
                    USBComponent.GetDataFromDevice(ref dbTemp, ref byteHumi);
                }


                while (true)
                {
                    // Each pass handles one reading. The fields set here are also read on the UI
                    // thread by the tooltip and by the closing-row paths.
                    USBComponent.GetDataFromDevice(ref dbTemp, ref byteHumi);
                    m_dbTemperature = dbTemp;
                    m_byteHumidity = byteHumi;

                    m_dtDataTime = DateTime.Now;

                    // When "Debug" is among the command-line arguments, each valid reading is
                    // logged to the check file as serial, time, temperature with one decimal, and
                    // humidity.
                    if (Program.arrListCommandArg.Contains("Debug") && m_dbTemperature != -300 && m_byteHumidity != 200)
                    {
                        sWriter.WriteLine(++check_count + "," + m_dtDataTime.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-us")) + "," + m_dbTemperature.ToString("00.0", CultureInfo.GetCultureInfo("en-us")) + "," + m_byteHumidity.ToString(CultureInfo.GetCultureInfo("en-us")));
                        sWriter.Flush();
                    }

                    ELUSBDataEventArgs args = new ELUSBDataEventArgs();
                    args.IsCelsius = objGraphPage.IsCelcius;
                    args.MeasurementDateTime = m_dtDataTime;
                    args.RH = m_byteHumidity;
                    args.Temperature = (float)m_dbTemperature;

                    // Every reading, valid or not, goes to objGraphPage.PM before any file
                    // writing.
                    objGraphPage.PM.DeviceDataRecived(null, args);

                    // Waits, with no timeout, until the graph page's file-lock event is signaled
                    // before touching the session file.
                    objGraphPage.m_EvtFileLock.WaitOne();

                    WriteDataToFile();

                    // Only readings from -10 to 60 °C and 0 to 100 %RH are plotted. Readings
                    // outside that range are still written to the file unless they are the
                    // no-reading markers.
                    if (objGraphPage != null && ((float)m_dbTemperature >= -10 && (float)m_dbTemperature <= 60) && (m_byteHumidity >= 0 && m_byteHumidity <= 100))
                    {
                        objGraphPage.PlotBarGraph((float)m_dbTemperature, m_byteHumidity, (float)dbDewPoint);
                        objGraphPage.PlotRollingGraph((float)m_dbTemperature, m_byteHumidity);
                    }

                    // Updates the four type fields on the shared notification. The dbDewPoint used
                    // there comes from the row that WriteDataToFile may just have written.
                    CheckForAlarmCondition();

                    // When all four types are normal, no notification is sent and no beep sounds.
                    if (elusbrtNotification.RHType == ELUSBRTPluginManager.ELUSBDataType.RHNormal &&
                                elusbrtNotification.TemperatureType == ELUSBRTPluginManager.ELUSBDataType.TemperatureNormal
                                && elusbrtNotification.DewPointType == ELUSBRTPluginManager.ELUSBDataType.DewPointNormal
                                && elusbrtNotification.DewPointThresholdType == ELUSBRTPluginManager.ELUSBDataType.DewPointNormal)
                            continue;
                            else
                    {
                                elusbrtNotification.IsCelcius = objGraphPage.IsCelcius;
                                elusbrtNotification.MeasurementDateTime = m_dtDataTime;
                                elusbrtNotification.RH = m_byteHumidity;
                                elusbrtNotification.Temperature = (float)m_dbTemperature;
                                elusbrtNotification.DewPoint = (float)dbDewPoint;
                                elusbrtNotification.DewThresholdValue = (float)objGraphPage.ThresholdDewPointValue;

                                objGraphPage.PM.AlarmNotification(null, elusbrtNotification);

                                // A beep is due on the first alarm and then every m_nNextBeepTime
                                // seconds or more. The time is recorded even when muted, so
                                // unmuting does not beep at once.
                                bool bBeep = IsNextBeepTimeReached();

                                if (bBeep)
                                {
                                    if (!objGraphPage.MuteAlarm)
                                    {
                                        ELUSBRT.Beep(500, 300);
                                    }

                                    m_objLastBeepTime = DateTime.Now;
                                }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        #region DataLogging

        /// <summary>
        /// Appends a row when the reading changes, and keeps rewriting one held row while it stays
        /// the same, so a steady value costs only two rows. Trace from an empty file: reading A
        /// gives row 1 and the offset after it. An equal A a second later makes WriteCurrentData
        /// write row 2 at that offset, and the counter drops back to 1. A third A rewrites row 2
        /// with the newer time. Reading B then restores the counter to 2 and appends row 3 after
        /// the held row.
        /// </summary>
        private void WriteDataToFile()
        {
            if (m_dbTemperature != -300 && m_byteHumidity != 200)
            {
                // The seven-day check runs first, so when a rollover happens this reading becomes
                // the first row of the new file.
                DoSessionOverProcess();

                if (m_nSerialNo == 0)
                {
                    // m_lOverWriteOffset records where the first data row begins.
                    m_lOverWriteOffset = fileStreamCurrentData.Position;
                    WriteCurrentData(0);

                    m_dbPreviousTemperature = m_dbTemperature;
                    m_bytePreviousHumidity = m_byteHumidity;
                    m_dtPrevoiusDateTime = m_dtDataTime;
                    m_lOverWriteCurrentDataOffset = fileStreamCurrentData.Position;
                }
                else
                {
                    // Only the seconds component of the gap is tested, so a gap of 0.4 s is
                    // dropped and a gap of 2 s is handled.
                    if (m_dtDataTime.Subtract(m_dtPreviousWriteTime).Seconds >= 1)
                    {
                        if (m_dbTemperature == m_dbPreviousTemperature &&
                                        m_byteHumidity == m_bytePreviousHumidity)
                        {
                            WriteCurrentData(m_lOverWriteCurrentDataOffset);
                            m_nSerialNo--;
                            m_bSerialNoModified = true;
                        }
                        else
                        {
                            if (m_bSerialNoModified)
                            {
                                m_nSerialNo++;
                                m_bSerialNoModified = false;
                            }
                            WriteCurrentData(0);
                            // The new offset marks where the next run of equal readings will start
                            // rewriting.
                            m_lOverWriteCurrentDataOffset = fileStreamCurrentData.Position;
                        }
                        // The previous values move forward on every handled reading, so each
                        // reading is compared with the one just before it.
                        m_dbPreviousTemperature = m_dbTemperature;
                        m_bytePreviousHumidity = m_byteHumidity;
                        m_dtPrevoiusDateTime = m_dtDataTime;
                    }
                }
            }
        }

        /// <summary>
        /// This method closes current file. Copies in Documents-EL-USBRT_DateTime.txt and 
        /// clear the files and do the first entry in the csv file
        /// </summary>
        private void StartNewSession()
        {
            // Runs when the counter reaches m_iFileLimit. It closes the live file and copies it
            // under a timestamped name into the Saved Directory folder, falling back to the
            // Documents subfolder. It fills in the copy's metadata and registers it, rotates the
            // backups, reopens an empty live file, and writes the current reading as row 1 so the
            // new file never starts empty.
            try
            {
                if (fileCurrentData != null)
                    fileCurrentData.Close();

                if (fileStreamCurrentData != null)
                    fileStreamCurrentData.Close();

                RegistryKey rk = Registry.CurrentUser;
                String subkey = "Software\\Lansano Electronics Ltd.\\EL-USB-RT\\Settings";
                RegistryKey newKey = rk.CreateSubKey(subkey);
                object objDir = null;
                String strHomeDirPath = "";

                if (newKey != null)
                {
                    objDir = newKey.GetValue("Saved Directory");
                    newKey.Close();

                    if (objDir != null)
                        strHomeDirPath = objDir.ToString();
                }

                // A stored folder that no longer exists, or no stored folder at all, falls back to
                // the Documents subfolder, which is created if needed.
                if (!strHomeDirPath.Equals("") && !Directory.Exists(strHomeDirPath))
                {
                    strHomeDirPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    strHomeDirPath += "\\EL-USB-RT";
                }

                if (strHomeDirPath.Equals(""))
                {
                    strHomeDirPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    strHomeDirPath += "\\EL-USB-RT";
                }

                if (!Directory.Exists(strHomeDirPath))
                {
                    Directory.CreateDirectory(strHomeDirPath);
                }

                string strFileName = strHomeDirPath + "\\EL-USB-RT_" +
                        DateTime.Now.ToString("yyyy MMMM dd_HH mm ss", CultureInfo.GetCultureInfo("en-us")) + ".txt";

                // Copied without overwrite, under a name that is unique to the second.
                File.Copy(m_strDataFileName, strFileName);

                WriteMetaDataInFile(strFileName);

                subkey = "Software\\Lansano Electronics Ltd.\\EL-USB-RT\\Saved Files";
                string valueName = "File_" + DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-us"));
                newKey = rk.CreateSubKey(subkey);
                if (newKey != null)
                {
                    newKey.SetValue(valueName, strFileName, RegistryValueKind.String);
                    newKey.Close();
                }

                // Rotation deletes the live file, which is recreated empty just below.
                TakeBackup();

                fileStreamCurrentData = File.Open(m_strDataFileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                m_dtFileTime = DateTime.Now;
                fileCurrentData = new StreamWriter(fileStreamCurrentData);

                AppendMetaDataSection(true);

                // A counter of 0 and the offset taken here make WriteCurrentData(0) produce row 1,
                // and the next equal reading rewrites the row after it.
                m_nSerialNo = 0;
                m_lOverWriteCurrentDataOffset = fileStreamCurrentData.Position;
                WriteCurrentData(0);

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// This method closes the previous file & creates new file after 7 days.
        /// </summary>
        private void DoSessionOverProcess()
        {
            // Counts whole hours since the file was opened: Days × 24 + Hours. A file aged 6 days
            // 23:59 gives 167 and is kept, while 7 days exactly gives 168 and rolls over. The copy
            // goes into the local folder, named by the reading time, and is registered under Saved
            // Files. The live file then restarts with a placeholder block and counter 0; no backup
            // rotation or Saved Directory copy happens here.
            try
            {
                TimeSpan dtDiff = DateTime.Now.Subtract(m_dtFileTime);
                int nHours = (dtDiff.Days * 24) + dtDiff.Hours;
                if (nHours >= m_n7DaysHours)
                {
                    if (fileCurrentData != null)
                        fileCurrentData.Close();

                    if (fileStreamCurrentData != null)
                        fileStreamCurrentData.Close();

                    // The copy goes beside the session file.
                    string strFileName = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) +
                        "\\EL-USB-RT\\EL-USB-RT_" +
                        m_dtDataTime.ToString("MM_dd_yyyy_HH_mm_ss", CultureInfo.GetCultureInfo("en-us")) + ".txt";

                    File.Copy(m_strDataFileName, strFileName);
                    WriteInRegisty(strFileName);

                    fileStreamCurrentData = File.Open(m_strDataFileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                    m_dtFileTime = DateTime.Now;
                    fileCurrentData = new StreamWriter(fileStreamCurrentData);

                    AppendMetaDataSection(true);

                    m_nSerialNo = 0;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shifts Current to Previous and Previous to Previous_Previous, overwriting the oldest,
        /// then deletes Current. With no current file nothing changes. Previous must be copied down
        /// before Current overwrites it, which is why the copies run in this order.
        /// </summary>
        private void TakeBackup()
        {
            try
            {
                if (File.Exists(m_strDataFileName))
                {
                    if (File.Exists(m_strPreviousDataFileName))
                    {
                        File.Copy(m_strPreviousDataFileName, m_strPrevPreviousDataFileName, true);
                        File.Copy(m_strDataFileName, m_strPreviousDataFileName, true);
                    }
                    else
                    {
                        File.Copy(m_strDataFileName, m_strPreviousDataFileName, true);
                    }
                    File.Delete(m_strDataFileName);
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region BeepAlarmCondition
        /// <summary>
        /// This method Check the time to beep & returns boolean flag.
        /// </summary>
        /// <returns></returns>
        private bool IsNextBeepTimeReached()
        {
            // The first beep is always due. After that the elapsed seconds are built from the
            // gap's hours, minutes and seconds: with the last beep at 10:00:00 the answer is false
            // at 10:00:04 (4 < 5) and true at 10:00:05. Any failure answers false.
            try
            {
                if (m_objLastBeepTime == null)
                    return true;
                DateTime curr = DateTime.Now;
                TimeSpan ts = curr.ToLocalTime().Subtract(Convert.ToDateTime(m_objLastBeepTime));
                int nSeconds = (ts.Hours * 60 * 60) + (ts.Minutes * 60) + ts.Seconds;
                if (m_nNextBeepTime <= nSeconds)
                    return true;
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion


        #endregion

        #region CheckAlarm

        /// <summary>
        /// Sets the temperature, humidity, dew point and spread types on elusbrtNotification from
        /// the latest values and the graph page's limits. The limits are in the display unit, so in
        /// Fahrenheit mode the values are converted first; 25 °C is compared as 77. High is tested
        /// before low, so a value that meets both counts as High. A no-reading marker counts as
        /// Normal.
        /// </summary>
        private void CheckForAlarmCondition()
        {
            try
            {
                double dbTemperature = m_dbTemperature;

                if (m_dbTemperature != -300)
                {
                    if (objGraphPage.IsCelcius == false)
                    {
                        dbTemperature = 9.0 * m_dbTemperature / 5.0 + 32;
                    }

                    if (dbTemperature >= (double)objGraphPage.HighTemperatureAlarmValue)
                    {
                        elusbrtNotification.TemperatureType = ELUSBRTPluginManager.ELUSBDataType.TemperatureHigh;
                    }
                    else if (dbTemperature <= (double)objGraphPage.LowTemperatureAlarmValue)
                    {
                        elusbrtNotification.TemperatureType = ELUSBRTPluginManager.ELUSBDataType.TemperatureLow;
                    }
                    else
                    {
                        elusbrtNotification.TemperatureType = ELUSBRTPluginManager.ELUSBDataType.TemperatureNormal;
                    }
                }
                else
                {
                    elusbrtNotification.TemperatureType = ELUSBRTPluginManager.ELUSBDataType.TemperatureNormal;
                }

                if (m_byteHumidity != 200)
                {
                    // Humidity limits have no unit, so the byte value is compared directly.
                    if (m_byteHumidity >= objGraphPage.HighRHAlarmValue)
                    {
                        elusbrtNotification.RHType = ELUSBRTPluginManager.ELUSBDataType.RHHigh;
                    }
                    else if (m_byteHumidity <= objGraphPage.LowRHAlarmValue)
                    {
                        elusbrtNotification.RHType = ELUSBRTPluginManager.ELUSBDataType.RHLow;
                    }
                    else
                    {
                        elusbrtNotification.RHType = ELUSBRTPluginManager.ELUSBDataType.RHNormal;
                    }
                }
                else
                {
                    elusbrtNotification.RHType = ELUSBRTPluginManager.ELUSBDataType.RHNormal;
                }

                double dbDewPointCel = dbDewPoint;

                if (dbDewPoint != -300)
                {
                    if (objGraphPage.IsCelcius == false)
                    {
                        dbDewPointCel = 9.0 * dbDewPoint / 5.0 + 32;
                    }
                 
                    if (dbDewPointCel >= (double)objGraphPage.HighDewPointAlarmValue)
                    {
                        elusbrtNotification.DewPointType = ELUSBRTPluginManager.ELUSBDataType.DewPointHigh;

                    }
                    else if (dbDewPointCel <= (double)objGraphPage.LowDewPointAlarmValue)
                    {
                        elusbrtNotification.DewPointType = ELUSBRTPluginManager.ELUSBDataType.DewPointLow;
                    }
                    else
                    {
                        elusbrtNotification.DewPointType = ELUSBRTPluginManager.ELUSBDataType.DewPointNormal;
                    }
                }
                else
                {
                    elusbrtNotification.DewPointType = ELUSBRTPluginManager.ELUSBDataType.DewPointNormal;
                }

                // Spread alarm: at 20 °C with a dew point of 9.3 the spread is 10.7, so a
                // threshold of 12 sets DewPointThresholdType. When either value is missing, the
                // earlier spread state is kept.
                if (dbDewPoint != -300 && m_dbTemperature != -300)
                {
                    if ((dbTemperature - dbDewPointCel) <= (double)objGraphPage.ThresholdDewPointValue)
                    {
                        elusbrtNotification.DewPointThresholdType = ELUSBRTPluginManager.ELUSBDataType.DewPointThresholdType;
                    }
                    else
                    {
                        elusbrtNotification.DewPointThresholdType = ELUSBRTPluginManager.ELUSBDataType.DewPointNormal;
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region WriteCurrentData
        /// <summary>
        /// WriteCurrentData method writes current dataItems into file
        /// </summary>
        /// <param name="lOffsetPos">file position where data shout be written</param>
        private void WriteCurrentData(long lOffsetPos)
        {
            // Builds one row of 11 comma-separated fields: serial, time, temperature °C, high and
            // low temperature limit, humidity, high and low humidity limit, dew point °C, high and
            // low dew limit. An unset limit (300, -300, 200 or -1) leaves its field empty. Limits
            // held in Fahrenheit are converted to Celsius so the row matches its Celsius header.
            // The row is written at lOffsetPos, or at the current position when that is 0, after
            // the daily-log bookkeeping.
            try
            {
                string str = "";
                // The serial is raised before it is used, so a counter of 0 produces row 1 and
                // every call adds one.
                m_nSerialNo++;

                str = m_nSerialNo.ToString(CultureInfo.GetCultureInfo("en-us")) + ",";
                str += m_dtDataTime.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-us")) + ",";
                str += m_dbTemperature.ToString("00.0", CultureInfo.GetCultureInfo("en-us")) + ",";

                if (objGraphPage.HighTemperatureAlarmValue == 300)
                {
                    str += ",";
                }
                else
                {
                    if (objGraphPage.IsCelcius)
                    {
                        str += objGraphPage.HighTemperatureAlarmValue.ToString("00.0", CultureInfo.GetCultureInfo("en-us")) + ",";
                    }
                    else
                    {
                        // The conversion is done in decimal: a 77 °F limit gives (77 − 32) × 5 / 9
                        // = 25, written as 25.0.
                        decimal decTemperature = (objGraphPage.HighTemperatureAlarmValue - 32) * 5 / 9;
                        str += decTemperature.ToString("00.0", CultureInfo.GetCultureInfo("en-us")) + ",";
                    }
                }

                if (objGraphPage.LowTemperatureAlarmValue == -300)
                {
                    str += ",";
                }
                else
                {
                    if (objGraphPage.IsCelcius)
                    {
                        str += objGraphPage.LowTemperatureAlarmValue.ToString("00.0", CultureInfo.GetCultureInfo("en-us")) + ",";
                    }
                    else
                    {
                        decimal decTemperature = (objGraphPage.LowTemperatureAlarmValue - 32) * 5 / 9;
                        str += decTemperature.ToString("00.0", CultureInfo.GetCultureInfo("en-us")) + ",";
                    }
                }


                str += m_byteHumidity.ToString(CultureInfo.GetCultureInfo("en-us")) + ",";

                if (objGraphPage.HighRHAlarmValue == 200)
                {
                    str += ",";
                }
                else
                {
                    str += objGraphPage.HighRHAlarmValue.ToString(CultureInfo.GetCultureInfo("en-us")) + ",";
                }

                if (objGraphPage.LowRHAlarmValue == -1)
                {
                    str += ",";
                }
                else
                {
                    str += objGraphPage.LowRHAlarmValue.ToString(CultureInfo.GetCultureInfo("en-us")) + ",";
                }

                if (m_byteHumidity != 0)
                {
                    // Dew point from temperature and relative humidity. For 20 °C and 50 %RH,
                    // gamma = 0.66077 + 0.58298 − 0.30103 = 0.94272, giving (0.66077 − 0.94272) ×
                    // 237.3 / (0.94272 − 8.16077) ≈ 9.3 °C.
                    double dbGamma = 0.66077 + ((7.5 * m_dbTemperature) / (237.3 + m_dbTemperature)) + (Math.Log10(m_byteHumidity) - 2);
                    dbDewPoint = ((0.66077 - dbGamma) * 237.3) / (dbGamma - 8.16077);
                    dbDewPoint = Math.Round(dbDewPoint, 1);
                }
                else
                {
                    // Humidity 0 would make Log10 return negative infinity, so the dew point is
                    // set to 0 instead.
                    dbDewPoint = 0;
                }

                // "000.0" pads to three whole digits, so 9.3 is written as 009.3.
                str += dbDewPoint.ToString("000.0", CultureInfo.GetCultureInfo("en-us"));
                str += ",";

                if (objGraphPage.HighDewPointAlarmValue == 300)
                {
                    str += ",";
                }
                else
                {
                    if (objGraphPage.IsCelcius)
                    {
                        str += objGraphPage.HighDewPointAlarmValue.ToString("00.0", CultureInfo.GetCultureInfo("en-us")) + ",";
                    }
                    else
                    {
                        decimal decTemperature = (objGraphPage.HighDewPointAlarmValue - 32) * 5 / 9;
                        str += decTemperature.ToString("00.0", CultureInfo.GetCultureInfo("en-us")) + ",";
                    }
                }


                // The last field has no trailing comma. An unset low dew limit therefore leaves
                // the row ending in a comma, which still splits into 11 fields.
                if (objGraphPage.LowDewPointAlarmValue != -300)
                {
                    if (objGraphPage.IsCelcius)
                    {
                        str += objGraphPage.LowDewPointAlarmValue.ToString("00.0", CultureInfo.GetCultureInfo("en-us"));
                    }
                    else
                    {
                        decimal decTemperature = (objGraphPage.LowDewPointAlarmValue - 32) * 5 / 9;
                        str += decTemperature.ToString("00.0", CultureInfo.GetCultureInfo("en-us"));
                    }
                }

                string strFolderPath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\EL-USB-RT\\";
                // Both daily-log conditions are checked on every row: the email settings from the
                // registry and the option from the graph page.
                bool bMailSendEnabled = IsMailSettingsEnabled();
                bool bDailyActivityLogChecked = IsDailyActivityLogChecked();           

                #region Create DailyActivityLog 
                if (bDailyActivityLogChecked)
                {
                    if (bMailSendEnabled)
                    {
                        // A new day is detected by comparing only the day of the month with that
                        // of the previous handled reading.
                        if (m_dtDataTime.Date.Day != m_dtPrevoiusDateTime.Date.Day)
                        {
                            // The row is split now so that the synthesized rows and
                            // DailyActivityLogMailSend can reuse its limit and dew point fields.
                            strWriteDataInDailyActivityLog = str.Split(',');
                            DateTime curr = System.DateTime.Today;
                            DateTime prev = curr.Subtract(new TimeSpan(0, 0, 1)); //just Prev saved timestamp - 00.00.01
                            // Ends yesterday's daily file with a 23:59:59 row that carries the
                            // previous reading. This happens only when a daily writer exists and
                            // the last write was not already stamped at that time.
                            if (m_sWriterDailyActivityLog != null &&
                                    m_dtPreviousWriteTime.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-us")) != prev.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-us")))
                            {
                                m_sWriterDailyActivityLog.WriteLine(
                                    ++m_iSerialNoDailyActivityLog + ","
                                    + prev.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-us")) + ","
                                    + m_dbPreviousTemperature.ToString(CultureInfo.GetCultureInfo("en-us")) + ","
                                    + strWriteDataInDailyActivityLog[3] + ","
                                    + strWriteDataInDailyActivityLog[4] + ","
                                    + m_bytePreviousHumidity + ","
                                    + strWriteDataInDailyActivityLog[6] + ","
                                    + strWriteDataInDailyActivityLog[7] + ","
                                    + strWriteDataInDailyActivityLog[8] + ","
                                    + strWriteDataInDailyActivityLog[9] + ","
                                    + strWriteDataInDailyActivityLog[10]);
                            }

                            // Sends yesterday's file, or builds it from the session file if none
                            // exists, before today's file takes over the writer fields.
                            DailyActivityLogMailSend(true);
                            // Today's file is named with the day, short month and two-digit year.
                            // It is created new and gets its own placeholder block.
                            m_fStreamDailyActivityLog = new FileStream(strFolderPath + "EL-USB-RTDailyActivityLogFile_" + DateTime.Now.Date.ToString("dd MMM yy", CultureInfo.GetCultureInfo("en-us")) + ".txt", FileMode.Create, FileAccess.ReadWrite);
                            m_sWriterDailyActivityLog = new StreamWriter(m_fStreamDailyActivityLog);
                            m_iSerialNoDailyActivityLog = 0;
                            AppendMetaDataSection(false);

                            // The opening row at 00:00:00 carries the previous reading into the
                            // new day, unless this reading is itself stamped exactly at midnight
                            // or there is no previous reading yet.
                            if (m_dbPreviousTemperature != -300 && m_dtDataTime.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-us")) != System.DateTime.Today.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-us")))
                            {
                                m_sWriterDailyActivityLog.WriteLine(
                                    ++m_iSerialNoDailyActivityLog + ","
                                    + System.DateTime.Today.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-us")) + ","
                                    + m_dbPreviousTemperature.ToString(CultureInfo.GetCultureInfo("en-us")) + ","
                                    + strWriteDataInDailyActivityLog[3] + ","
                                    + strWriteDataInDailyActivityLog[4] + ","
                                    + m_bytePreviousHumidity + ","
                                    + strWriteDataInDailyActivityLog[6] + ","
                                    + strWriteDataInDailyActivityLog[7] + ","
                                    + strWriteDataInDailyActivityLog[8] + ","
                                    + strWriteDataInDailyActivityLog[9] + ","
                                    + strWriteDataInDailyActivityLog[10]);
                            }

                            m_sWriterDailyActivityLog.Flush();
                        }
                    }
                }
#endregion

                if (fileCurrentData != null)
                {
                    // A non-zero offset means the held row is rewritten. A zero offset appends at
                    // the stream's current position, which after a rewrite is just past the held
                    // row.
                    if (lOffsetPos != 0)
                        fileStreamCurrentData.Seek(lOffsetPos, SeekOrigin.Begin);

                    #region WriteDataInDailyActivityLog
                    if (bDailyActivityLogChecked)
                    {
                        if (bMailSendEnabled)
                        {
                            if (m_fStreamDailyActivityLog != null)
                            {
                                // If preSerialNo already equals the current serial, this row is a
                                // repeat rewrite that was copied before, so it is not added to the
                                // daily file again.
                                if (preSerialNo != m_nSerialNo)
                                {
                                    strWriteDataInDailyActivityLog = str.Split(',');

                                    m_iSerialNoDailyActivityLog++;
                                    m_sWriterDailyActivityLog.WriteLine(m_iSerialNoDailyActivityLog
                                        + "," + strWriteDataInDailyActivityLog[1]
                                        + "," + strWriteDataInDailyActivityLog[2]
                                        + "," + strWriteDataInDailyActivityLog[3]
                                        + "," + strWriteDataInDailyActivityLog[4]
                                        + "," + strWriteDataInDailyActivityLog[5]
                                        + "," + strWriteDataInDailyActivityLog[6]
                                        + "," + strWriteDataInDailyActivityLog[7]
                                        + "," + strWriteDataInDailyActivityLog[8]
                                        + "," + strWriteDataInDailyActivityLog[9]
                                        + "," + strWriteDataInDailyActivityLog[10]);
                                    m_sWriterDailyActivityLog.Flush();

                                    // On the 18th row of today's file, yesterday's daily file is
                                    // deleted.
                                    if (m_iSerialNoDailyActivityLog == 18) 
                                    {
                                        if (File.Exists(strFolderPath + "EL-USB-RTDailyActivityLogFile_" + DateTime.Now.Date.AddDays(-1.0).ToString("dd MMM yy", CultureInfo.GetCultureInfo("en-us")) + ".txt"))
                                        {
                                            File.Delete(strFolderPath + "EL-USB-RTDailyActivityLogFile_" + DateTime.Now.Date.AddDays(-1.0).ToString("dd MMM yy", CultureInfo.GetCultureInfo("en-us")) + ".txt");  //Deletes previous day activity file
                                        }
                                    }
                                    preSerialNo = m_nSerialNo;
                                }
                            }
                        }
                    }
#endregion

                    fileCurrentData.WriteLine(str);
                    fileCurrentData.Flush();

                    // Stored for the 23:59:59 duplicate check at the next change of day.
                    m_dtPreviousWriteTime = m_dtDataTime;
                }

                // Reaching the limit rolls the session over. The daily file's own limit is checked
                // only when that does not happen.
                if (m_nSerialNo == m_iFileLimit)
                {
                    StartNewSession();
                }

                else if(bDailyActivityLogChecked )
                {
                    if (bMailSendEnabled)
                    {
                        // When the daily log reaches the same limit, today's file is sent, and
                        // StartNewSessionForDailyActivityLog then recreates it with
                        // FileMode.Create for the rest of the day.
                        if (m_iSerialNoDailyActivityLog == m_iFileLimit) 
                        {
                            DailyActivityLogMailSend(false);
                            StartNewSessionForDailyActivityLog();
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }
#endregion

        #region OnDeviceConnect
        /// <summary>
        /// OnDeviceConnect method is event handler for device connect event 
        /// and gets USB data from device and write the data into the file
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">event arguments</param>
        private void OnDeviceConnected(object sender, System.EventArgs e)
        {
            // Mirrors the connection in both menus, tells objGraphPage.PM, and starts a reader
            // thread that opens a new session file.
            try
            {
                enableMonitorItem.Enabled = false;
                objGraphPage.EnableMonitoring = false;
                disableMonitorItem.Enabled = true;
                objGraphPage.DisableMonitoring = true;
                saveDataItem.Enabled = true;
                objGraphPage.SaveData = true;
                currentDataToExcelItem.Enabled = true;
                objGraphPage.CurrentData = true;

                objGraphPage.DeviceConnected = true;

                objGraphPage.PM.DeviceConnected();

                this.notifyIcon.ShowBalloonTip(2, "TempElertUSB", "Device connected", ToolTipIcon.Info);

                objGraphPage.printPreviewMenuItem.Enabled = true;
                objGraphPage.printMenuItem.Enabled = true;

                // Both flags are cleared before the thread starts, so the tooltip, Exit and
                // end-session treat the device as present and monitoring as on.
                m_bDeviceRemoved = false;
                m_bMonitoringDisabled = false;
                ProcessThread = new Thread(new ThreadStart(ThreadProcess));
                ProcessThread.Priority = ThreadPriority.Normal;
                ProcessThread.Start();
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region OnDeviceDisconnect
        /// <summary>
        /// Stops the reader, informs objGraphPage.PM and the graph page, appends a closing row, and
        /// closes and resets the session. It then disables every device action and offers to save
        /// the session.
        /// </summary>
        private void OnDeviceDisconnected(object send, System.EventArgs e)
        {
            try
            {
                if (ProcessThread != null)
                    ProcessThread.Abort();

                if (objGraphPage != null)
                {
                    objGraphPage.PM.DeviceDisconnected();
                    objGraphPage.DeviceConnected = false;

                    // Same closing-row serial handling as in WndProc.
                    m_nSerialNo++;
                    WriteCurrentData(0L);
                }

                if (fileCurrentData != null)
                    fileCurrentData.Close();

                if (fileStreamCurrentData != null)
                    fileStreamCurrentData.Close();

                m_nSerialNo = 0;

                string strFilePath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) +
                        "\\EL-USB-RT\\SessionGraphData.txt";
                if (File.Exists(strFilePath))
                        File.Delete(strFilePath);


                // Setting both flags makes the tooltip show the title, and makes Exit skip its
                // closing row and save prompt.
                m_bDeviceRemoved = true;
                m_bMonitoringDisabled = true;
                enableMonitorItem.Enabled = false;
                objGraphPage.EnableMonitoring = false;
                disableMonitorItem.Enabled = false;
                objGraphPage.DisableMonitoring = false;
                saveDataItem.Enabled = false;
                objGraphPage.SaveData = false;
                currentDataToExcelItem.Enabled = false;
                objGraphPage.CurrentData = false;

                objGraphPage.printMenuItem.Enabled = false;
                objGraphPage.printPreviewMenuItem.Enabled = false;

                this.notifyIcon.ShowBalloonTip(2, "TempElertUSB", "Device disconnected", ToolTipIcon.Info);

                if (objGraphPage.NoBackup == false)
                {
                    DialogResult result = CustomMessageBox.ShowCustomMessgeBox("Do you want to save data for current session?", "TempElertUSB", ELUSBRTMessageBox.CustomMessageBox.CustomMessageBoxButtons.YesNo);
                    if (result == DialogResult.Yes)
                    {
                        SaveData();
                    }
                }

            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region NotifyIcon Handler
        /// <summary>
        /// ShowInitialForm method is event handler for notify icon double click event
        /// and shows graph window
        /// </summary>
        /// <param name="Sender">object</param>
        /// <param name="e">event arguments</param>
        private void notifyIcon_DoubleClick(object Sender, System.EventArgs e)
        {
            // Unlike ShowGraph, this does not switch tabs or views.
            objGraphPage.WindowState = FormWindowState.Normal;
            objGraphPage.Show();
            objGraphPage.BringToFront();
            objGraphPage.Activate();
        }
        #endregion

        /// <summary>
        /// WriteMetaDataInFile writes the metadata section at the start of the file
        /// </summary>
        /// <param name="fileName"></param>
        private void WriteMetaDataInFile(string fileName)
        {
            // The statistics are computed first, which reads and closes the file before it is
            // opened for writing here. A file with no data rows makes that call throw, and because
            // the call is outside the try, the exception reaches the caller.
            string[] strInfo = CalculateMinMaxValue(fileName);
            FileStream fileStream = null;

            try
            {
                fileStream = new FileStream(fileName, System.IO.FileMode.Open, FileAccess.ReadWrite);
                StreamWriter w = new StreamWriter(fileStream);
                w.AutoFlush = true;
                w.Flush();
                // Writing from offset 0 overwrites the placeholder lines in place without
                // shortening the file. The padding below and the sign on temperatures give values
                // the width of their placeholders: 26:03:04 becomes 026:03:04, and 25.0 becomes
                // +25.0.
                fileStream.Seek(0, SeekOrigin.Begin);
                w.WriteLine("[MetaData]");
                w.WriteLine("Started = " + strInfo[0]);
                // A seven-character duration such as 5:03:04 gets two leading zeros; an
                // eight-character one such as 26:03:04 gets one.
                if (strInfo[1].Trim().Length == 7)
                    w.WriteLine("Duration = " + "00" + strInfo[1].Trim());
                else if (strInfo[1].Trim().Length == 8)
                    w.WriteLine("Duration = " + "0" + strInfo[1].Trim());
                else
                    w.WriteLine("Duration = " + strInfo[1].Trim());
                if (Convert.ToDouble(strInfo[2], CultureInfo.GetCultureInfo("en-us")) >= 0)
                    w.WriteLine("Maximum Temperature = " + "+" + strInfo[2]);
                else
                    w.WriteLine("Maximum Temperature = " + strInfo[2]);
                if (Convert.ToDouble(strInfo[3], CultureInfo.GetCultureInfo("en-us")) >= 0)
                    w.WriteLine("Minimum Temperature = " + "+" + strInfo[3]);
                else
                    w.WriteLine("Minimum Temperature = " + strInfo[3]);
                if (Convert.ToDouble(strInfo[4], CultureInfo.GetCultureInfo("en-us")) >= 0)
                    w.WriteLine("Average Temperature = " + "+" + strInfo[4]);
                else
                    w.WriteLine("Average Temperature = " + strInfo[4]);

                w.WriteLine("Maximum Humidity = " + strInfo[5]);
                w.WriteLine("Minimum Humidity = " + strInfo[6]);
                w.WriteLine("Average Humidity = " + strInfo[7]);
                w.WriteLine("[/End MetaData]");
            }
            catch (Exception)
            {
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
        }

        /// <summary>
        /// ParseDataInFile method to parse metadata file to get temp in diff.Unit
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private string ParseDataInFile(string filename)
        {
            // Reads the filled-in metadata block back as display text for the daily email. It
            // skips "[MetaData]" and reads eight lines, adding °C or °F to the three temperature
            // lines and %RH to the humidity lines. In Fahrenheit, "Maximum Temperature = +25.0" is
            // split on '=' and becomes "Maximum Temperature = 77.0°F". Any error returns null.
            System.IO.TextReader tr;
            string metaData;
            int i;
            string[] metaDataSplitted;
            double temp;

            try
            {
                tr = new StreamReader(filename);
                metaData = string.Empty;
                i = 0;
                tr.ReadLine();
                while (i++ < 8)
                {
                    if (i == 3 || i == 4 || i == 5) //To get temp in diff.unit
                    {
                        if (objGraphPage.IsCelcius == false)
                        {
                            metaDataSplitted = tr.ReadLine().Split('=');
                            temp = 1.8 * Convert.ToDouble(metaDataSplitted[1], CultureInfo.GetCultureInfo("en-us")) + 32;
                            metaData += metaDataSplitted[0] + "= " + temp.ToString("00.0") + "°F" + "\n";
                        }
                        else
                        {
                            metaData += tr.ReadLine() + "°C" + "\n";
                        }
                    }
                    else if (i == 6 || i == 7 || i == 8)
                    {
                        metaData += tr.ReadLine() + "%RH" + "\n";
                    }
                    else
                    {
                        metaData += tr.ReadLine() + "\n";
                    }
                }
                tr.Close();
                return metaData;
            }

            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Loads time, temperature and humidity from each data row into a table and returns eight
        /// strings: start time, duration, maximum, minimum and average temperature, then maximum,
        /// minimum and average humidity. Reading stops at the end of the file, or at the first line
        /// that does not split into 11 fields or lacks a time, temperature or humidity.
        /// </summary>
        private string[] CalculateMinMaxValue(string filename)
        {
            System.Data.DataTable tableFileOperation = new System.Data.DataTable("FileView");
            System.Data.DataColumn dateTimeCol, temperatureCol, humidityCol;

            bool stopAddition = false;
            System.IO.TextReader tr = new StreamReader(filename);
            string line;
            string[] fields;
            int i = 0;
            System.Data.DataRow newFileRow;
            dateTimeCol = new System.Data.DataColumn("DateTime", typeof(System.DateTime));
            temperatureCol = new System.Data.DataColumn("Temperature", typeof(float));
            humidityCol = new System.Data.DataColumn("Humidity", typeof(float));

            tableFileOperation.Columns.Add(dateTimeCol);
            tableFileOperation.Columns.Add(temperatureCol);
            tableFileOperation.Columns.Add(humidityCol);

            float rowValue; // To get the data from file
            float maxTemp = 0, minTemp = 0, maxHumi = 0, minHumi = 0, avgTemp = 0, avgHumi = 0;
            try
            {
                line = tr.ReadLine();

                if (line == "[MetaData]")
                {
                    // The ten further lines are the nine placeholder lines and the blank line
                    // after them. The header is read only when that blank line is there, which
                    // depends on the layout AppendMetaDataSection writes.
                    while (i++ < 10)
                    {
                        line = tr.ReadLine();
                    }
                    if (line == string.Empty)
                    {
                        tr.ReadLine(); //Temperature\Humidity Graph,Time,Celsius(°C),High Alarm,Low Alarm,Humidity(%rh),High Alarm rh, Low Alarm rh,dew point(°C),High Alarm dew,Low Alarm dew
                    }
                }

                while (!stopAddition)
                {
                    line = tr.ReadLine();
                    if (line != null)
                    {
                        newFileRow = tableFileOperation.NewRow();
                        fields = line.Split(',');
                        if (fields.Length == 11)
                        {
                            /* If empty line, setting stopAdditon=true to stop reading line further */
                            if (fields[1] != string.Empty)
                            {
                                newFileRow[0] = System.DateTime.ParseExact(fields[1], "MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-us"));
                            }
                            else
                            {
                                stopAddition = true;
                            }

                            if (fields[2] != string.Empty)
                            {
                                if (float.TryParse(fields[2], NumberStyles.Any, CultureInfo.GetCultureInfo("en-us"), out rowValue))
                                {
                                    newFileRow[1] = rowValue;
                                }
                                else
                                {
                                    stopAddition = true;
                                }
                            }
                            else
                            {
                                stopAddition = true;
                            }

                            if (fields[5] != string.Empty)
                            {
                                if (float.TryParse(fields[5], NumberStyles.Any, CultureInfo.GetCultureInfo("en-us"), out rowValue))
                                {
                                    newFileRow[2] = rowValue;
                                }
                                else
                                {
                                    stopAddition = true;
                                }
                            }
                            else
                            {
                                stopAddition = true;
                            }
                            tableFileOperation.Rows.Add(newFileRow);
                        }
                        else //To skip invalid row/line
                        {
                            stopAddition = true;
                        }
                    }
                    else
                    {
                        stopAddition = true;
                    }
                }
            }
            catch (System.IO.FileNotFoundException )
            {
            }
            catch (System.Exception )
            {
            }
            finally
            {
                tr.Close();
            }

            System.Data.DataView viewFileDateTime = new System.Data.DataView(tableFileOperation);
            // Three views over one table, sorted by time, temperature and humidity. Their first
            // and last entries give the start, the end, the minimum and the maximum.
            viewFileDateTime.Sort = "DateTime";
            System.Data.DataView viewFileTemperature = new System.Data.DataView(tableFileOperation);
            viewFileTemperature.Sort = "Temperature";
            System.Data.DataView viewFileHumidity = new System.Data.DataView(tableFileOperation);
            viewFileHumidity.Sort = "Humidity";

            System.DateTime firstRowStartedDate = DateTime.Parse(viewFileDateTime[0]["DateTime"].ToString());
            System.DateTime lastRowEneded = DateTime.Parse(viewFileDateTime[viewFileDateTime.Count - 1]["DateTime"].ToString());

            TimeSpan durationTS = lastRowEneded.Subtract(firstRowStartedDate);

            /* Duration Format 999:00:00*/
            char[] charSplit = new char[] { ':' };
            // Hours come from TotalHours so that whole days are folded in. A span of 1 day 2:03:04
            // prints as 1.02:03:04; the text from its first colon is :03:04, giving 26:03:04.
            string durationSTR = ((int)durationTS.TotalHours).ToString(CultureInfo.GetCultureInfo("en-us")) + durationTS.ToString().Substring(durationTS.ToString().IndexOfAny(charSplit));

            double humidityTotal = 0.0;
            double temperatureTotal = 0.0;

            for (i = 0; i < viewFileDateTime.Count; ++i)
            {
                temperatureTotal += Convert.ToDouble(viewFileDateTime[i]["Temperature"].ToString());
                humidityTotal += Convert.ToDouble(viewFileDateTime[i]["Humidity"].ToString());
            }

            // Averages divide by the row count: temperatures of 20, 22 and 24 give 22.00.
            avgTemp = (float)(temperatureTotal / viewFileDateTime.Count);
            avgHumi = (float)(humidityTotal / viewFileDateTime.Count);

            maxTemp = (float)viewFileTemperature[viewFileTemperature.Count - 1]["Temperature"];
            minTemp = (float)viewFileTemperature[0]["Temperature"];
            maxHumi = (float)viewFileHumidity[viewFileHumidity.Count - 1]["Humidity"];
            minHumi = (float)viewFileHumidity[0]["Humidity"];

            string[] retValue = new string[]{
            firstRowStartedDate.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-us")), 
            durationSTR,   
            maxTemp.ToString("00.0", CultureInfo.GetCultureInfo("en-us")), //MaxTemp
            minTemp.ToString("00.0", CultureInfo.GetCultureInfo("en-us")), 
            avgTemp.ToString("00.00", CultureInfo.GetCultureInfo("en-us")),
            maxHumi.ToString(CultureInfo.GetCultureInfo("en-us")),
            minHumi.ToString(CultureInfo.GetCultureInfo("en-us")),
            avgHumi.ToString("00.0", CultureInfo.GetCultureInfo("en-us"))
                                    };

            return retValue;
        }

        /// <summary>
        /// Sends a daily file and its summary text to objGraphPage.PM. bPreviousDay picks
        /// yesterday's file name, otherwise today's. An existing file first has its writers closed
        /// so the metadata can be written into it. A missing file is replaced by a copy of the live
        /// session file. For yesterday, the copy also gets a 23:59:59 row built from
        /// strWriteDataInDailyActivityLog, so the caller must already have split the current row.
        /// </summary>
        private void DailyActivityLogMailSend(bool bPreviousDay)
        {
            string strAutoLogfilePath = 
                Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) 
                + "\\EL-USB-RT\\";

            string strAutologFileName = string.Empty;
            string strAutoLogFileContent = string.Empty;

            try
            {
                ELUSBRTDailyActivityMailNotification elusbrtDailyActivityNotification;
                if (bPreviousDay)
                {
                    strAutologFileName = 
                        strAutoLogfilePath + 
                        "EL-USB-RTDailyActivityLogFile_" + 
                        DateTime.Now.Date.AddDays(-1.0).ToString("dd MMM yy", CultureInfo.GetCultureInfo("en-us")) + ".txt";

                    if (File.Exists(strAutologFileName))
                    {
                        // Closing releases the daily file before WriteMetaDataInFile opens it.
                        if (m_sWriterDailyActivityLog != null)
                            m_sWriterDailyActivityLog.Close();

                        if (m_fStreamDailyActivityLog != null)
                            m_fStreamDailyActivityLog.Close();

                        WriteMetaDataInFile(strAutologFileName);
                        strAutoLogFileContent = ParseDataInFile(strAutologFileName);

                        elusbrtDailyActivityNotification = new ELUSBRTDailyActivityMailNotification(strAutoLogFileContent, strAutologFileName);
                        objGraphPage.PM.DailyActivityLogSend(null, elusbrtDailyActivityNotification);
                    }
                    else
                    {
                        // Overwrites any existing file with that name.
                        File.Copy(strAutoLogfilePath + "EL-USB-RT_Current_Session.txt", strAutologFileName, true);

                        DateTime curr = System.DateTime.Today;
                        DateTime prev = curr.Subtract(new TimeSpan(0, 0, 1)); //just Prev saved timestamp - 00.00.01
                        // Adds a closing row at 23:59:59 unless the last write already carries
                        // that stamp or there is no previous reading yet. Its serial follows
                        // m_nSerialNo.
                        if (m_dbPreviousTemperature != -300 && m_dtPreviousWriteTime.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-us")) != prev.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-us")))
                        {
                            FileStream fileStreamCsv = new FileStream(strAutologFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                            StreamWriter writerCSV = new StreamWriter(fileStreamCsv);
                            // Positions the stream after the copied rows so the closing row is
                            // appended.
                            fileStreamCsv.Seek(0, SeekOrigin.End);
                            writerCSV.WriteLine(
                                    m_nSerialNo + 1 + ","
                                    + prev.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-us")) + ","
                                    + m_dbPreviousTemperature.ToString(CultureInfo.GetCultureInfo("en-us")) + ","
                                    + strWriteDataInDailyActivityLog[3] + ","
                                    + strWriteDataInDailyActivityLog[4] + ","
                                    + m_bytePreviousHumidity + ","
                                    + strWriteDataInDailyActivityLog[6] + ","
                                    + strWriteDataInDailyActivityLog[7] + ","
                                    + strWriteDataInDailyActivityLog[8] + ","
                                    + strWriteDataInDailyActivityLog[9] + ","
                                    + strWriteDataInDailyActivityLog[10]);
                            writerCSV.Close();
                            fileStreamCsv.Close();
                            writerCSV.Dispose();
                            fileStreamCsv.Dispose();
                        }

                        WriteMetaDataInFile(strAutologFileName);
                        strAutoLogFileContent = ParseDataInFile(strAutologFileName);

                        elusbrtDailyActivityNotification = new ELUSBRTDailyActivityMailNotification(strAutoLogFileContent, strAutologFileName);
                        objGraphPage.PM.DailyActivityLogSend(null, elusbrtDailyActivityNotification);
                    }
                }
                else
                {
                    strAutologFileName = strAutoLogfilePath + "EL-USB-RTDailyActivityLogFile_" + DateTime.Now.Date.ToString("dd MMM yy", CultureInfo.GetCultureInfo("en-us")) + ".txt";
                    if (File.Exists(strAutologFileName))
                    {
                        if (m_sWriterDailyActivityLog != null)
                            m_sWriterDailyActivityLog.Close();

                        if (m_fStreamDailyActivityLog != null)
                            m_fStreamDailyActivityLog.Close();

                        WriteMetaDataInFile(strAutologFileName);
                        strAutoLogFileContent = ParseDataInFile(strAutologFileName);

                        elusbrtDailyActivityNotification = new ELUSBRTDailyActivityMailNotification(strAutoLogFileContent, strAutologFileName);
                        objGraphPage.PM.DailyActivityLogSend(null, elusbrtDailyActivityNotification);
                    }
                    else
                    {
                        File.Copy(strAutoLogfilePath + "EL-USB-RT_Current_Session.txt", strAutologFileName, true);
                        WriteMetaDataInFile(strAutologFileName);
                        strAutoLogFileContent = ParseDataInFile(strAutologFileName);

                        elusbrtDailyActivityNotification = new ELUSBRTDailyActivityMailNotification(strAutoLogFileContent, strAutologFileName);
                        objGraphPage.PM.DailyActivityLogSend(null, elusbrtDailyActivityNotification);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closes the daily writers and recreates today's daily file with FileMode.Create, which
        /// drops the rows already sent. It then restarts the counter and writes a new placeholder
        /// block.
        /// </summary>
        private void StartNewSessionForDailyActivityLog()
        {
            try
            {
                if (m_sWriterDailyActivityLog != null)
                    m_sWriterDailyActivityLog.Close();

                if (m_fStreamDailyActivityLog != null)
                    m_fStreamDailyActivityLog.Close();

                string strAutoLogfilePath = 
                    Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + 
                    "\\EL-USB-RT\\";
                       
                string strAutologFileName = 
                    strAutoLogfilePath + 
                    "EL-USB-RTDailyActivityLogFile_" + 
                    DateTime.Now.Date.ToString("dd MMM yy", CultureInfo.GetCultureInfo("en-us")) + ".txt";
                       
                m_fStreamDailyActivityLog = new FileStream(strAutologFileName, FileMode.Create, FileAccess.ReadWrite);
                m_sWriterDailyActivityLog = new StreamWriter(m_fStreamDailyActivityLog);

                m_iSerialNoDailyActivityLog = 0;
                AppendMetaDataSection(false);
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Returns true only when the plugin settings key exists, "Enable Email" converts to the
        /// string "1" and an "EmailId" value is present. A missing "Enable Email" makes ToString
        /// throw, which returns false.
        /// </summary>
        private bool IsMailSettingsEnabled()
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser;
                string subkey = "SOFTWARE\\Lansano Electronics Ltd.\\EL-USB-RT\\Plugin Setting\\{525FE74B-5172-4788-ADAA-EEE8FFD8A30D}";
                RegistryKey newKey = rk.OpenSubKey(subkey);
                if (newKey != null)
                {
                    object objMailFlag = newKey.GetValue("Enable Email");
                    object objMailMailId = newKey.GetValue("EmailId");                    
                    newKey.Close();
                 
                    if (objMailFlag.ToString().Equals("1") && objMailMailId != null)
                    {
                        return true;
                    }
                    else
                        return false;
                }
            }
            catch (Exception )
            {
            }
            return false;
        }

        /// <summary>
        /// The daily-log option is read from the graph page on each call.
        /// </summary>
        private bool IsDailyActivityLogChecked()
        {
            return objGraphPage.CheckDailyActivityLog;
        }

        /// <summary>
        /// The ten placeholder lines set the size of the block that WriteMetaDataInFile later
        /// overwrites. bSessionFile chooses between the session writer and the daily writer, and
        /// the chosen writer must already be open.
        /// </summary>
        private void AppendMetaDataSection(bool bSessionFile)
        {
            string[] strInfo = { "[MetaData]", "Started = xx/xx/xxxx xx:xx:xx", "Duration = xxx:xx:xx", "Maximum Temperature = xxx.x", "Minimum Temperature = xxx.x", "Average Temperature = xxx.xx", "Maximum Humidity = xx", "Minimum Humidity = xx", "Average Humidity = xx.x", "[/End MetaData]" };
            string strColoumnNames = GetStringColumnName();

            if (bSessionFile)
            {
                fileCurrentData.WriteLine(strInfo[0]);
                fileCurrentData.WriteLine(strInfo[1]);
                fileCurrentData.WriteLine(strInfo[2]);
                fileCurrentData.WriteLine(strInfo[3]);
                fileCurrentData.WriteLine(strInfo[4]);
                fileCurrentData.WriteLine(strInfo[5]);
                fileCurrentData.WriteLine(strInfo[6]);
                fileCurrentData.WriteLine(strInfo[7]);
                fileCurrentData.WriteLine(strInfo[8]);
                fileCurrentData.WriteLine(strInfo[9]);
                fileCurrentData.WriteLine();
                fileCurrentData.WriteLine(strColoumnNames);
                fileCurrentData.Flush();
            }
            else
            {
                m_sWriterDailyActivityLog.WriteLine(strInfo[0]);
                m_sWriterDailyActivityLog.WriteLine(strInfo[1]);
                m_sWriterDailyActivityLog.WriteLine(strInfo[2]);
                m_sWriterDailyActivityLog.WriteLine(strInfo[3]);
                m_sWriterDailyActivityLog.WriteLine(strInfo[4]);
                m_sWriterDailyActivityLog.WriteLine(strInfo[5]);
                m_sWriterDailyActivityLog.WriteLine(strInfo[6]);
                m_sWriterDailyActivityLog.WriteLine(strInfo[7]);
                m_sWriterDailyActivityLog.WriteLine(strInfo[8]);
                m_sWriterDailyActivityLog.WriteLine(strInfo[9]);
                m_sWriterDailyActivityLog.WriteLine();
                m_sWriterDailyActivityLog.WriteLine(strColoumnNames);
                m_sWriterDailyActivityLog.Flush();
            }
        }

        /// <summary>
        /// With the arguments "fileLimit 500" the limit becomes 500. A missing or non-numeric next
        /// argument restores 31999, and without "fileLimit" the constructor's value stays.
        /// </summary>
        protected void SetFileLimit()
        {
            if (Program.arrListCommandArg.Contains("fileLimit"))
            {
                try
                {
                    m_iFileLimit = Int32.Parse(Program.arrListCommandArg[Program.arrListCommandArg.IndexOf("fileLimit") + 1].ToString());
                }
                catch (Exception)
                {
                    m_iFileLimit = 31999;
                }
            }
        }

        /// <summary>
        /// Returns the calling thread's current culture.
        /// </summary>
        protected CultureInfo GetCurrentCultureInfo()
        {
            CultureInfo cultureInfo = Thread.CurrentThread.CurrentCulture;

            return cultureInfo;
        }

        /// <summary>
        /// Returns the current culture's list separator and decimal separator, in that order; en-US
        /// gives "," and ".".
        /// </summary>
        protected string[] GetCultureInfo()
        {
            string listSeparator = Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator;
            string decimalSetting = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            return new string[] { listSeparator, decimalSetting };
        }

        /// <summary>
        /// The current culture's list separator, for example "," in en-US.
        /// </summary>
        protected string GetSeperator()
        {
            string listSeparator = Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator;
            return listSeparator;
        }

        /// <summary>
        /// The current culture's decimal separator, for example "." in en-US.
        /// </summary>
        protected string GetDecimalPoint()
        {
            string decimalSetting = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            return decimalSetting;
        }

        /// <summary>
        /// The header written after every metadata block, with 11 column names in the same order as
        /// the fields of each row.
        /// </summary>
        protected string GetStringColumnName()
        {
            // The separator is always a comma whatever the culture, matching the rows
            // WriteCurrentData writes and the 11-field split CalculateMinMaxValue expects.
            string strSeperator = ",";

            string strHeadingColumn =
                        "Temperature\\Humidity Graph" +
                        strSeperator +
                        "Time" +
                        strSeperator +
                        "Celsius(°C)" +
                        strSeperator +
                        "High Alarm" +
                        strSeperator +
                        "Low Alarm" +
                        strSeperator +
                        "Humidity(%rh)" +
                        strSeperator +
                        "High Alarm rh" +
                        strSeperator +
                        "Low Alarm rh" +
                        strSeperator +
                        "dew point(°C)" +
                        strSeperator +
                        "High Alarm dew" +
                        strSeperator +
                        "Low Alarm dew";

            return strHeadingColumn;
        }

        #region Memory allocation
        /// <summary>Dispose method</summary>
        
        protected override void Dispose( bool disposing )
        {
            // Cleanup runs only for explicit disposal once the components exist. The device handle
            // is unregistered and the tray icon removed before the container is disposed.
            if(disposing && components != null)
            {
                #region Unregister device
                USBComponent.UnRegisterWindowsHandle();
                this.notifyIcon.Dispose();
                components.Dispose();
                #endregion
            }
            base.Dispose( disposing );
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        /// InitializeComponent method initializes all the components of the form.
        /// </summary>
        private void InitializeComponent()
        {
            try
            {
                this.components = new System.ComponentModel.Container();
                this.contextMenuStrip  = new System.Windows.Forms.ContextMenuStrip();
                this.enableMonitorItem  = new System.Windows.Forms.ToolStripMenuItem();
                this.disableMonitorItem  = new System.Windows.Forms.ToolStripMenuItem();
                this.saveDataItem  = new System.Windows.Forms.ToolStripMenuItem();
                this.graphDataItem  = new System.Windows.Forms.ToolStripMenuItem();
                this.excelGraphItem  = new System.Windows.Forms.ToolStripMenuItem();
                this.savedDataToExcelItem  = new System.Windows.Forms.ToolStripMenuItem();
                this.currentDataToExcelItem  = new System.Windows.Forms.ToolStripMenuItem();
                this.settingsItem  = new System.Windows.Forms.ToolStripMenuItem();
                this.exitItem  = new System.Windows.Forms.ToolStripMenuItem();
                this.aboutBoxItem  = new System.Windows.Forms.ToolStripMenuItem();
                this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
                this.USBComponent = new EL_USB_RT_USBLib.USBHidComponent(this.components);

                this.SuspendLayout();

                // 
                // contextMenuStrip
                // 
                this.contextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
                this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.enableMonitorItem,
            this.disableMonitorItem,
            this.saveDataItem,
            this.excelGraphItem,
            this.settingsItem,
            this.aboutBoxItem,
            this.graphDataItem,
            this.exitItem});

                // 
                // enableMonitorItem
                // 
                this.enableMonitorItem.Enabled = false;
                this.enableMonitorItem.BackgroundImage = global::ELUSBRT.Properties.Resources.menuImage;
                this.enableMonitorItem.Text = "Enable Monitoring";
                this.enableMonitorItem.Click += new System.EventHandler(this.enablemonitor_Click);
                // 
                // disableMonitorItem
                // 
                this.disableMonitorItem.Enabled = false;
                this.disableMonitorItem.BackgroundImage = global::ELUSBRT.Properties.Resources.menuImage;
                this.disableMonitorItem.Text = "Disable Monitoring";
                this.disableMonitorItem.Click += new System.EventHandler(this.disablemonitor_Click);
                // 
                // saveDataItem
                // 
                this.saveDataItem.Enabled = false;
                this.saveDataItem.BackgroundImage = global::ELUSBRT.Properties.Resources.menuImage;
                this.saveDataItem.Text = "Save Data";
                this.saveDataItem.Click += new System.EventHandler(this.saveData_Click);
                // 
                // graphDataItem
                // 
                this.graphDataItem.Text = "Open Graph Data";
                this.graphDataItem.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
                this.graphDataItem.BackgroundImage = global::ELUSBRT.Properties.Resources.menuImage;
                this.graphDataItem.Click += new System.EventHandler(this.graphData_Click);
                // 
                // excelGraphItem
                // 
                this.excelGraphItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.savedDataToExcelItem,
            this.currentDataToExcelItem});
                this.excelGraphItem.BackgroundImage = global::ELUSBRT.Properties.Resources.menuImage;
                this.excelGraphItem.Text = "Export Data to Excel";
                // 
                // savedDataToExcelItem
                // 
                this.savedDataToExcelItem.BackgroundImage = global::ELUSBRT.Properties.Resources.menuImage;
                this.savedDataToExcelItem.Text = "Saved Data";
                this.savedDataToExcelItem.Click += new System.EventHandler(this.savedDataToExcel_Click);
                // 
                // currentDataToExcelItem
                // 
                this.currentDataToExcelItem.BackgroundImage = global::ELUSBRT.Properties.Resources.menuImage;
                this.currentDataToExcelItem.Enabled = false;
                this.currentDataToExcelItem.Text = "Current Data";
                this.currentDataToExcelItem.Click += new System.EventHandler(this.currentDataToExcel_Click);
                // 
                // settingsItem
                // 
                this.settingsItem.Text = "Settings";
                this.settingsItem.BackgroundImage = global::ELUSBRT.Properties.Resources.menuImage;
                this.settingsItem.Click += new System.EventHandler(this.settingsItem_Click);
                // 
                // aboutBoxItem
                // 
                this.aboutBoxItem.BackgroundImage = global::ELUSBRT.Properties.Resources.menuImage;
                this.aboutBoxItem.Text = "About TempElertUSB";
                this.aboutBoxItem.Click += new System.EventHandler(this.aboutBoxItem_Click);
                // 
                // exitItem
                // 
                this.exitItem.BackgroundImage = global::ELUSBRT.Properties.Resources.menuImage;
                this.exitItem.Text = "Exit";
                this.exitItem.Click += new System.EventHandler(this.exitItem_Click);
                // notifyIcon
                // 
                this.notifyIcon.ContextMenuStrip = this.contextMenuStrip;
                this.notifyIcon.Visible = true;
                this.notifyIcon.MouseMove += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseMove);
                this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
                this.notifyIcon.Icon = new System.Drawing.Icon(GetType(),"EL-USB-RT.ico");

                // 
                // this
                // 
                this.ClientSize = new System.Drawing.Size(10, 10);
                this.ControlBox = false;
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "ELUSBRT";
                this.ShowIcon = false;
                this.Icon = new System.Drawing.Icon(GetType(), "EL-USB-RT.ico");
                this.ShowInTaskbar = false;
                this.Text = "ELUSBRTApp";
                this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
                this.Load += new System.EventHandler(this.ELUSBRT_Load);

                this.ResumeLayout(false);
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}
