/*
 * The messages the program shows before its language resources are read.
 */
namespace Ixdalin.GLM100C.UI.Properties
{
    public static class Resources
    {
        public static string CONFIG_FILE_MISSING { get { return "The language file GLM100C_Language.xml is missing or damaged. Please reinstall the application."; } }

        public static string MISSING_DATA_CONFIG_XML_VALUE { get { return "The language file GLM100C_Language.xml lacks a required value. Please reinstall the application."; } }
    }
}
