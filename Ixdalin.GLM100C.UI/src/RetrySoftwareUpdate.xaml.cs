using System.Windows;

namespace Ixdalin.GLM100C.UI
{
    /// <summary>
    /// Interaction logic for RetrySoftwareUpdate.xaml
    /// </summary>
    public partial class RetrySoftwareUpdate : Window
    {
        public RetrySoftwareUpdate()
        {
            InitializeComponent();

            //To make main window in auto focus while opeining any dialog.
            Owner = Application.Current.MainWindow;

            btnCancel.Content = App.ResourceManager.GetString("CancelText");
            retryText.Text = App.ResourceManager.GetString("RetryText");
            btnRetry.Content = App.ResourceManager.GetString("Retry");
        }

        private void OnRetryClick(object sender, RoutedEventArgs e)
        {
            Close();
            SoftwareUpdater.CheckForUpdate();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
