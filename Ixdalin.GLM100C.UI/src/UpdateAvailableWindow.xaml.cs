/*
 * Shows a dialog announcing an available update with the given version and localized labels. The
 * download button closes it and sets SoftwareUpdater.IsDownloadSet to true, while cancel only
 * closes it and leaves that flag unchanged.
 */
using System;
using System.Windows;

namespace Ixdalin.GLM100C.UI
{
    public partial class UpdateAvailableWindow : Window
    {
        public UpdateAvailableWindow(string newVersion)
        {
            // Both null and empty versions are rejected before any window setup.
            if (string.IsNullOrEmpty(newVersion))
            {
                throw new ArgumentNullException();
            }
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            // The named text elements exist only after InitializeComponent, so the labels are
            // filled here.
            CancelTxt.Text = App.ResourceManager.GetString("CancelText");
            DownloadTxt.Text = App.ResourceManager.GetString("DownloadButton");
            updateAvailableText.Text = App.ResourceManager.GetString("UpdateAvailableText");
            appName.Text = App.ResourceManager.GetString("WindowTitle");
            versionText.Text = newVersion;
        }


        /// <summary>
        /// Close the window 
        /// for continue the download process
        /// </summary>
        private void OnDownloadClick(object sender, RoutedEventArgs e)
        {
            this.Close();
            // Only this path sets the flag, so a caller can read it to tell download from cancel.
            SoftwareUpdater.IsDownloadSet = true;
        }

        /// <summary>
        /// Close the window
        /// through the cancel button
        /// </summary>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
