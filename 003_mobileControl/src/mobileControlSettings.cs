using System.Configuration;

namespace mobileControl
{
    /// <summary>
    /// The program's settings (App.config holds their values for this machine).
    /// </summary>
    public sealed class mobileControlSettings : ApplicationSettingsBase
    {
        private static readonly mobileControlSettings defaultInstance = (mobileControlSettings)Synchronized(new mobileControlSettings());

        public static mobileControlSettings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>Folder of the competitions that the scoring program leaves, and of the files this program writes.</summary>
        [UserScopedSetting, DefaultSettingValue(@"/tmp/mobileControl")]
        public string DataPath
        {
            get { return (string)this["DataPath"]; }
            set { this["DataPath"] = value; }
        }

        /// <summary>Folder of PinsJudges.csv, the judges' PINs.</summary>
        [UserScopedSetting, DefaultSettingValue(@"/tmp/mobileControl")]
        public string PathToTPSSettings
        {
            get { return (string)this["PathToTPSSettings"]; }
            set { this["PathToTPSSettings"] = value; }
        }

        /// <summary>Competitions are ready to load at start and their data is sent to the devices.</summary>
        [UserScopedSetting, DefaultSettingValue(@"False")]
        public bool AutoLoad
        {
            get { return (bool)this["AutoLoad"]; }
            set { this["AutoLoad"] = value; }
        }

        /// <summary>Start is sent after the data.</summary>
        [UserScopedSetting, DefaultSettingValue(@"False")]
        public bool AutoStart
        {
            get { return (bool)this["AutoStart"]; }
            set { this["AutoStart"] = value; }
        }

        /// <summary>A judge's sheet is printed when the signature arrives.</summary>
        [UserScopedSetting, DefaultSettingValue(@"False")]
        public bool AutoPrint
        {
            get { return (bool)this["AutoPrint"]; }
            set { this["AutoPrint"] = value; }
        }

        /// <summary>The results file is written in its encrypted form.</summary>
        [UserScopedSetting, DefaultSettingValue(@"False")]
        public bool UseEncryption
        {
            get { return (bool)this["UseEncryption"]; }
            set { this["UseEncryption"] = value; }
        }

        /// <summary>Digits of a new PIN.</summary>
        [UserScopedSetting, DefaultSettingValue(@"4")]
        public int PinLength
        {
            get { return (int)this["PinLength"]; }
            set { this["PinLength"] = value; }
        }

        /// <summary>Queue to the devices, the XD server's OutQueue.</summary>
        [UserScopedSetting, DefaultSettingValue(@".\private$\xdout")]
        public string OutQueue
        {
            get { return (string)this["OutQueue"]; }
            set { this["OutQueue"] = value; }
        }

        /// <summary>Queue from the devices, the XD server's InQueue.</summary>
        [UserScopedSetting, DefaultSettingValue(@".\private$\xdin")]
        public string InQueue
        {
            get { return (string)this["InQueue"]; }
            set { this["InQueue"] = value; }
        }

        /// <summary>Access points whose devices the auto-configuration accepts, comma separated; * accepts any.</summary>
        [UserScopedSetting, DefaultSettingValue(@"*")]
        public string AccessPoints
        {
            get { return (string)this["AccessPoints"]; }
            set { this["AccessPoints"] = value; }
        }
    }
}
