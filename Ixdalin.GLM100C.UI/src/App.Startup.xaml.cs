/*
 * Application start and shutdown: chooses the display language from an XML file beside the
 * executable, creates the shared resource manager, refuses a second running instance, parses the
 * logger and update-mode switches, and then opens MenuWin.xaml. The static flags, paths and logger
 * set here are read later by windows such as the update dialog, so they are settled before any
 * window opens. Every validation failure ends the process through ShowErrorMessageAndExit, which
 * needs ResourceManager and therefore runs only after language setup.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Ixdalin.GLM100C.CommunicationHandler;
using System.Windows.Media.Animation;
using Ixdalin.GLM100C.Logger;

using System.Xml;
using System.Resources;

namespace Ixdalin.GLM100C.UI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public string sddl = "O:BAG:BAD:(A;;0x7;;;PS)(A;;0x3;;;SY)(A;;0x7;;;BA)(A;;0x3;;;AC)(A;;0x3;;;LS)(A;;0x3;;;NS)";

        public enum EOAUTHNCAP
        {
            None = 0x00000000,
            MutualAuth = 0x00000001,
            StaticCloaking = 0x00000020,
            DynamicCloaking = 0x00000040,
            AnyAuthority = 0x00000080,
            MakeFullSIC = 0x00000100,
            Default = 0x00000800,
            SecureRefs = 0x00000002,
            AccessControl = 0x00000004,
            AppID = 0x00000008,
            Dynamic = 0x00000010,
            RequireFullSIC = 0x00000200,
            AutoImpersonate = 0x00000400,
            NoCustomMarshal = 0x00002000,
            DisableAAA = 0x00001000
        }
        public enum RPCAUTHNLEVEL
        {
            Default = 0,
            None = 1,
            Connect = 2,
            Call = 3,
            Pkt = 4,
            PktIntegrity = 5,
            PktPrivacy = 6
        }
        public enum RPCIMPLEVEL
        {
            Default = 0,
            Anonymous = 1,
            Identify = 2,
            Impersonate = 3,
            Delegate = 4
        }
        [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true)]
        static extern bool ConvertStringSecurityDescriptorToSecurityDescriptor(string StringSecurityDescriptor, uint StringSDRevision, out IntPtr SecurityDescriptor,out uint SecurityDescriptorSize);
        //This function is a wrapper for the MakeAbsoluteSD Windows function.
        [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool MakeAbsoluteSD
        (
            IntPtr pSecurityDescriptor, //SecurityDescriptor

	        ref IntPtr pAbsoluteSD, // Buffer for absolute security descriptor.

	        ref uint lpdwAbsoluteSDSize, // Receives size, in bytes, of pAbsoluteSD.

	        out IntPtr pDacl, // Buffer for DACL.
	        ref uint lpdwDaclSize, // Receives size, in bytes of pDacl.

	        out IntPtr pSacl, // Buffer for SACL.
	        ref uint lpdwSaclSize, // Receives size, in bytes of pSacl.

	        out IntPtr pOwner, // Buffer for SID of new owner.
	        ref uint lpdwOwnerSize, // Receives size, in bytes of pOwner.

	        out IntPtr pPrimaryGroup, // Buffer for SID of primary group.
	        out uint lpdwPrimaryGroupSize // Receives size, in bytes of pPrimaryGroup.
        );

        [System.Runtime.InteropServices.DllImport("ole32.dll")]
        public static extern int CoInitializeSecurity(IntPtr pVoid, Int32 cAuthSvc, IntPtr asAuthSvc, IntPtr pReserved1, RPCAUTHNLEVEL level, RPCIMPLEVEL impers, IntPtr pAuthList, EOAUTHNCAP dwCapabilities, IntPtr pReserved3);
        #region Private Variables
        private const string CommLoggerCmd = "-c";
        private const string AppLoggerCmd = "-a";
        /// <summary>
        /// Key in the appSettings section of the configuration file whose value is the update-mode
        /// token searched for in the arguments.
        /// </summary>
        private const string MODETXT = "mode";
        private const string URLPARAM = "-url";

        #endregion
        public static bool EnableCommLogger = false;
        /// <summary>
        /// Becomes true once the mode token is seen; after that, standalone -url arguments are no
        /// longer taken.
        /// </summary>
        public static bool IsUpdFirst = false;
        public static string CommLoggerPath = String.Empty;
        public static string AppLoggerPath = String.Empty;
        /// <summary>
        /// Holds the entire argument text, including its leading -url prefix.
        /// </summary>
        public static string TestURL = String.Empty;
        private string AppName { get; set; }
        /// <summary>
        /// Created only when -a is followed by a path; because -a without a path exits the process,
        /// EnableAppLogger being true means this logger exists before any window uses it.
        /// </summary>
        public static ApplicationLogger appLogger;
        private string UpdateExpMod { get; set; }

        public static GlobalizedResourceManager ResourceManager;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Fallback culture when the language file is absent.
            string language = "en-US";
            string path = AppDomain.CurrentDomain.BaseDirectory + "GLM100C_Language.xml";
            if (File.Exists(path))
            {
                using var reader = XmlReader.Create(path);
                reader.ReadToFollowing("Language");
                // Only the content of the first Language element is used; the rest of the file is
                // ignored.
                language = reader.ReadElementContentAsString();
            }
            ResourceManager = new GlobalizedResourceManager("Ixdalin.Languages.UI");
            // The culture is set before any localized string is read, including the error text for
            // a second instance.
            GlobalizedResourceManager.SetCultureName(language);
            //Multiple instances not allowed
            if (System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName).Length > 1)
            {
                // Another process with the same name means another instance; the message is shown
                // and the process ends with exit code 0.
                ShowErrorMessageAndExit(ResourceManager.GetString("InstanceRunning"));
            }
            if (e.Args != null && e.Args.Length != 0)
            {
                // The mode token is read only when arguments exist, because it is needed only for
                // matching them.
                UpdateExpMod = System.Configuration.ConfigurationManager.AppSettings[MODETXT];
                for (int i = 0; i < e.Args.Length; i++)
                {
                    // Matching lowers the argument and checks the prefix, so "-C" or "-comm" also
                    // enable the communication logger; the -c check runs before -a.
                    if (e.Args[i].ToLower().StartsWith(CommLoggerCmd))
                    {
                        EnableCommLogger = true;
                        if (e.Args.Length > i + 1) //If file path is present.
                        {
                            // Validation runs on a copy with each backslash doubled, while the
                            // original argument is the path stored.
                            CheckForValidCommLoggerFile(e.Args[i + 1].Replace(@"\", @"\\"));
                            CommLoggerPath = e.Args[i + 1];
                            // Skips the path argument so it is not examined as a switch.
                            i++;
                        }
                        else
                        {
                            ShowErrorMessageAndExit("Please enter Communication logger file");
                        }
                    }
                    else if (e.Args[i].ToLower().StartsWith(AppLoggerCmd))
                    {
                        EnableAppLogger = true;
                        if (e.Args.Length > i + 1) //If file path is present.
                        {

                            CheckForValidAppLoggerFile(e.Args[i + 1].Replace(@"\", @"\\"));
                            AppLoggerPath = e.Args[i + 1];
                            i++;
                        }
                        else
                        {
                            ShowErrorMessageAndExit("Please enter Application logger file");
                        }
                    }
                    else if (e.Args[i].ToLower().Contains(UpdateExpMod))
                    {
                        // The index is not advanced, so a following -url argument is visited again
                        // next turn but skipped there because IsUpdFirst is now true.
                        IsUpdFirst = true;
                        if (e.Args.Length > i + 1 && !String.IsNullOrEmpty(e.Args[i + 1]) && e.Args[i + 1].ToLower().StartsWith(URLPARAM))
                        {
                            TestURL = Convert.ToString(e.Args[i + 1]);

                        }
                    }
                    else if (!IsUpdFirst && e.Args[i].ToLower().StartsWith(URLPARAM))
                    {
                        // Only reached before the mode token, so for "-url=a mode -url=b" (with
                        // "mode" as the configured token) TestURL ends as "-url=b".
                        TestURL = Convert.ToString(e.Args[i]);
                    }
                }
            }
            // The logger is built after all arguments are parsed, so the last -a path wins.
            if (EnableAppLogger && !String.IsNullOrEmpty(AppLoggerPath))
            {
                appLogger = ApplicationLogger.GetInstance(AppLoggerPath);
            }
            // Blocks the startup thread for two seconds before the main window is requested.
            System.Threading.Thread.Sleep(2000);
            // Setting StartupUri inside the Startup handler makes WPF open MenuWin.xaml once this
            // handler returns.
            System.Windows.Application.Current.StartupUri = new System.Uri("MenuWin.xaml", UriKind.RelativeOrAbsolute);
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Disposes the logger only when it was created at startup.
            if (EnableAppLogger && appLogger != null)
                appLogger.Dispose();
        }

        private void ShowErrorMessageAndExit(String errMessage)
        {
            MessageBoxCustom messageCustom = new MessageBoxCustom();
            messageCustom.Show(errMessage, ResourceManager.GetString("ErrorText"), MessageBoxButton.OK, MessageBoxImage.Error);
            // Environment.Exit ends the process at once, so code after a call to this method never
            // runs.
            Environment.Exit(0);
        }

        private void CheckForValidCommLoggerFile(String path)
        {
            try
            {
                // The folder part of the path must already exist; the file itself may not exist
                // yet.
                if (Directory.Exists(Path.GetDirectoryName(path)))
                {
                    // A path without an extension is taken to name a folder instead of a log file
                    // and is rejected.
                    if (!Path.HasExtension(path))
                    {
                        ShowErrorMessageAndExit("Please enter Communication Logger file name");
                    }
                }
                else
                {
                    ShowErrorMessageAndExit("Path does not exists. Please enter valid Communication Logger path");
                }
            }
            catch
            {
                ShowErrorMessageAndExit("Please enter valid Communication Logger file");
            }
        }
        private void CheckForValidAppLoggerFile(String path)
        {
            try
            {
                if (Directory.Exists(Path.GetDirectoryName(path)))
                {
                    if (!Path.HasExtension(path))
                    {
                        ShowErrorMessageAndExit("Please enter Application Logger file name");
                    }
                }
                else
                {
                    ShowErrorMessageAndExit("Path does not exists. Please enter valid Application Logger path");
                }
            }
            catch
            {
                ShowErrorMessageAndExit("Please enter valid Application Logger file");
            }
        }
    }
}
