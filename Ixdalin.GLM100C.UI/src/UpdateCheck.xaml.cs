/*
 * The firmware update check: reads the update list from the update server, offers the newest update
 * file that fits the connected device (CommunicationBridge.ParseLatestUpdateFile) and closes with
 * DialogResult true when the user takes it. Failures are reported through OnUpdateActionStatusEvent.
 */
using System;
using System.IO;
using System.Windows;
using Ixdalin.GLM100C.CommunicationHandler;

namespace Ixdalin.GLM100C.UI
{
    public partial class UpdateCheck : Window
    {
        private const string UPDATEFILE = "updatefiles.json";

        private const string LATEST = "latest";

        private string TEMPDOWNLOADBUNDLEPATH = Path.GetTempPath() + @"\GLM100C\";

        private string UPTODATETXT;

        private string ERRORTXT;

        /// <summary>
        /// Reports the outcome of the check to the main window.
        /// </summary>
        public static event EventHandler<ActionStatusEventArgs> OnUpdateActionStatusEvent;

        public UpdateCheck()
        {
            InitializeComponent();
            txtStatus.Text = App.ResourceManager.GetString("CheckUpdateText");
            btnUpdate.Content = App.ResourceManager.GetString("UpdateText");
            btnCancel.Content = App.ResourceManager.GetString("CancelText");
            UPTODATETXT = App.ResourceManager.GetString("UpToDateText");
            ERRORTXT = App.ResourceManager.GetString("ErrorText");
        }

        /// <summary>
        /// The update file chosen, as named on the server.
        /// </summary>
        public string SelectedFile { get; set; }

        /// <summary>
        /// The display name of the update file chosen.
        /// </summary>
        public string SelectedFileName { get; set; }

        /// <summary>
        /// Looks for the newest update for the connected device; runs on a background thread, so the
        /// status texts are read on the UI thread, in its language, when the window is made.
        /// </summary>
        public void CheckFirmwareVersion()
        {
            string status;
            FileInformation latest = null;
            try
            {
                string list = CommunicationBridge.Instance.DownloadString(UPDATEFILE).Replace(Environment.NewLine, "");
                latest = CommunicationBridge.Instance.ParseLatestUpdateFile(list);
                status = latest.DisplayName == LATEST ? UPTODATETXT : latest.DisplayName;
            }
            catch (Exception ex)
            {
                status = ERRORTXT + ": " + ex.Message;
                latest = null;
            }
            Dispatcher.Invoke(new Action(() =>
            {
                pbarCheck.IsIndeterminate = false;
                txtStatus.Text = status;
                if (latest != null && latest.DisplayName != LATEST)
                {
                    SelectedFile = latest.FileName;
                    SelectedFileName = latest.DisplayName;
                    btnUpdate.IsEnabled = true;
                }
            }));
            if (OnUpdateActionStatusEvent != null)
            {
                OnUpdateActionStatusEvent(this, new ActionStatusEventArgs(status));
            }
        }

        /// <summary>
        /// Shows the window as a dialog over its owner.
        /// </summary>
        public void Show(Window owner)
        {
            Owner = owner;
            ShowDialog();
        }

        /// <summary>
        /// Creates the download folder, or empties it.
        /// </summary>
        public void ClearTempPath()
        {
            if (Directory.Exists(TEMPDOWNLOADBUNDLEPATH))
            {
                Directory.Delete(TEMPDOWNLOADBUNDLEPATH, true);
            }
            Directory.CreateDirectory(TEMPDOWNLOADBUNDLEPATH);
        }

        private void OnUpdateClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
