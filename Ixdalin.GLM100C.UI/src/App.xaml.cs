/*
 * Starts the application: when logging is enabled it creates the application logger and records a
 * start event. It then installs a shared focus visual style and reads the culture list from the
 * configuration XML beside the executable. The culture entry whose ResourceKey equals the Culture
 * setting has its key and display text saved into the user settings. Any failure while reading
 * that file shows a message box and shuts the application down.
 */
using Ixdalin.GLM100C.Logger;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Animation;
using System.Xml;
using WPFToolkit.Utilities;

namespace Ixdalin.GLM100C.UI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Read once, when the class is first used, so a later change to the setting takes effect
        /// only after a restart; appLogger stays null while this is false, which is why every
        /// caller checks it first.
        /// </summary>
        public static bool EnableAppLogger = Ixdalin.GLM100C.UI.Properties.Settings.Default.EnableAppLogger;

        /// <summary>
        /// Application startup function is overridden to set culture based on config file.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            //enable App logger if required
            if (EnableAppLogger)
            {
                appLogger = ApplicationLogger.GetInstance(AppLoggerPath);
                // Records a START event tagged with this class's full name and this method's name;
                // the two empty strings fill the places that error handlers use for the message
                // and stack trace.
                appLogger.LogAppData(new Ixdalin.GLM100C.Logger.ApplicationLogger.ApplicationEvent(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, AppEventType.START, string.Empty, string.Empty));
            }
            // Registers the focus visual style at application level, so lookups of the default
            // focus style get the one from the shared dictionary; Add throws if that key already
            // exists.
            Application.Current.Resources.Add(SystemParameters.FocusVisualStyleKey,
                 CommonSettings.CommonResourceDictionary[SystemParameters.FocusVisualStyleKey]);
            //Set CULTURE objects in app
            String cultureSetting = Ixdalin.GLM100C.UI.Properties.Settings.Default.Culture;

            
            try
            {
                string category = "Cultures";
                string resourceKey = "";
                string displayText = "";
                // The file name comes from settings and is resolved against the application base
                // directory, not the working directory.
                string configXML = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, Ixdalin.GLM100C.UI.Properties.Settings.Default.ConfigurationFile);

                XmlDocument doc = new XmlDocument();
                doc.Load(configXML);

                XmlNodeList nodeList = doc.SelectNodes("/ConfigSettings/" + category + "/Culture");
                
                System.Diagnostics.Debug.WriteLine("Session Step 1");
                // Every entry is compared; if several share the configured key, each is saved in
                // turn and the last wins, and if none match the saved culture values are left
                // unchanged.
                foreach (XmlNode culture in nodeList)
                {
                    // A Culture element lacking ResourceKey or DisplayText gives a null node here,
                    // and the InnerText access raises the NullReferenceException handled below.
                    resourceKey = culture.SelectSingleNode("ResourceKey").InnerText;
                    displayText = culture.SelectSingleNode("DisplayText").InnerText;
                    if (resourceKey == cultureSetting)
                    {
                        Ixdalin.GLM100C.UI.Properties.Settings.Default.CurrentCultureKey = resourceKey;
                        Ixdalin.GLM100C.UI.Properties.Settings.Default.CurrentCultureValue = displayText;
                        Ixdalin.GLM100C.UI.Properties.Settings.Default.Save();
                    }
                }
            }
            catch (FileNotFoundException ex)
            {
                // A missing file, malformed XML and a missing child element all show the
                // missing-file message and end the application; any other error shows the
                // missing-value message instead.
                System.Diagnostics.Debug.WriteLine("Session Step F");

                string logErrorMessage = string.Format("Error in Application Startup : {0}.", ex.Message.ToString());
                System.Diagnostics.Debug.WriteLine(logErrorMessage);
                MessageBox.Show(Ixdalin.GLM100C.UI.Properties.Resources.CONFIG_FILE_MISSING);
                Application.Current.Shutdown();
            }
            catch (XmlException ex)
            {
                System.Diagnostics.Debug.WriteLine("Session Step F");

                string logErrorMessage = string.Format("Error in Application Startup : {0}.", ex.Message.ToString());
                System.Diagnostics.Debug.WriteLine(logErrorMessage);
                MessageBox.Show(Ixdalin.GLM100C.UI.Properties.Resources.CONFIG_FILE_MISSING);
                Application.Current.Shutdown();
            }
            catch (NullReferenceException ex)
            {
                System.Diagnostics.Debug.WriteLine("Session Step F");

                string logErrorMessage = string.Format("Error in Application Startup : {0}.", ex.Message.ToString());
                System.Diagnostics.Debug.WriteLine(logErrorMessage);
                MessageBox.Show(Ixdalin.GLM100C.UI.Properties.Resources.CONFIG_FILE_MISSING);
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                string logErrorMessage = string.Format("Error in Application Startup : {0}.", ex.Message.ToString());
                System.Diagnostics.Debug.WriteLine(logErrorMessage);
                System.Diagnostics.Debug.WriteLine("Session Step E");
                MessageBox.Show(Ixdalin.GLM100C.UI.Properties.Resources.MISSING_DATA_CONFIG_XML_VALUE);
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// When attached as the handler, it overwrites CrashLog.txt in the current working
        /// directory with the latest exception's message, stack trace and source; Handled is left
        /// unchanged.
        /// </summary>
        public void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            string strError = "DispatcherUnhandledException: \n" + e.Exception.Message + e.Exception.StackTrace + e.Exception.Source;
            System.IO.File.WriteAllText("CrashLog.txt", strError);
        }
    }
}
