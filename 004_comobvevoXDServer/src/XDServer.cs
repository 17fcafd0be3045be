/*
 * Exposes the server's read-only settings through one shared Default instance; each property looks
 * its value up by name and falls back to the default in its attribute when the configuration file
 * lacks it.
 */
using System.Configuration;

namespace com.obvevo.XD_Server
{
    /// <summary>
    /// The server's settings, read from the applicationSettings section of its App.config.
    /// </summary>
    public sealed class XDServer : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that the threads sharing Default can read settings
        /// safely.
        /// </summary>
        private static readonly XDServer defaultInstance = (XDServer)Synchronized(new XDServer());

        public static XDServer Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Application-scoped settings have no setter and can be changed only in the configuration
        /// file; the default string, e.g. "9090", is converted to the property's type before the
        /// cast.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("9090")]
        public int Port
        {
            get { return (int)this["Port"]; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("9091")]
        public int AutoConfigPort
        {
            get { return (int)this["AutoConfigPort"]; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("devices.txt")]
        public string AutoConfigFile
        {
            get { return (string)this["AutoConfigFile"]; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("130")]
        public int AutoConfigStart
        {
            get { return (int)this["AutoConfigStart"]; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("*")]
        public string AutoConfigAccessPoint
        {
            get { return (string)this["AutoConfigAccessPoint"]; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("/tmp/xdserver")]
        public string AutoUpdatePath
        {
            get { return (string)this["AutoUpdatePath"]; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("9092")]
        public int AutoConfigFilePort
        {
            get { return (int)this["AutoConfigFilePort"]; }
        }

        /// <summary>
        /// The default queue paths name private queues on the local machine ("." is this machine in
        /// a queue path).
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue(@".\private$\xdout")]
        public string OutQueue
        {
            get { return (string)this["OutQueue"]; }
        }

        [ApplicationScopedSetting, DefaultSettingValue(@".\private$\xdin")]
        public string InQueue
        {
            get { return (string)this["InQueue"]; }
        }
    }
}
