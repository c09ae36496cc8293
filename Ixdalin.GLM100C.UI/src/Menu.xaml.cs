using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Shell;
using Ixdalin.GLM100C.UI.Properties;

namespace Ixdalin.GLM100C.UI
{
    /// <summary>
    /// Interaction logic for MenuWin.xaml
    ///  Menu window (no title, with custom close, maximize, restore buttons, no restrictions otherwise). 
    ///  Menu contains USB Button, Bluetooth Button and small TextBlocks below them that display "USB" and "Bluetooth" texts.
    ///  Services Bluetooth and USB will start when pressing the Buttons.
    /// </summary>
    public partial class Menu : Window
    {
        /// <summary>
        /// A reference to the USB window. Holds the reference so we don't have to keep re-opening the USB window
        /// </summary>
        MainWindow winUSB;

        /// <summary>
        /// IsTabSelected bool to prevent Menu closing automatically
        /// </summary>
        private bool m_IsTabSelected;

        /// <summary>
        /// Makes sure the check for software updates runs only the first time the menu is rendered.
        /// </summary>
        private static bool contentRenderedOnce = true;

        /// <summary>
        /// c'tor
        /// </summary>
        public Menu()
        {
            InitializeComponent();

            // Set the localized strings
            Localize();

            m_IsTabSelected = false;

            ContentRendered += OnContentRendered;
        }

        /// <summary>
        /// ASAP when the window is loaded in Memory, check for Updates
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnContentRendered(object sender, System.EventArgs e)
        {
            ContentRendered -= OnContentRendered;

            // only need to check for updates first time the main window comes up, not every time the user clicks on a tab
            if (contentRenderedOnce)
            {
                contentRenderedOnce = false;
                if (Properties.Settings.Default.MnuAutomaticUpdate)
                {
                    // Check for software updates if automatic/manual update setting is set to automatic
                    SoftwareUpdater.CheckForUpdate(true);
                }
            }
        }

        /// <summary>
        /// Handler for USB Button click
        /// 
        /// Sets the IsTabSelected boolean in MenuWin and switches tab to USB
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUSBClick(object sender, RoutedEventArgs e)
        {           
            //Open the USB Window
            if (winUSB == null)
            {
                winUSB = new MainWindow(true);
            }
            winUSB.Show();
            
            //Set the bool to true on the object
            m_IsTabSelected = true;

            //Close the current MenuWin
            Close();
        }
        /// <summary>
        /// Handler for Bluetooth Button click
        /// 
        /// Sets the IsTabSelected boolean in MenuWin and switches tab to Bluetooth
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBTClick(object sender, RoutedEventArgs e)
        {
            if(MainWindow.m_InsertionWatcher != null)
            {
                MainWindow.m_InsertionWatcher.Stop();
            }

            //Open the main window
            if(winUSB == null)
            {
                winUSB = new MainWindow(false);
            }
            winUSB.Show();

            //Set the bool to true on the object
            m_IsTabSelected = true;

            //Close the current MenuWin
            Close();
        }

        /// <summary>
        /// Use to close the app when menu is closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMenuwinClosing(object sender, CancelEventArgs e)
        {
            if(!m_IsTabSelected)
            {
                Application.Current.Shutdown();
            }
        }

        private void Localize()
        {
            txtTitle.Text = App.ResourceManager.GetString("WindowTitle");
            txtBT.Text = App.ResourceManager.GetString("BluetoothButton");
            txtUSB.Text = App.ResourceManager.GetString("USBButton");
        }

        /// <summary>
        /// Change the state of the window to minimized (used for minimize button handler)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWinMinimize(object sender, RoutedEventArgs e)
        {          
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Change the state of the window to maximized (used for maximize button handler)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWinMaximize(object sender, RoutedEventArgs e)
        {            
            WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Change the state of the window to restored (used for restore button handler)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWinRestore(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Normal; // this restores the window into its previously saved position
        }

        /// <summary>
        /// Change the state of the window to close (used for close button handler)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWinClose(object sender, RoutedEventArgs e)
        {         
            Close();
        }

        private void OnWinStateChanged(object sender, System.EventArgs e)
        {
            switch (WindowState)
            {
                case WindowState.Normal:
                    {
                        btnRestore.Visibility = System.Windows.Visibility.Collapsed;
                        btnMaximize.Visibility = System.Windows.Visibility.Visible;
                    }
                    break;
                case WindowState.Maximized:
                    {
                        btnMaximize.Visibility = System.Windows.Visibility.Collapsed;
                        btnRestore.Visibility = System.Windows.Visibility.Visible;
                    }
                    break;
                default:
                    {
                        btnMaximize.Visibility = System.Windows.Visibility.Visible;
                        btnRestore.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    break;
            }
        }

        private void OnWinSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.SizeToContent = System.Windows.SizeToContent.Width; // automatically adjust width, not height
        }
    }
}
