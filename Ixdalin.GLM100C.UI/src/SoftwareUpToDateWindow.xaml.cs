using System.Windows;

namespace Ixdalin.GLM100C.UI
{
    /// <summary>
    /// Interaction logic for SoftwareUpToDateWindow.xaml
    /// </summary>
    public partial class SoftwareUpToDateWindow : Window
    {
        public SoftwareUpToDateWindow()
        {
            //To make main window in auto focus while opeining any dialog.
            Owner = Application.Current.MainWindow;

            InitializeComponent();
            btnClose.Content = App.ResourceManager.GetString("Close");
            upToDateText.Text = App.ResourceManager.GetString("UpToDateText");
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
