using System.CodeDom.Compiler;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Ixdalin.GLM100C.UI
{
    /// <summary>
    /// Interaction logic for InstallUpdateWindow.xaml
    /// Shows "Close and Install"/"Cancel" buttons before the update installation itself
    /// </summary>
    public partial class InstallUpdateWindow : Window
    {
        /// <summary>
        /// c'tor - Setups display strings
        /// </summary>
        public InstallUpdateWindow()
        {
            Owner = Application.Current.MainWindow; // so that this window would automatically appear in the center over its parent window

            InitializeComponent();

            // strings to internationalize
            closeSoftwareForInstallationText.Text = App.ResourceManager.GetString("CloseAppText");
            CloseAndInstallTxt.Text = App.ResourceManager.GetString("CloseAndInstallText");
            CancelTxt.Text = App.ResourceManager.GetString("CancelText");            
        }

        /// <summary>
        /// Close and install the software update
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCloseAndInstallClick(object sender, RoutedEventArgs e)
        {
            // Set IsInstallSet to true in the SoftwareUpdater, which will tell the app to go ahead and install the software update
            SoftwareUpdater.IsInstallSet = true;
            this.Close();
        }

        /// <summary>
        /// Cancels the software update
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
