/*
 * Modal dialog that lets the user pick one firmware update package from three sources: a local
 * archive whose manifest lists its contents, a folder holding an updatefiles.json index beside the
 * package files, or an index downloaded through CommunicationBridge. Each source handler clears
 * the shared FileNames collection, refills it from a parsed FileInformation list and records the
 * source in SelectedOption. OnUpdateClick then combines the selected list entry with that option
 * into SelectedFile and SelectedFileName and closes with DialogResult true. Callers open the
 * dialog with Show(owner) and read those properties after it returns, while errors go to the
 * status label through UpdateStatus instead of reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Ixdalin.GLM100C.CommunicationHandler;
using Microsoft.Win32;
using System.Reflection;
using Ixdalin.GLM100C.Logger;
using Color = System.Windows.Media.Color;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Media;
namespace Ixdalin.GLM100C.UI
{
    /// <summary>
    /// Interaction logic for UpdateWindow.xaml
    /// </summary>
    public partial class UpdateWindow : Window
    {
        #region PInvoke
        private const int GWL_STYLE = -16; //window style index
        private const int WS_SYSMENU = 0x80000; //system menu (icon and close button) on window header
        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        #endregion PInvoke

        #region Private Variables

        /// <summary>
        /// Name of the index file requested through DownloadString for the web source;
        /// LoadLocalDirList looks for the same name as a literal inside the chosen folder.
        /// </summary>
        private const string UPDATEFILE = "updatefiles.json";
        private const string MANIFESTFILE = "\\manifest.json";
        /// <summary>
        /// Working folder where a chosen archive is copied and unpacked; ClearTempPath empties it
        /// before every load, so only the current bundle's files are ever read from it.
        /// </summary>
        private string TEMPDOWNLOADBUNDLEPATH = Path.GetTempPath() + @"\GLM100C\";
        /// <summary>
        /// Only MSG_ERROR is replaced by a localized text in UpdateConstantStrings; the other
        /// messages below stay as written and are also used as substrings to recognise exception
        /// messages.
        /// </summary>
        string MSG_ERROR = "Error Occured";
        string MSG_NULL_REF = "Object reference";
        string MSG_INVALID_JSON = "Invalid Json format";
        string MSG_MISSING_FILE = "Could not find file";
        string MSG_MANIFEST_MISSING = "Manifest file is missing";
        string INVALID_FORMAT = "Invalid";


        #endregion Private Variables

        #region Constructor
        public UpdateWindow()
        {
            InitializeComponent();
            // Created once and never replaced, because the list box binds to this property and the
            // plain auto-property raises no change notification; handlers must Clear and Add
            // instead of assigning a new collection.
            FileNames = new ObservableCollection<FileDetails>();
            lblUpdateStatus.Background = new SolidColorBrush(Color.FromRgb(33, 95, 139));
            // Runs before UpdateStatus so that the localized MSG_ERROR is already in place for any
            // later error message.
            Localize();
            // The device description is shown as a normal (blue) status; the check inside
            // UpdateStatus skips the write only if the label already holds the same text.
            UpdateStatus(CommunicationBridge.Instance.DeviceInfoString, false);


        }
        #endregion Constructor

        #region Properties
        public ObservableCollection<FileDetails> FileNames { get; set; }
        public List<FileInformation> UpdateFileNames { get; set; }
        /// <summary>
        /// Full path for the archive and folder sources, but only the package file name for the web
        /// source, as built in OnUpdateClick.
        /// </summary>
        public string SelectedFile { get; set; }
        /// <summary>
        /// Remembers which source filled FileNames last; OnUpdateClick uses it to decide how
        /// SelectedFile is built.
        /// </summary>
        public SelectionOptions SelectedOption { get; set; }
        public string SelectedFileName { get; set; }
        #endregion Properties

        #region Event Handlers

        /// <summary>
        /// Clickevent for local zip browse button
        /// </summary>
        private void OnZipBrowserClick(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofdItem = new OpenFileDialog();
            // Offers both .mtupdate and .zip files, although LoadLocalZipFile treats either as an
            // archive to unpack.
            ofdItem.Filter = "Update File|*.mtupdate;*.zip";
            try
            {
                // ShowDialog returns a nullable bool, so only an explicit OK loads the archive;
                // cancelling keeps the previous path and list.
                if (ofdItem.ShowDialog() == true)
                {
                    txtLocalZip.Text = ofdItem.FileName;
                    LoadLocalZipFile();
                }
            }
            catch (Exception ex)
            {
                // Exception texts are matched by substring: a null reference raised while parsing
                // the manifest is reported as invalid JSON, and a missing file (usually the
                // manifest after unpacking) as a missing manifest.
                if (ex.Message.Contains(MSG_NULL_REF))
                {
                    UpdateStatus(MSG_INVALID_JSON, true);
                }
                else if (ex.Message.Contains(MSG_MISSING_FILE))
                {
                    UpdateStatus(MSG_MANIFEST_MISSING, true);
                }
                else
                {
                    UpdateStatus(ex.Message, true);
                }
            }
        }

        /// <summary>
        /// Loads the Zip File Contents
        /// </summary>
        private void LoadLocalZipFile()
        {
            try
            {
                // Emptying the folder first keeps File.Copy from failing on a file left from an
                // earlier load and stops stale manifests from being read.
                ClearTempPath();
                string strDestFilePath = TEMPDOWNLOADBUNDLEPATH + Path.GetFileName(txtLocalZip.Text);
                File.Copy(txtLocalZip.Text, strDestFilePath);
                CommunicationBridge.Instance.UnzipBundle(strDestFilePath);
                // The manifest is expected at the root of the unpacked bundle inside the temp
                // folder.
                string response = ReadJsonFile(TEMPDOWNLOADBUNDLEPATH + MANIFESTFILE);
                UpdateFileNames = CommunicationBridge.Instance.ParseManifestResultPattern(response);
                // An empty or null manifest result leaves FileNames and SelectedOption untouched,
                // so the update button then acts on whatever was there before.
                if (UpdateFileNames != null && UpdateFileNames.Count > 0)
                {
                    FileNames.Clear();
                    foreach (FileInformation _strfilename in UpdateFileNames)
                    {
                        FileNames.Add(new FileDetails(_strfilename.DisplayName, _strfilename.FileName, _strfilename.CreateTime));
                    }
                    SelectedOption = SelectionOptions.LocalFirmware;
                }
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Reads the Json File into Json String
        /// </summary>
        private string ReadJsonFile(string path)
        {
            StreamReader fileFromJson;
            try
            {
                fileFromJson = new StreamReader(path);
                // Only Windows line breaks (CR LF) are removed; a lone LF stays in the string
                // handed to the parsers.
                string response = fileFromJson.ReadToEnd().Replace(Environment.NewLine, "");
                fileFromJson.Close();
                return response;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Clickevent for local directory browse button
        /// </summary>
        private void OnLocalDirBrowserClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fdItem = new System.Windows.Forms.FolderBrowserDialog();
            try
            {
                // The Windows Forms dialog reports OK through DialogResult, not a nullable bool as
                // the WPF file dialog does.
                if (fdItem.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    txtLocalDir.Text = fdItem.SelectedPath;
                    LoadLocalDirList();
                }
            }
            catch
            {
                UpdateStatus(MSG_ERROR, true);
            }
        }

        /// <summary>
        /// Event for Web Selection
        /// </summary>
        private void OnWebBtnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both lists are emptied before the download so a failed request leaves no entries
                // from another source selectable.
                if (FileNames != null) FileNames.Clear();
                if (UpdateFileNames != null) UpdateFileNames.Clear();
                this.Cursor = System.Windows.Input.Cursors.Wait;
                // The bridge resolves the bare file name against its own download location; the
                // wait cursor is visible while this call blocks the UI thread.
                string results = CommunicationBridge.Instance.DownloadString(UPDATEFILE).Replace(Environment.NewLine, "");
                UpdateFileNames = CommunicationBridge.Instance.ParseUpdateResult(results);
                if (UpdateFileNames != null && UpdateFileNames.Count > 0)
                {
                    FileNames.Clear();
                    foreach (FileInformation _strfilename in UpdateFileNames)
                    {
                        FileNames.Add(new FileDetails(_strfilename.DisplayName, _strfilename.FileName, _strfilename.CreateTime));
                    }
                    SelectedOption = SelectionOptions.Web;
                }
                this.Cursor = null;
            }
            catch
            {
                this.Cursor = null;
                UpdateStatus(MSG_ERROR, true);
            }
        }


        /// <summary>
        /// Click event for the update button; stores the selection and closes the window
        /// </summary>
        private void OnUpdateClick(object sender, RoutedEventArgs e)
        {
            // With nothing selected the click does nothing and the dialog stays open.
            if (lstFiles.SelectedItem != null)
            {
                // The archive source returns the archive path itself, whichever manifest entry is
                // picked; the folder source joins the folder and the entry's file name; any other
                // option passes just the file name.
                if (SelectedOption == SelectionOptions.LocalFirmware)
                    SelectedFile = txtLocalZip.Text;
                else if (SelectedOption == SelectionOptions.LocalDir)
                    SelectedFile = txtLocalDir.Text + '\\' + (lstFiles.SelectedItem as FileDetails).FileName;
                else
                    SelectedFile = (lstFiles.SelectedItem as FileDetails).FileName;
                // DisplayName is the text the list shows, set through DisplayMemberPath in the
                // XAML.
                SelectedFileName = (lstFiles.SelectedItem as FileDetails).DisplayName;
                // Setting DialogResult on a window opened with ShowDialog makes ShowDialog return
                // true, which tells the caller a file was chosen.
                this.DialogResult = true;
                this.Close();
            }
        }

        /// <summary>
        /// Event for Local Zip Selection
        /// </summary>
        private void OnZipBtnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (FileNames != null) FileNames.Clear();
                if (UpdateFileNames != null) UpdateFileNames.Clear();
                // Clicking the radio button reloads the archive already in the text box; with an
                // empty box the list simply stays cleared.
                if (!String.IsNullOrEmpty(txtLocalZip.Text))
                {
                    LoadLocalZipFile();
                }
            }
            catch (Exception ex)
            {
                // Any exception whose text contains "Invalid" is shown as invalid JSON; all others
                // get the localized generic error.
                if (ex.Message.Contains(INVALID_FORMAT))
                {
                    UpdateStatus(MSG_INVALID_JSON, true);
                }
                else
                {
                    UpdateStatus(MSG_ERROR, true);
                }
            }
        }

        /// <summary>
        /// Loads the update files listed in the local directory
        /// </summary>
        private void LoadLocalDirList()
        {
            try
            {
                // If the folder has no index file nothing is loaded, and when reached from the
                // browse button the previous list and SelectedOption remain.
                string jsonFilePath = txtLocalDir.Text + "\\updatefiles.json";
                if (File.Exists(jsonFilePath))
                {
                    string response = ReadJsonFile(jsonFilePath);
                    UpdateFileNames = CommunicationBridge.Instance.ParseUpdateResult(response);
                    // Only files ending in .mtupdate.zip count; names are compared
                    // case-sensitively with the index entries below.
                    List<string> zipFilenames = Directory
                     .GetFiles(txtLocalDir.Text, "*.mtupdate.zip")
                     .Select(Path.GetFileName).ToList();
                    FileNames.Clear();
                    foreach (FileInformation _strfilename in UpdateFileNames)
                    {
                        // Index entries without a matching file are hidden, so if the index names
                        // a.mtupdate.zip and b.mtupdate.zip but only a is present, the list shows
                        // only a.
                        if (zipFilenames.Contains(_strfilename.FileName))
                        {
                            FileNames.Add(new FileDetails(_strfilename.DisplayName, _strfilename.FileName, _strfilename.CreateTime));
                        }
                    }
                    // Set even when no entry matched, so the option changes although the list may
                    // be empty.
                    SelectedOption = SelectionOptions.LocalDir;
                }
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Event for Local Directory Selection
        /// </summary>
        private void OnLocalDirBtnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (FileNames != null) FileNames.Clear();
                if (UpdateFileNames != null) UpdateFileNames.Clear();
                // Reloads the folder already in the text box; an empty box leaves the list
                // cleared.
                if (!String.IsNullOrEmpty(txtLocalDir.Text))
                {
                    LoadLocalDirList();
                }
            }
            catch
            {
                UpdateStatus(MSG_ERROR, true);
            }
        }


        private void OnUpdateWindowKeyDown(object sender, KeyEventArgs e)
        {
            // Alt+F4 arrives as Key.System with the real key in SystemKey; marking it handled
            // keeps the shortcut from closing the window.
            if (e.Key == Key.System && e.SystemKey == Key.F4) e.Handled = true;

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var hwnd = new WindowInteropHelper(this).Handle;
            // Clearing the WS_SYSMENU bit removes the title-bar icon and close button, so together
            // with the Alt+F4 block the dialog closes only through the Update or Cancel buttons.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~(WS_SYSMENU));

        }
        #endregion Event Handlers


        /// <summary>
        /// Update status
        /// </summary>
        /// <param name="ActionStatus">The status text.</param>
        /// <param name="IsActionError">Flag specifying whether the status is an error. If true, status is shown with specified formatting, else default.</param>
        private void UpdateStatus(string ActionStatus = "", bool IsActionError = false)
        {
            // Entry, error and exit events are written only when the application logger was
            // switched on at startup.
            if (App.EnableAppLogger)
            { App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.Entry)); }
            try
            {
                try
                {
                    // The label is rewritten only when the text differs, so repeating the same
                    // message keeps its existing colour even if the error flag changed.
                    if (!(lblUpdateStatus.Content != null && lblUpdateStatus.Content.ToString().Equals(ActionStatus)))
                    {
                        lblUpdateStatus.Content = ActionStatus;
                        lblUpdateStatus.Foreground = System.Windows.Media.Brushes.White;

                        // Errors use a red background; normal messages use the same blue the
                        // constructor sets.
                        if (IsActionError)
                        {
                            lblUpdateStatus.Background = new SolidColorBrush(Color.FromRgb(226, 0, 21));
                        }
                        else
                        {
                            lblUpdateStatus.Background = new SolidColorBrush(Color.FromRgb(33, 95, 139));
                        }
                    }

                }
                catch (Exception ex)
                {
                    if (App.EnableAppLogger)
                    { App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace)); }
                }
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                { App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.Error, ex.Message, ex.StackTrace)); }
            }
            if (App.EnableAppLogger)
            { App.appLogger.LogAppData(new Logger.ApplicationLogger.ApplicationEvent(MethodInfo.GetCurrentMethod().DeclaringType.FullName, MethodInfo.GetCurrentMethod().Name, AppEventType.Exit)); }
        }

        #region Localization
        private void Localize()
        {
            // Must run before the constant strings are needed, because it replaces MSG_ERROR with
            // the text for the current culture.
            UpdateConstantStrings();
            this.Title = App.ResourceManager.GetString("UpdateTitle");
            rdbtnLocalZip.Content = App.ResourceManager.GetString("LocalFirmwareText");
            rdbtnLocalDir.Content = App.ResourceManager.GetString("LocalDirText");
            rdbtnWeb.Content = App.ResourceManager.GetString("WebText");
            grpboxOption.Header = App.ResourceManager.GetString("SelectHeader");
            txtSelection.Text = App.ResourceManager.GetString("SelectionText");
            btnUpdate.Content = App.ResourceManager.GetString("UpdateText");
            btnCancel.Content = App.ResourceManager.GetString("CancelText");
        }

        private void UpdateConstantStrings()
        {
            MSG_ERROR = App.ResourceManager.GetString("ErrorMessage");
        }
        #endregion

        #region Public Methods


        /// <summary>
        /// Shows the window as a dialog
        /// </summary>
        /// <param name="owner">indicate owner of the window.</param>
        public void Show(Window owner)
        {
            try
            {
                // Setting Owner lets WindowStartupLocation CenterOwner place the dialog over the
                // calling window; ShowDialog then blocks until the dialog closes.
                this.Owner = owner;
                ShowDialog();

            }
            catch
            {
                throw;
            }
        }
        #endregion


        /// <summary>
        /// Creates the Temp Path or clears its contents
        /// </summary>
        public void ClearTempPath()
        {
            // A missing folder is created, and an existing one is emptied while the folder itself
            // is kept.
            if (!Directory.Exists(TEMPDOWNLOADBUNDLEPATH))
            {
                Directory.CreateDirectory(TEMPDOWNLOADBUNDLEPATH);
            }
            else
            {
                //Clear the Temp Folder
                string[] files = Directory.GetFiles(TEMPDOWNLOADBUNDLEPATH);
                string[] dirs = Directory.GetDirectories(TEMPDOWNLOADBUNDLEPATH);
                if (files != null)
                {
                    foreach (var file in files)
                    {
                        File.Delete(file);
                    }
                }
                if (dirs != null)
                {
                    foreach (var dir in dirs)
                    {
                        // Subfolders from an earlier unpacked bundle are deleted recursively
                        // together with their contents.
                        Directory.Delete(dir, true);
                    }
                }
            }
        }

    }
}
