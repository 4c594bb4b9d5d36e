/*
 * Adds four user-scoped uint connection settings to the partial Settings class. Each property
 * reads and writes through the settings indexer, using a key equal to its own name. When no saved
 * value exists, the default strings are converted to uint.
 */
using System.Configuration;

namespace BTool.Properties
{
    /// <summary>
    /// The Discover/Connect tab's connection settings.
    /// </summary>
    internal sealed partial class Settings
    {
        /// <summary>
        /// Minimum and maximum interval both default to 80, so by default the request asks for one
        /// fixed interval rather than a range.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("80")]
        public uint Connection_MinInterval
        {
            get { return (uint)this["Connection_MinInterval"]; }
            set { this["Connection_MinInterval"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("80")]
        public uint Connection_MaxInterval
        {
            get { return (uint)this["Connection_MaxInterval"]; }
            set { this["Connection_MaxInterval"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public uint Connection_PeripheralLatency
        {
            get { return (uint)this["Connection_PeripheralLatency"]; }
            set { this["Connection_PeripheralLatency"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("2000")]
        public uint Connection_SupervisionTimeout
        {
            get { return (uint)this["Connection_SupervisionTimeout"]; }
            set { this["Connection_SupervisionTimeout"] = value; }
        }
    }
}
