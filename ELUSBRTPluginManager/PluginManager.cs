using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace ELUSBRTPluginManager
{
    public enum ELUSBDataType
    {
        TemperatureNormal, TemperatureHigh, TemperatureLow,
        RHNormal, RHHigh, RHLow,
        DewPointNormal, DewPointHigh, DewPointLow,
        DewPointThresholdType
    }

    /// <summary>
    /// One reading of the device.
    /// </summary>
    public class ELUSBDataEventArgs : EventArgs
    {
        public bool IsCelsius { get; set; }
        public DateTime MeasurementDateTime { get; set; }
        public byte RH { get; set; }
        public float Temperature { get; set; }
    }

    /// <summary>
    /// The alarm state of a reading; every state starts normal.
    /// </summary>
    public class ELUSBNotificationEventArgs : EventArgs
    {
        public ELUSBDataType TemperatureType { get; set; } = ELUSBDataType.TemperatureNormal;
        public ELUSBDataType RHType { get; set; } = ELUSBDataType.RHNormal;
        public ELUSBDataType DewPointType { get; set; } = ELUSBDataType.DewPointNormal;
        public ELUSBDataType DewPointThresholdType { get; set; } = ELUSBDataType.DewPointNormal;
        public bool IsCelcius { get; set; }
        public DateTime MeasurementDateTime { get; set; }
        public byte RH { get; set; }
        public float Temperature { get; set; }
        public float DewPoint { get; set; }
        public float DewThresholdValue { get; set; }
    }

    /// <summary>
    /// A day's activity log: its summary and the file itself.
    /// </summary>
    public class ELUSBRTDailyActivityMailNotification : EventArgs
    {
        public ELUSBRTDailyActivityMailNotification(string content, string fileName)
        {
            Content = content;
            FileName = fileName;
        }

        public string Content { get; private set; }
        public string FileName { get; private set; }
    }

    /// <summary>
    /// What a plug-in in the Plugins folder implements to hear of the device.
    /// </summary>
    public interface IELUSBRTPlugin
    {
        string PluginId { get; }
        void DeviceConnected();
        void DeviceDisconnected();
        void DeviceDataRecived(object sender, ELUSBDataEventArgs e);
        void AlarmNotification(object sender, ELUSBNotificationEventArgs e);
        void DailyActivityLogSend(object sender, ELUSBRTDailyActivityMailNotification e);
        void ShowSettings(IWin32Window owner);
    }

    /// <summary>
    /// Loads the plug-ins of the Plugins folder beside the program and hands each call to every
    /// one of them; a plug-in that throws does not keep the call from the others.
    /// </summary>
    public class PluginManager
    {
        private readonly List<IELUSBRTPlugin> m_listPlugins = new List<IELUSBRTPlugin>();

        public PluginManager()
        {
            // The folder of this library, which sits beside the program.
            string strPluginFolder = Path.Combine(Path.GetDirectoryName(typeof(PluginManager).Assembly.Location), "Plugins");
            if (!Directory.Exists(strPluginFolder))
                return;

            foreach (string strFile in Directory.GetFiles(strPluginFolder, "*.dll"))
            {
                try
                {
                    foreach (Type type in Assembly.LoadFrom(strFile).GetExportedTypes())
                    {
                        if (typeof(IELUSBRTPlugin).IsAssignableFrom(type) && !type.IsAbstract)
                            m_listPlugins.Add((IELUSBRTPlugin)Activator.CreateInstance(type));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public void DeviceConnected()
        {
            ForEachPlugin(delegate (IELUSBRTPlugin plugin) { plugin.DeviceConnected(); });
        }

        public void DeviceDisconnected()
        {
            ForEachPlugin(delegate (IELUSBRTPlugin plugin) { plugin.DeviceDisconnected(); });
        }

        public void DeviceDataRecived(object sender, ELUSBDataEventArgs e)
        {
            ForEachPlugin(delegate (IELUSBRTPlugin plugin) { plugin.DeviceDataRecived(sender, e); });
        }

        public void AlarmNotification(object sender, ELUSBNotificationEventArgs e)
        {
            ForEachPlugin(delegate (IELUSBRTPlugin plugin) { plugin.AlarmNotification(sender, e); });
        }

        public void DailyActivityLogSend(object sender, ELUSBRTDailyActivityMailNotification e)
        {
            ForEachPlugin(delegate (IELUSBRTPlugin plugin) { plugin.DailyActivityLogSend(sender, e); });
        }

        /// <summary>
        /// Opens the settings dialog of the plug-in with this id; false when none is loaded.
        /// </summary>
        public bool ShowPluginSettings(string pluginId, IWin32Window owner)
        {
            foreach (IELUSBRTPlugin plugin in m_listPlugins)
            {
                if (String.Equals(plugin.PluginId, pluginId, StringComparison.OrdinalIgnoreCase))
                {
                    plugin.ShowSettings(owner);
                    return true;
                }
            }
            return false;
        }

        private void ForEachPlugin(Action<IELUSBRTPlugin> call)
        {
            foreach (IELUSBRTPlugin plugin in m_listPlugins)
            {
                try
                {
                    call(plugin);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
