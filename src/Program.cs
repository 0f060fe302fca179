/*
 * Starts the Windows Forms application. Main first checks that nine companion DLLs exist, copies
 * the command-line arguments into a shared static list, and runs the main form only if every file
 * is present. A named mutex keeps it to one running instance: a second launch brings the first
 * instance's window forward and then ends. A missing file or an exception during the check ends
 * startup.
 */
namespace ELUSBRT
{
    using System;
    using System.Collections;
    using System.Threading;
    using System.Windows.Forms;
    using System.IO;

    internal static class Program
    {
        /// <summary>
        /// Kept in a static field so the mutex stays referenced for the whole of Application.Run.
        /// </summary>
        private static Mutex singleInstance;
        /// <summary>
        /// Filled in Main before the file check result is acted on, so it holds the arguments even
        /// when startup stops. It may be null or partly filled if copying throws, since the
        /// exception is swallowed.
        /// </summary>
        public static ArrayList arrListCommandArg;

        [STAThread]
        private static void Main(string[] args)
        {

            // The check runs first, but its result is only acted on after the arguments are
            // copied.
            bool IsRequiredFilesExists = CheckRequiredFiles();
            try
            {
                arrListCommandArg = new ArrayList(args.Length);
                for (int i = 0; i < args.Length; i++)
                {
                    arrListCommandArg.Add(args[i]);
                }
            }
            catch (Exception)
            {

            }

            if (!IsRequiredFilesExists)
            {
                return;
            }

            // The mutex is not owned when created. Ownership comes from WaitOne below, and the
            // name is shared across processes.
            singleInstance = new Mutex(false, "EL-USB-RT");

            // Waits 1 ms. True means no other instance holds the mutex, so this process becomes
            // the running one.
            if (singleInstance.WaitOne(1, true))
            {
                Application.Run(new ELUSBRT());
            }
            else
            {
                // Another instance owns the mutex, so its window is brought forward by title and
                // this process returns.
                Win32APIs.WindowsHelper.ActivateWindow("EL-USB-RT");
            }

            // Attached only after Run has returned or the other window has been activated.
            Application.ApplicationExit += new EventHandler(Application_ApplicationExit);
        }

        /// <summary>
        /// Checks each DLL in turn and stops at the first missing one, naming it in a message box.
        /// The email plugin is looked for in the Plugins subfolder and the rest directly in the
        /// startup folder.
        /// </summary>
        private static bool CheckRequiredFiles()
        {
            try
            {
                string AppPath = Application.StartupPath;

                string FilePath = AppPath + "\\Plugins\\ELUSBRTEmailPlugin.dll";

                if (!File.Exists(FilePath))
                {
                    MessageBox.Show("Required file not found : ELUSBRTEmailPlugin.dll", "TempElertUSB");
                    return false;
                }

                FilePath = AppPath + "\\ELUSBRTExportToExcel.dll";
                if (!File.Exists(FilePath))
                {
                    MessageBox.Show("Required file not found : ELUSBRTExportToExcel.dll", "TempElertUSB");
                    return false;
                }

                FilePath = AppPath + "\\ELUSBRTGraphControl.dll";
                if (!File.Exists(FilePath))
                {
                    MessageBox.Show("Required file not found : ELUSBRTGraphControl.dll", "TempElertUSB");
                    return false;
                }

                FilePath = AppPath + "\\ELUSBRTLib.dll";
                if (!File.Exists(FilePath))
                {
                    MessageBox.Show("Required file not found : ELUSBRTLib.dll", "TempElertUSB");
                    return false;
                }

                FilePath = AppPath + "\\ELUSBRTPluginManager.dll";
                if (!File.Exists(FilePath))
                {
                    MessageBox.Show("Required file not found : ELUSBRTPluginManager.dll", "TempElertUSB");
                    return false;
                }

                FilePath = AppPath + "\\DnsLookup.dll";
                if (!File.Exists(FilePath))
                {
                    MessageBox.Show("Required file not found : DnsLookup.dll", "TempElertUSB");
                    return false;
                }

                FilePath = AppPath + "\\CustomizeOpenFileDialog.dll";
                if (!File.Exists(FilePath))
                {
                    MessageBox.Show("Required file not found : CustomizeOpenFileDialog.dll", "TempElertUSB");
                    return false;
                }

                FilePath = AppPath + "\\ELUSBRTPrintLibrary.dll";
                if (!File.Exists(FilePath))
                {
                    MessageBox.Show("Required file not found : ELUSBRTPrintLibrary.dll", "TempElertUSB");
                    return false;
                }

                FilePath = AppPath + "\\ELUSBRTMessageBox.dll";
                if (!File.Exists(FilePath))
                {
                    MessageBox.Show("Required file not found : ELUSBRTMessageBox.dll", "TempElertUSB");
                    return false;
                }

                return true;

            }
            catch (Exception)
            {
                // Any failure while checking counts as a missing file, and no message is shown.
                return false;
            }
        }

        /// <summary>
        /// Shows a message box with its own name when the exit event is raised.
        /// </summary>
        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            MessageBox.Show("Application_ApplicationExit");
        }

    }
}
