using System.Reflection;
using System.Resources;
using System.Threading;
using System.Globalization;

namespace Ixdalin.GLM100C.UI
{
    public class GlobalizedResourceManager
    {
        private static string m_sCultureName = "en-US";
        ResourceManager m_ResourceManager;

        /// <summary>
        /// This is a wrapper class for the ResourceManager class. 
        /// It determines the calling assembly, and reads from the corresponding resource file.
        /// </summary>
        /// <param name="resourceName">the name of the resource file including the name of the namespace where the resource file is situated</param>
        public GlobalizedResourceManager(string resourceName)
        {
            // get the calling assembly
            Assembly callingAssembly = Assembly.GetCallingAssembly();
            m_ResourceManager = new ResourceManager(resourceName, callingAssembly);
        }

        /// <summary>
        /// Returns the string from the resource file in the language used by the current thread
        /// </summary>
        /// <param name="name">the name of the string which needs to be returned from the corresponding resource file</param>
        /// <returns></returns>
        public string GetString(string name)
        {
            return m_ResourceManager.GetString(name);
        }

        /// <summary>
        /// This method sets the Global culture and was made for only testing purposes. 
        /// In an actual product or usage it is recommended to change the culture of the calling thread
        /// </summary>
        /// <param name="sCultureName">the name of the culture in which the application runs</param>
        public static void SetCultureName(string sCultureName)
        {
            m_sCultureName = sCultureName;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(m_sCultureName);
        }
    }
}
