using System;
using System.CodeDom.Compiler;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace Ixdalin.GLM100C.UI
{
    /// <summary>
    /// Interaction logic for DownloadingUpdateWindow.xaml
    /// A window that shows software update currently downloading
    /// </summary>
    public partial class DownloadingUpdateWindow : Window
    {
        // which cancel delegate is being called
        private Action _CancelDownload;

        // suffix for the percentage display
        private const string PERCENTAGE = " %";        

        private static System.Timers.Timer timeoutIfNoProgress;

        /// <summary>
        /// c'tor
        /// </summary>
        /// <param name="cancelCallBack">call back to cancel downloading the file</param>
        public DownloadingUpdateWindow(Action cancelCallBack) : this()
        {
            if (cancelCallBack == null)
            {
                throw new ArgumentNullException("cancelCallBack");
            }

            _CancelDownload = cancelCallBack;
        }

        public DownloadingUpdateWindow()
        {
            Owner = Application.Current.MainWindow; // so that this window would automatically appear in the center over its parent window

            InitializeComponent(); 

            // set up the display text
            btnCancel.Content = App.ResourceManager.GetString("CancelText");
            downloadingText.Text = App.ResourceManager.GetString("DownloadingText");

            SetTimer();
            timeoutIfNoProgress.Start();
        }

        /// <summary>
        /// Handles cancel button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            timeoutIfNoProgress.Stop();

            // cancel downloading the update, call the cancel delegate
            _CancelDownload();
            this.Close();
        }


        protected override void OnClosed(EventArgs e)
        {
            // A window closed after the download completed must not time out later.
            timeoutIfNoProgress.Stop();
            base.OnClosed(e);
        }

        /// <summary>
        /// Sets up a 5 s timeout that cancels the download when no progress is reported in time.
        /// </summary>
        private void SetTimer()
        {
            timeoutIfNoProgress = new System.Timers.Timer(5000.0); // in mili seconds = 5 sek

            timeoutIfNoProgress.Elapsed += TimeoutIfNoProgress_Elapsed;
            timeoutIfNoProgress.AutoReset = true;
            timeoutIfNoProgress.Enabled = true;
        }

        private void TimeoutIfNoProgress_Elapsed(object sender, ElapsedEventArgs e)
        {
            // stop this timer
            timeoutIfNoProgress.Stop();

            // raise no network flag (needed because when we cancel this window we have no way of knowing was it us who cancelled it or timeout)
            SoftwareUpdater.noNetwork = true;

            // cancel downloading
            _CancelDownload();
            Dispatcher.BeginInvoke(new Action(Close));
        }

        /// <summary>
        /// Updates the progress bar 
        /// </summary>
        /// <param name="updatePercentage"></param>
        /// <exception cref="ArgumentException">if updatePercent not in [minimum, maximum] range</exception>
        public void UpdateDownloadProgress(double updatePercentage)
        {
            timeoutIfNoProgress.Stop();
            // verify percentage value
            if (updatePercentage < downloadingProgressBar.Minimum || updatePercentage > downloadingProgressBar.Maximum)
            {
                throw new ArgumentException("updatePercentage");
            }

            // update progress bar
            downloadingProgressBar.Value = updatePercentage;
            // update the percentage display
            downloadingProgressText.Text = (((int)updatePercentage).ToString()) + PERCENTAGE;
            timeoutIfNoProgress.Start();
        }
    }
}
