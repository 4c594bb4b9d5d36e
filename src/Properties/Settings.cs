/*
 * Declares the application's user-scoped settings on ApplicationSettingsBase and exposes them
 * through one shared, synchronized instance. Each property casts the indexer's object to its own
 * type, using a string key equal to the property name. When no saved value exists, the
 * DefaultSettingValue text is converted to that type by its converter. The window values and the
 * OAD values share this one instance. The connection values are added by the other part of the
 * partial class.
 */
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

namespace BTool.Properties
{
    /// <summary>
    /// User settings: the main window's place and the OAD options.
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single instance so that access from different threads is
        /// serialized; Default always returns this same wrapper.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool FormMain_FirstTimeStart
        {
            // The indexer key must match the property name exactly, because
            // ApplicationSettingsBase looks settings up by property name; a mismatched string
            // throws when read.
            get { return (bool)this["FormMain_FirstTimeStart"]; }
            set { this["FormMain_FirstTimeStart"] = value; }
        }

        /// <summary>
        /// The default text "1000, 720" is parsed by the Size converter as width, then height.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("1000, 720")]
        public Size FormMain_Size
        {
            get { return (Size)this["FormMain_Size"]; }
            set { this["FormMain_Size"] = value; }
        }

        /// <summary>
        /// The default 0, 0 is the top-left corner of the screen.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0, 0")]
        public Point FormMain_Location
        {
            get { return (Point)this["FormMain_Location"]; }
            set { this["FormMain_Location"] = value; }
        }

        /// <summary>
        /// Stored by the enum member's name; the default "Normal" maps to FormWindowState.Normal.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Normal")]
        public FormWindowState FormMain_WindowState
        {
            get { return (FormWindowState)this["FormMain_WindowState"]; }
            set { this["FormMain_WindowState"] = value; }
        }

        /// <summary>
        /// Declared as ushort, unlike the uint connection values, so the getter's cast expects a
        /// ushort stored value.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("240")]
        public ushort Oad_BlockSize
        {
            get { return (ushort)this["Oad_BlockSize"]; }
            set { this["Oad_BlockSize"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool Oad_EnableImage
        {
            get { return (bool)this["Oad_EnableImage"]; }
            set { this["Oad_EnableImage"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Oad_UseExternalFlash
        {
            get { return (bool)this["Oad_UseExternalFlash"]; }
            set { this["Oad_UseExternalFlash"] = value; }
        }

        /// <summary>
        /// Directory and file name are kept as two separate strings.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string Oad_FileDirectory
        {
            get { return (string)this["Oad_FileDirectory"]; }
            set { this["Oad_FileDirectory"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Oad_FileName
        {
            get { return (string)this["Oad_FileName"]; }
            set { this["Oad_FileName"] = value; }
        }

        /// <summary>
        /// False by default; the four Oad_Connection values below form a set of their own, separate
        /// from the Connection_ settings.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Oad_Connection_UseConnSettings
        {
            get { return (bool)this["Oad_Connection_UseConnSettings"]; }
            set { this["Oad_Connection_UseConnSettings"] = value; }
        }

        /// <summary>
        /// The defaults 8 and 16 give a range, unlike the equal 80 and 80 pair of the Connection_
        /// settings.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("8")]
        public uint Oad_Connection_MinInterval
        {
            get { return (uint)this["Oad_Connection_MinInterval"]; }
            set { this["Oad_Connection_MinInterval"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("16")]
        public uint Oad_Connection_MaxInterval
        {
            get { return (uint)this["Oad_Connection_MaxInterval"]; }
            set { this["Oad_Connection_MaxInterval"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public uint Oad_Connection_PeripheralLatency
        {
            get { return (uint)this["Oad_Connection_PeripheralLatency"]; }
            set { this["Oad_Connection_PeripheralLatency"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("2000")]
        public uint Oad_Connection_SupervisionTimeout
        {
            get { return (uint)this["Oad_Connection_SupervisionTimeout"]; }
            set { this["Oad_Connection_SupervisionTimeout"] = value; }
        }
    }
}
