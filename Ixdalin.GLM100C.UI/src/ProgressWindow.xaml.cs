/*
 * Shows the progress of a firmware update: download, upload and flash, each with a label and a bar.
 * OK raises OnDoneEvent and the exit button OnExitEvent. It starts hidden, and the main window
 * hides it again, so the title bar's close is refused: the window is shown again later.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace Ixdalin.GLM100C.CustomWindow
{
    public partial class ProgressWindow : Window
    {
        public event EventHandler<EventArgs> OnExitEvent;

        public event EventHandler<EventArgs> OnDoneEvent;

        public ProgressWindow()
        {
            InitializeComponent();
        }

        public string ProgressWindowTitle { get { return Title; } set { Title = value; } }

        public string DownloadProgressLabel { get { return (string)lblDownload.Content; } set { lblDownload.Content = value; } }

        public string UploadProgressLabel { get { return (string)lblUpload.Content; } set { lblUpload.Content = value; } }

        public string FlashProgressLabel { get { return (string)lblFlash.Content; } set { lblFlash.Content = value; } }

        public int DownloadProgressPercent { get { return (int)pbarDownload.Value; } set { pbarDownload.Value = value; } }

        public int UploadProgressPercent { get { return (int)pbarUpload.Value; } set { pbarUpload.Value = value; } }

        public int FlashProgressPercent { get { return (int)pbarFlash.Value; } set { pbarFlash.Value = value; } }

        /// <summary>
        /// Lets the window draw the values just set.
        /// </summary>
        public void Refresh()
        {
            Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { }));
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            if (OnDoneEvent != null)
            {
                OnDoneEvent(this, EventArgs.Empty);
            }
        }

        private void OnProgressWindowClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }

        private void OnExitClick(object sender, RoutedEventArgs e)
        {
            if (OnExitEvent != null)
            {
                OnExitEvent(this, EventArgs.Empty);
            }
        }
    }
}
