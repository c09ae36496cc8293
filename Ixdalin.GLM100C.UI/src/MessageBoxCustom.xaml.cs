/*
 * Shows a modal message box that stands in for the standard WPF MessageBox: Show fills in caption,
 * text and icon, queues the button layout for the chosen MessageBoxButton value, then blocks in
 * ShowDialog until a button handler records ReturnResult and closes the window. Window_Loaded
 * strips the system menu and hides all three buttons, so the layout queued by Show decides which
 * buttons appear. A native window hook turns maximize requests into a height-only stretch that
 * toggles back, and a key handler swallows Alt+F4.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Ixdalin.GLM100C.Logger;
using System.Windows.Input;

namespace Ixdalin.GLM100C.UI
{
    public partial class MessageBoxCustom : Window
    {
        /// <summary>
        /// Standard Win32 values: GWL_STYLE selects the window style word for GetWindowLong and
        /// SetWindowLong, and WS_SYSMENU is the style bit for the caption's system menu and its
        /// buttons.
        /// </summary>
        const int GWL_STYLE = -16;
        const int WS_SYSMENU = 0x00080000;
        
        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Remembered by Show so that button1_Click can tell whether the first button means OK or
        /// Yes.
        /// </summary>
        private MessageBoxButton m_Button;

        /// <summary>
        /// Reset to None at the start of each Show and set by the button handlers; it stays None if
        /// the window closes without a button click.
        /// </summary>
        public MessageBoxResult ReturnResult { get; set; } = MessageBoxResult.None;
        public MessageBoxCustom()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var hwnd = new WindowInteropHelper(this).Handle;
            // Reads the current style and clears only the WS_SYSMENU bit, which removes the system
            // menu and the caption's close button while leaving every other style bit as it was.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
            // All buttons start hidden; the actions that Show queued make the needed ones visible
            // again.
            button1.Visibility = Visibility.Hidden;
            button2.Visibility = Visibility.Hidden;
            button3.Visibility = Visibility.Hidden;
        }

        public MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            // Cleared first so that a result from an earlier use of this instance is not returned.
            ReturnResult = MessageBoxResult.None;
            this.Title = caption;
            this.txtCustomWindow.Text = caption;
            this.msgBlock.Text = messageBoxText;
            m_Button = button;
            DisplayImage(image);
            switch (button)
            {
                case MessageBoxButton.OK:
                    {
                        // The layout change is queued with BeginInvoke instead of being applied
                        // now, so it takes effect once ShowDialog starts running the dispatcher. A
                        // single OK button goes in grid column 3.
                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                        {
                            this.button1.Visibility = Visibility.Visible;
                            this.txtBtn1.Text = App.ResourceManager.GetString("OkText");
                            this.button1.SetValue(Grid.ColumnProperty, 3);
                        }));
                    }
                    break;
                case MessageBoxButton.OKCancel:
                    {
                        // With two buttons, the first goes in column 2 and the second in column 3,
                        // so the buttons line up from that column.
                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                        {
                            this.button1.Visibility = Visibility.Visible;
                            this.button3.Visibility = Visibility.Visible;
                            this.txtBtn1.Text = App.ResourceManager.GetString("OkText");
                            this.txtBtn3.Text = App.ResourceManager.GetString("CancelText");
                            this.button1.SetValue(Grid.ColumnProperty, 2);
                            this.button3.SetValue(Grid.ColumnProperty, 3);
                        }));

                    }
                    break;
                case MessageBoxButton.YesNo:
                    {
                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                        {
                            this.button1.Visibility = Visibility.Visible;
                            this.button2.Visibility = Visibility.Visible;
                            this.txtBtn1.Text = App.ResourceManager.GetString("YesText");
                            this.txtBtn2.Text = App.ResourceManager.GetString("NoText");
                            this.button1.SetValue(Grid.ColumnProperty, 2);
                            this.button2.SetValue(Grid.ColumnProperty, 3);
                        }));

                    }
                    break;
                // Unlike the other cases, no column is set here, so the three buttons keep the
                // columns given in the XAML.
                case MessageBoxButton.YesNoCancel:
                    {
                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                        {
                            this.button1.Visibility = Visibility.Visible;
                            this.button2.Visibility = Visibility.Visible;
                            this.button3.Visibility = Visibility.Visible;
                            this.txtBtn1.Text = App.ResourceManager.GetString("YesText");
                            this.txtBtn2.Text = App.ResourceManager.GetString("NoText");
                            this.txtBtn3.Text = App.ResourceManager.GetString("CancelText");
                        }));
                    }
                    break;
            }
            // Owner is set inside the try, so a failure there is logged and rethrown the same way
            // as one from ShowDialog.
            try
            {
                this.Owner = owner;
                // Blocks until a button handler calls Close; by then ReturnResult holds the
                // choice.
                this.ShowDialog();
            }
            catch (Exception ex)
            {
                // Logs only when application logging is on; in either case the bare throw rethrows
                // the original exception with its stack trace.
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, ex.Message, ex.StackTrace));
                }
                throw;
            }
            return ReturnResult;
        }

        /// <summary>
        /// Same steps as the overload above, except that Owner is never assigned, so the window
        /// keeps whatever owner it already had.
        /// </summary>
        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            ReturnResult = MessageBoxResult.None;
            this.Title = caption;
            this.txtCustomWindow.Text = caption;
            this.msgBlock.Text = messageBoxText;
            m_Button = button;
            DisplayImage(image);

            switch (button)
            {
                case MessageBoxButton.OK:
                    {
                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                        {
                            this.button1.Visibility = Visibility.Visible;
                            this.txtBtn1.Text = App.ResourceManager.GetString("OkText");
                            this.button1.SetValue(Grid.ColumnProperty, 3);
                        }));
                    }
                    break;
                case MessageBoxButton.OKCancel:
                    {
                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                        {
                            this.button1.Visibility = Visibility.Visible;
                            this.button3.Visibility = Visibility.Visible;
                            this.txtBtn1.Text = App.ResourceManager.GetString("OkText");
                            this.txtBtn3.Text = App.ResourceManager.GetString("CancelText");
                            this.button1.SetValue(Grid.ColumnProperty, 2);
                            this.button3.SetValue(Grid.ColumnProperty, 3);
                        }));

                    }
                    break;
                case MessageBoxButton.YesNo:
                    {
                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                        {
                            this.button1.Visibility = Visibility.Visible;
                            this.button2.Visibility = Visibility.Visible;
                            this.txtBtn1.Text = App.ResourceManager.GetString("YesText");
                            this.txtBtn2.Text = App.ResourceManager.GetString("NoText");
                            this.button1.SetValue(Grid.ColumnProperty, 2);
                            this.button2.SetValue(Grid.ColumnProperty, 3);
                        }));

                    }
                    break;
                case MessageBoxButton.YesNoCancel:
                    {
                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                        {
                            this.button1.Visibility = Visibility.Visible;
                            this.button2.Visibility = Visibility.Visible;
                            this.button3.Visibility = Visibility.Visible;
                            this.txtBtn1.Text = App.ResourceManager.GetString("YesText");
                            this.txtBtn2.Text = App.ResourceManager.GetString("NoText");
                            this.txtBtn3.Text = App.ResourceManager.GetString("CancelText");
                        }));
                    }
                    break;
            }
            try
            {
                this.ShowDialog();
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                        MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, ex.Message, ex.StackTrace));
                }
                throw;
            }
            return ReturnResult;
        }

        /// <summary>
        /// Loads the icon from a pack URI resource. Question, Hand and Asterisk each get their own
        /// image; every other value, None and Exclamation included, falls through to the same
        /// information image that Asterisk uses. MessageBoxImage.Error and Stop share Hand's value,
        /// and Information shares Asterisk's, so those values match these cases too.
        /// </summary>
        private void DisplayImage(MessageBoxImage image)
        {
            // One BitmapImage is made for each call, and its UriSource must be set between
            // BeginInit and EndInit for the image to load.
            BitmapImage bitmap = new BitmapImage();
            switch (image)
            {
                case MessageBoxImage.Question:
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri("pack://application:,,,/GLM100CSoftware;component/Images/Symbol-Help-1D.png");
                    bitmap.EndInit();
                    this.m_Image.Source = bitmap;
                    break;
                case MessageBoxImage.Hand:
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri("pack://application:,,,/GLM100CSoftware;component/Images/Symbol-Delete-1D.png");
                    bitmap.EndInit();
                    this.m_Image.Source = bitmap;
                    break;
                case MessageBoxImage.Asterisk:
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri("pack://application:,,,/GLM100CSoftware;component/Images/Symbol-Information-1D.png");
                    bitmap.EndInit();
                    this.m_Image.Source = bitmap;
                    break;
                default:
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri("pack://application:,,,/GLM100CSoftware;component/Images/Symbol-Information-1D.png");
                    bitmap.EndInit();
                    this.m_Image.Source = bitmap;
                    break;
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The first button is OK in the OK layouts and Yes in the others.
            ReturnResult = (m_Button == MessageBoxButton.OK || m_Button == MessageBoxButton.OKCancel) ? MessageBoxResult.OK : MessageBoxResult.Yes;
            Close();
        }

        /// <summary>
        /// button3 only ever shows Cancel in the layouts set up by Show.
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            ReturnResult = MessageBoxResult.Cancel;
            Close();
        }

        /// <summary>
        /// button2 only appears in the YesNo and YesNoCancel layouts, so it always means No.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            ReturnResult = MessageBoxResult.No;
            Close();
        }

        #region Window Maximization and disabling Content Menu click in TaskBar.
        /// <summary>
        /// Tracks whether the custom stretch is active. origSize keeps the bounds saved before the
        /// stretch so that the next maximize request can restore them.
        /// </summary>
        bool windowIsMaximized;
        const int WM_SYSCOMMAND = 0x112;
        const int SC_MAXIMIZE = 0xF030;
        /// <summary>
        /// The hook checks for this value as well as SC_MAXIMIZE.
        /// </summary>
        const int SC_DoubleClick = 0xF032;
        Rect origSize;
        /// <summary>
        /// The native window handle exists once this runs, so this is the first point where the
        /// message hook can be attached.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }
        /// <summary>
        /// Intercepts WM_SYSCOMMAND so that a maximize request never reaches the default handling.
        /// Each matching request toggles between stretching and restoring. Other messages pass
        /// through untouched, and the return value is ignored unless handled is set.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SYSCOMMAND)
            {
                // The second test compares decimal strings. For a wParam of 0xF032, both sides
                // read "61490", so it matches the same value that an IntPtr comparison would.
                if (wParam == (IntPtr)SC_MAXIMIZE || wParam.ToString() == SC_DoubleClick.ToString())
                {
                    // call to reset window to its original size.
                    if (windowIsMaximized)
                    {
                        this.Left = origSize.Left;
                        this.Top = origSize.Top;
                        this.Width = origSize.Width;
                        this.Height = origSize.Height;
                        // Setting handled stops WPF and the system from running the real maximize
                        // after the saved bounds are put back.
                        handled = true;
                    }
                    else
                    {
                        // call to make window Maximized.
                        origSize = this.RestoreBounds;
                        this.Top = origSize.Top;
                        // Only the height grows, to the work area height, and the width and left
                        // edge stay the same. Top is set again from the saved bounds, so the
                        // window stays at its current vertical position.
                        this.Height = SystemParameters.WorkArea.Height;
                        handled = true;
                    }
                    // The flag flips only for matching maximize commands, so successive requests
                    // alternate between stretching and restoring.
                    windowIsMaximized = !windowIsMaximized;
                }
            }
            return IntPtr.Zero;
        }

        private void OnWindowKeyDown(object sender, KeyEventArgs e)
        {
            // Alt+F4 arrives as Key.System with the real key in SystemKey. Marking it handled,
            // together with the removed system menu, leaves the buttons as the usual way to close
            // the dialog.
            if (e.Key == Key.System && e.SystemKey == Key.F4)
            {   //Disabling Alt+F4 key.
                e.Handled = true;
            }
        }
        #endregion
    }
}
