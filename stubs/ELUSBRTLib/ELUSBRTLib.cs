// Stand-in for ELUSBRTLib.dll, the USB device and its driver. The device is a text file: its
// path is in the environment variable ELUSBRT_DEVICE, else EL-USB-RT-Device.txt in the current
// folder. The device is plugged in while the file exists, and its last non-empty line
// "temperature,humidity" (for example 21.5,45, invariant culture) is the current reading.
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace EL_USB_RT_USBLib
{
    public class USBHidComponent : Component
    {
        public event EventHandler OnELUSBRTDeviceConnected;
        public event EventHandler OnELUSBRTDeviceDisconnected;

        private System.Windows.Forms.Timer m_timerDevicePoll;
        private bool m_bConnected;
        private bool m_bReading = true;

        public USBHidComponent(IContainer container)
        {
            container.Add(this);
            m_timerDevicePoll = new System.Windows.Forms.Timer(container);
            m_timerDevicePoll.Interval = 500;
            m_timerDevicePoll.Tick += new EventHandler(DevicePoll_Tick);
        }

        private static string DeviceFileName
        {
            get
            {
                string strPath = Environment.GetEnvironmentVariable("ELUSBRT_DEVICE");
                return String.IsNullOrEmpty(strPath) ? Path.GetFullPath("EL-USB-RT-Device.txt") : strPath;
            }
        }

        /// <summary>
        /// Starts watching for the device; its arrival and removal raise the events.
        /// </summary>
        public void RegisterWindowsHandle(IntPtr handle)
        {
            m_timerDevicePoll.Start();
        }

        public void UnRegisterWindowsHandle()
        {
            m_timerDevicePoll.Stop();
        }

        /// <summary>
        /// Device arrival and removal come from the poll timer, so no window message is needed.
        /// </summary>
        public void ProcessMessages(ref Message m)
        {
        }

        public void StartReadingFromDevice()
        {
            m_bReading = true;
        }

        public void StopReadingFromDevice()
        {
            m_bReading = false;
        }

        /// <summary>
        /// Waits one sample period, then returns the current reading. With no reading (reading
        /// stopped, no file, a line that does not parse) both values are left as they are.
        /// </summary>
        public void GetDataFromDevice(ref double temperature, ref byte humidity)
        {
            Thread.Sleep(250);
            try
            {
                if (!m_bReading)
                    return;

                string strLast = null;
                using (StreamReader reader = new StreamReader(new FileStream(DeviceFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Trim().Length != 0)
                            strLast = line;
                    }
                }

                string[] fields = strLast.Split(',');
                double dbTemperature = Double.Parse(fields[0], CultureInfo.InvariantCulture);
                byte byteHumidity = Byte.Parse(fields[1].Trim(), CultureInfo.InvariantCulture);
                temperature = dbTemperature;
                humidity = byteHumidity;
            }
            catch (Exception)
            {
            }
        }

        private void DevicePoll_Tick(object sender, EventArgs e)
        {
            bool bConnected = File.Exists(DeviceFileName);
            if (bConnected == m_bConnected)
                return;

            m_bConnected = bConnected;
            EventHandler handler = bConnected ? OnELUSBRTDeviceConnected : OnELUSBRTDeviceDisconnected;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
