/*
 * The program's user settings: the logger switch, the language file and culture, and the menu choices
 * (decimal digits, length unit, how readings are typed into a workbook, automatic update check).
 * Save keeps them for the next start.
 */
using System.Configuration;

namespace Ixdalin.GLM100C.UI.Properties
{
    /// <summary>
    /// Each property reads and writes a value under its own name in the base class store. They are
    /// user scoped, so values are kept per user, and a DefaultSettingValue applies until a value is
    /// saved.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single instance so that calls from several threads are
        /// serialized; Default always returns this one instance.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default { get { return defaultInstance; } }

        /// <summary>
        /// Off by default.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool EnableAppLogger { get { return (bool)this["EnableAppLogger"]; } set { this["EnableAppLogger"] = value; } }

        /// <summary>
        /// Defaults to en-US.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("en-US")]
        public string Culture { get { return (string)this["Culture"]; } set { this["Culture"] = value; } }

        [UserScopedSetting, DefaultSettingValue("GLM100C_Language.xml")]
        public string ConfigurationFile { get { return (string)this["ConfigurationFile"]; } set { this["ConfigurationFile"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CurrentCultureKey { get { return (string)this["CurrentCultureKey"]; } set { this["CurrentCultureKey"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CurrentCultureValue { get { return (string)this["CurrentCultureValue"]; } set { this["CurrentCultureValue"] = value; } }

        /// <summary>
        /// This and the next two flags choose the decimal digits; by default only MnuThreeDigits is
        /// true. The class itself does not keep exactly one of them true.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MnuSingleDigit { get { return (bool)this["MnuSingleDigit"]; } set { this["MnuSingleDigit"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MnuDoubleDigits { get { return (bool)this["MnuDoubleDigits"]; } set { this["MnuDoubleDigits"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool MnuThreeDigits { get { return (bool)this["MnuThreeDigits"]; } set { this["MnuThreeDigits"] = value; } }

        /// <summary>
        /// This and the next five flags choose the length unit; by default only MnuMeter is true.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool MnuMeter { get { return (bool)this["MnuMeter"]; } set { this["MnuMeter"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MnuCM { get { return (bool)this["MnuCM"]; } set { this["MnuCM"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MnuMM { get { return (bool)this["MnuMM"]; } set { this["MnuMM"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MnuInch { get { return (bool)this["MnuInch"]; } set { this["MnuInch"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MnuFeet { get { return (bool)this["MnuFeet"]; } set { this["MnuFeet"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MnuTaiFeet { get { return (bool)this["MnuTaiFeet"]; } set { this["MnuTaiFeet"] = value; } }

        /// <summary>
        /// This and the next two flags choose how readings are typed into a workbook; by default
        /// only MnuNextLine is true.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool MnuNextLine { get { return (bool)this["MnuNextLine"]; } set { this["MnuNextLine"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MnuLtoR { get { return (bool)this["MnuLtoR"]; } set { this["MnuLtoR"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MnuManual { get { return (bool)this["MnuManual"]; } set { this["MnuManual"] = value; } }

        /// <summary>
        /// The automatic update check is off until the user turns it on.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MnuAutomaticUpdate { get { return (bool)this["MnuAutomaticUpdate"]; } set { this["MnuAutomaticUpdate"] = value; } }
    }
}
