using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ELUSBRT;
using Microsoft.Win32;
using TrayForm = ELUSBRT.ELUSBRT;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TrayTests
{
    /// <summary>
    /// Runs the tray program in this process on a UI thread of its own, made as Program.Main
    /// makes it, with the device stand-in's file in a fresh folder. The test command gives the
    /// process a HOME of its own, whose EL-USB-RT folders and settings each run starts without.
    /// </summary>
    internal sealed class ProgramHarness : IDisposable
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        public static readonly string AppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EL-USB-RT");
        public static readonly string Documents = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "EL-USB-RT");
        public static readonly string SessionFile = Path.Combine(AppData, "EL-USB-RT_Current_Session.txt");
        public readonly string DeviceFile = Path.Combine(Path.GetTempPath(), "elusbrt-device-" + Guid.NewGuid() + ".txt");
        public TrayForm Tray;
        private readonly Thread m_thread;

        public ProgramHarness(params string[] args) : this(true, args)
        {
        }

        public ProgramHarness(bool clean, params string[] args)
        {
            if (clean)
            {
                foreach (string dir in new[] { AppData, Documents })
                    if (Directory.Exists(dir))
                        Directory.Delete(dir, true);
                Registry.CurrentUser.DeleteSubKeyTree("Software\\Lansano Electronics Ltd.", false);
            }
            Environment.SetEnvironmentVariable("ELUSBRT_DEVICE", DeviceFile);
            typeof(TrayForm).Assembly.GetType("ELUSBRT.Program").GetField("arrListCommandArg").SetValue(null, new ArrayList(args));
            ManualResetEvent ready = new ManualResetEvent(false);
            m_thread = new Thread(delegate ()
            {
                Tray = new TrayForm();
                Tray.Load += delegate { ready.Set(); };
                Application.Run(Tray);
            });
            m_thread.SetApartmentState(ApartmentState.STA);
            m_thread.IsBackground = true;
            m_thread.Start();
            if (!ready.WaitOne(30000))
                throw new TimeoutException("the tray form did not start");
        }

        public GraphContainer Graph
        {
            get { return (GraphContainer)Get("objGraphPage"); }
        }

        public object Get(string field)
        {
            return Get(Tray, field);
        }

        public static object Get(object target, string field)
        {
            return target.GetType().GetField(field, Any).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, Any).SetValue(target, value);
        }

        /// <summary>
        /// Runs on the UI thread and waits for the result.
        /// </summary>
        public T Ui<T>(Func<T> func)
        {
            return (T)Tray.Invoke(func);
        }

        public void Ui(Action action)
        {
            Tray.Invoke(action);
        }

        /// <summary>
        /// Calls a method of the tray form on the UI thread; Post does not wait, for a call that
        /// opens a modal dialog.
        /// </summary>
        public object Call(string method, params object[] args)
        {
            return Ui(() => typeof(TrayForm).GetMethod(method, Any).Invoke(Tray, args));
        }

        public void Post(string method)
        {
            Tray.BeginInvoke((Action)(() => typeof(TrayForm).GetMethod(method, Any).Invoke(Tray, new object[] { null, EventArgs.Empty })));
        }

        public void Post(Action action)
        {
            Tray.BeginInvoke(action);
        }

        public void Plug(string reading)
        {
            File.WriteAllText(DeviceFile, reading + "\n");
        }

        public void Unplug()
        {
            File.Delete(DeviceFile);
        }

        public static void WaitFor(Func<bool> condition, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("condition not met in " + seconds + " s");
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Plugs the device in and waits for the first logged rows of the session.
        /// </summary>
        public void PlugAndLog(string reading, int rows = 1)
        {
            Plug(reading);
            WaitFor(() => DataRows(SessionFile).Length >= rows);
        }

        public static string[] Lines(string file)
        {
            using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToArray();
        }

        /// <summary>
        /// The data rows of a data file: the lines after its 12-line header.
        /// </summary>
        public static string[] DataRows(string file)
        {
            if (!File.Exists(file))
                return new string[0];
            return Lines(file).Where(l => l.Split(',').Length == 11 && !l.StartsWith("Temperature")).ToArray();
        }

        /// <summary>
        /// Waits for a visible form with this caption, as a dialog the program opened.
        /// </summary>
        public Form WaitForForm(string caption, int seconds = 20)
        {
            Form found = null;
            WaitFor(() => (found = Ui(() => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Text == caption))) != null, seconds);
            return found;
        }

        public bool IsFormOpen(string caption)
        {
            return Ui(() => Application.OpenForms.Cast<Form>().Any(f => f.Visible && f.Text == caption));
        }

        public static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in AllControls(child))
                    yield return grandChild;
            }
        }

        public T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            return Ui(() => AllControls(parent).OfType<T>().First(match));
        }

        public void Click(Form form, string buttonText)
        {
            Button button = Find<Button>(form, b => b.Text.Replace("&", "") == buttonText);
            Post(() => button.PerformClick());
        }

        /// <summary>
        /// Answers the "save data?" prompt.
        /// </summary>
        public void AnswerSavePrompt(string answer)
        {
            Click(WaitForForm("TempElertUSB"), answer);
        }

        /// <summary>
        /// Answers the open or save file dialog with this file.
        /// </summary>
        public void ChooseFile(string caption, string fileName)
        {
            Form dialog = WaitForForm(caption);
            Ui(() => AllControls(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName);
            Click(dialog, caption == "Open" ? "Open" : "Save");
        }

        public void Dispose()
        {
            try
            {
                Ui(() => Graph.NoBackup = true);
                if (File.Exists(DeviceFile))
                    File.Delete(DeviceFile);
                Post("exitItem_Click");
            }
            catch (Exception)
            {
            }
            if (!m_thread.Join(15000))
                m_thread.Abort();
        }
    }
}
