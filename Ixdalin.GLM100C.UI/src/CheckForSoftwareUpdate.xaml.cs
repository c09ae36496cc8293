using System;
using System.CodeDom.Compiler;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Ixdalin.GLM100C.UI
{
    /// <summary>
    /// Interaction logic for CheckForSoftwareUpdate.xaml
    /// A window that shows that it is searching for the updates on the internet.
    /// </summary>
    public partial class CheckForSoftwareUpdate : Window
    {
        /// <summary>
        /// flag to cancel checking for updates if it's taking too long
        /// </summary>
        private CancellationTokenSource _CancelToken;

        /// <summary>
        /// c'tor
        /// </summary>
        /// <param name="cancelToken"></param>
        public CheckForSoftwareUpdate(CancellationTokenSource cancelToken)
        {
            if (cancelToken == null)
            {
                throw new ArgumentNullException("cancelToken");
            }

            _CancelToken = cancelToken;

            if (Application.Current.MainWindow != this)
            {
                Owner = Application.Current.MainWindow; // so that this window would automatically appear in the center over its parent window
            }

            InitializeComponent();

            // set up the text of the window
            btnCancel.Content = App.ResourceManager.GetString("CancelText");
            checkUpdateText.Text = App.ResourceManager.GetString("CheckUpdateText");
        }

        /// <summary>
        /// Handles click to cancel checking for updates
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            _CancelToken.Cancel();         
            this.Close();
        }        
    }
}
