/*
 * Runs the firmware update for a connected device from the main window. When serial information
 * arrives after the update button was pressed, a background thread asks the user in an update
 * check window whether to update, downloads the chosen bundle, unzips it and parses its manifest,
 * and a second background thread then uploads each manifest part in turn. The worker threads and
 * the event handlers share wait handles: m_IsReady is awaited after each device info request and
 * each unplug or plug prompt, m_IsDownloadDone marks the finished download,
 * m_IsUploadingBlocksDone marks a finished block upload, and m_IsClosing cancels any wait it
 * interrupts. Every UI change goes through Dispatcher.Invoke because the blocking work runs off
 * the UI thread. Cancellation is only logged, while other errors stop the request timer, clear
 * m_IsUpdateClicked and switch the progress window to a failure state with a message chosen by
 * exception type.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Ixdalin.GLM100C.CommunicationHandler;
using Ixdalin.GLM100C.Logger;
using Ixdalin.GLM100C.MTProtocolHandler;
using Ixdalin.GLM100C.CustomWindow;
using DownloadProgressEventArgs = Ixdalin.GLM100C.CommunicationHandler.DownloadProgressEventArgs;
using InTheHand.Net;
using InTheHand.Net.Sockets;
using InTheHand.Net.Bluetooth;
using System.Windows.Interop;
using System.Security.Cryptography;
using System.Management;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using Microsoft.Windows;
using System.Windows.Controls;

namespace Ixdalin.GLM100C.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Upload firmware
        /// </summary>
        private void UploadFirmware()
        {
            if (App.EnableAppLogger)
            {
                // Method entry and exit are logged only when the app logger is enabled, and every
                // method here is framed this way.
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.METHODENTER, string.Empty, string.Empty));
            }

            try
            {
                // Index order matters: WaitAny returns the lowest index among signalled handles,
                // so a ready signal wins over a close that arrives at the same moment, and a
                // result of 1 always means m_IsClosing.
                WaitHandle[] waitHandles = { m_IsReady, m_IsClosing };
                // Both events are cleared before the first request, so a close or ready signal
                // left over from an earlier run cannot end the first wait early.
                m_IsClosing.Reset();
                m_IsReady.Reset();
                // m_PartNumber counts from 1; with a two-part manifest it reads 1 while the first
                // part is handled and 2 during the second.
                m_PartNumber = 0;

                // Parts are handled strictly in manifest order, and any failure throws out of the
                // loop, so no later part is attempted after an earlier one fails.
                foreach (var parts in Manifest.parts)
                {
                    // Cleared for each part so the upload wait below cannot be satisfied by the
                    // previous part's completion.
                    m_IsUploadingBlocksDone.Reset();
                    bool preConditionSuccess = false;
                    m_PartNumber++;

                    // Wait for BootHex version data from host
                    CommunicationBridge.Instance.RequestDeviceInfoString();

                    // Blocks this worker until the device info string has arrived or a close is
                    // requested; a close ends the whole update through the
                    // ThreadInterruptedException handler.
                    if (WaitHandle.WaitAny(waitHandles) == 1)
                    {
                        throw new ThreadInterruptedException();
                    }
                    // Reset after each wait so the next WaitAny needs a fresh signal rather than
                    // the one just consumed.
                    m_IsReady.Reset();

                    //Check if bootcode version is matching with any one version of GLM100c.
                    Regex reg = new Regex(parts.precondition);
                    // The manifest precondition is a regular expression tested against the device
                    // info string; IsMatch succeeds on a match anywhere in the string unless the
                    // pattern is anchored. A mismatch throws a plain Exception, which the general
                    // handler reports as MSG_ERROR on the automatic path and otherwise as the
                    // device info string itself.
                    if (reg.IsMatch(CommunicationBridge.Instance.DeviceInfoString))
                    {
                        preConditionSuccess = true;
                    }
                    else
                    {
                        throw new Exception();
                    }

                    if (preConditionSuccess)
                    {
                        // Having Manifest details, Upload file is loading from bundle path
                        byte[] data = File.ReadAllBytes(GetBundleFilePath(parts.file));

                        // uploading firmware binary to device
                        WaitHandle[] uploadWaitHandles = { m_IsUploadingBlocksDone, m_IsClosing };
                        // A close request that arrived while the part was read cancels the update
                        // before the upload starts.
                        if (m_IsClosing.WaitOne(0))
                        {
                            throw new ThreadInterruptedException();
                        }
                        CommunicationBridge.Instance.CreateFirmwareRequests(data);

                        // The part's bytes are passed to CreateFirmwareRequests before
                        // m_UpdateWorker is started, and this thread resumes only when
                        // m_IsUploadingBlocksDone or m_IsClosing is set.
                        m_UpdateWorker.RunWorkerAsync();

                        // Waits for this part's block upload; index 1 again means a close request.
                        if (WaitHandle.WaitAny(uploadWaitHandles) == 1)
                        {
                            throw new ThreadInterruptedException();
                        }

                        m_IsReady.Reset();
                        // No device request precedes the next wait, so the m_IsReady signal it
                        // waits for stands for the user's confirmation after the unplug prompt and
                        // the OK button appear.
                        this.Dispatcher.Invoke(new Action(() => { UpdateActionStatus(MSG_UPDATE_UNPLUGDEVICE, false); m_UploadProgress.btnOK.Visibility = Visibility.Visible; }));

                        if (WaitHandle.WaitAny(waitHandles) == 1)
                        {
                            throw new ThreadInterruptedException();
                        }
                        // PROGRESS_DELAY pauses between the unplug confirmation and the plug
                        // prompt; the same pattern then waits for the user to confirm plugging the
                        // device back in.
                        Thread.Sleep(PROGRESS_DELAY);
                        m_IsReady.Reset();
                        this.Dispatcher.Invoke(new Action(() => { UpdateActionStatus(MSG_UPDATE_PLUGDEVICE, false); m_UploadProgress.btnOK.Visibility = Visibility.Visible; }));

                        if (WaitHandle.WaitAny(waitHandles) == 1)
                        {
                            throw new ThreadInterruptedException();
                        }
                        // A one-second pause after the plug confirmation, then the port is opened
                        // again if it is closed, before the device is queried a second time.
                        Thread.Sleep(1000);
                        // Failures while opening the port propagate to the handlers below, which
                        // pick the status message by exception type.
                        if (!CommunicationBridge.Instance.ComPortInstance.IsOpen)
                        {
                            CommunicationBridge.Instance.ComPortInstance.Open();
                        }

                        m_IsReady.Reset();
                        CommunicationBridge.Instance.RequestDeviceInfoString();

                        if (WaitHandle.WaitAny(waitHandles) == 1)
                        {
                            throw new ThreadInterruptedException();
                        }
                        m_IsReady.Reset();

                        // The postcondition pattern is checked against the info read after
                        // reconnecting, so a part counts as done only when the device reports the
                        // expected state; a mismatch aborts the remaining parts.
                        Regex regexPostConditionSuccess = new Regex(parts.postcondition);
                        if (!regexPostConditionSuccess.IsMatch(CommunicationBridge.Instance.DeviceInfoString))
                        {
                            throw new Exception();
                        }
                    }
                }
                // Reached only when every part passed its postcondition; an empty parts list comes
                // straight here and is reported as a success too.
                m_IsUpdateClicked = false;
                CommunicationBridge.Instance.ComPortInstance.Close();
                
                this.Dispatcher.Invoke(new Action(() =>
                {
                    m_UploadProgress.btnExit.IsEnabled = true;
                    m_UploadProgress.btnExit.Content = EXITTXT;
                    // userFlag is true on the automatic update check path, which shows the success
                    // message; otherwise the final device info string is shown.
                    if (userFlag)
                    {
                        UpdateActionStatus(MSG_UPDATE_SUCCESS, false);
                    }
                    else
                    {
                        UpdateActionStatus(CommunicationBridge.Instance.DeviceInfoString, false);
                    }
                    // Hides all progress bars and labels and shows the success image.
                    FirmwareFailureWindowStatus(true);
                }));
            }
            catch (ThreadInterruptedException ex)
            {
                // Cancellation through m_IsClosing is only logged: the progress window,
                // m_IsUpdateClicked and the request timer are all left as they are.
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, ex.Message, ex.StackTrace));
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, ex.Message, ex.StackTrace));
                }

                // Stops the bridge's request timer before the UI is switched to the failure state;
                // every non-cancel handler in both worker methods does the same.
                CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Passing true enables the exit button so the user can dismiss the failed
                        // update.
                        ResetProgressWindow(true); 
                        m_UploadProgress.btnExit.Content = EXITTXT;
                        UpdateActionStatus(ACTION_COMPORT_ACCESS_DENIED, true);
                        FirmwareFailureWindowStatus(false);
                    }));
                m_IsUpdateClicked = false;
            }
            catch (IOException ex)
            {
                // Any IOException lands here, whether it came from the port or from reading a part
                // file, and is reported as ACTION_COMPORT_DOES_NOT_EXIST.
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, ex.Message, ex.StackTrace));
                }

                CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                this.Dispatcher.Invoke(new Action(() =>
                    {
                        ResetProgressWindow(true); 
                        m_UploadProgress.btnExit.Content = EXITTXT;
                        UpdateActionStatus(ACTION_COMPORT_DOES_NOT_EXIST, true);
                        FirmwareFailureWindowStatus(false);
                    }));
                m_IsUpdateClicked = false;
            }
            catch (Exception ex)
            {
                // Everything else ends here, including a failed precondition or postcondition and
                // the InvalidDataException raised by GetBundleFilePath, which is not an
                // IOException.
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, ex.Message, ex.StackTrace));
                }

                CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                m_IsUpdateClicked = false;
                this.Dispatcher.Invoke(new Action(() => 
                {
                    ResetProgressWindow(true); 
                    m_UploadProgress.btnExit.Content = EXITTXT; 
                    this.Cursor = Cursors.Arrow;
                    // As on the success path, userFlag chooses the message: the generic error text
                    // on the automatic path, otherwise the device info string, which after a
                    // failed condition shows what the device actually reported.
                    if (userFlag)
                    {
                        UpdateActionStatus(MSG_ERROR, true);
                    }
                    else
                    {
                        UpdateActionStatus(CommunicationBridge.Instance.DeviceInfoString, true);
                    }
                    FirmwareFailureWindowStatus(false);
                }));
                m_IsUpdateClicked = false;
            }

            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.METHODEXIT, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Show window for select firmware version or Bundle file.If bundle file is selected => download from web then unzip it and then update firmware.
        /// </summary>
        private void ShowUpdateFirmwareWindow()
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.METHODENTER, string.Empty, string.Empty));
            }

            UpdateWindow updatewindow = null;
            UpdateCheck updateCheckWin = null;
            // Switches the main window into firmware mode and clears the measurement grid before
            // any device traffic starts.
            this.Dispatcher.Invoke(new Action(() =>
                {
                    txtMode.Text = FIRMWARETXT;
                    Dtgrid.ItemsSource = null;
                    Dtgrid.Visibility = Visibility.Hidden;
                }));

            try
            {
                WaitHandle[] waitHandles = { m_IsReady, m_IsClosing };
                // Cleared before the request so only a reply to this request, or a close during
                // it, can end the wait.
                m_IsClosing.Reset();
                m_IsReady.Reset();
                CommunicationBridge.Instance.RequestDeviceInfoString();
                
                // The device info string must arrive before the choice window opens; a close
                // request cancels quietly through the ThreadInterruptedException handler.
                if (WaitHandle.WaitAny(waitHandles) == 1)
                {
                    throw new ThreadInterruptedException();
                }
                bool isWindowLaunchSuccess = false;
                // userFlag is shared with UploadFirmware, where it selects the success and error
                // messages, and is reset here before the dialog runs.
                userFlag = false;
                bool isExpertMode = false;
                // The dialog is created and shown on the UI thread through Invoke, which blocks
                // this worker until the delegate returns; the outcome comes back through the
                // captured locals and userFlag.
                this.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            CommunicationBridge.Instance.TestURL = App.TestURL;
                            if (isExpertMode == true)
                            {
                                updatewindow = new UpdateWindow();
                                updatewindow.Show(this);

                                if (Convert.ToBoolean(updatewindow.DialogResult))
                                {
                                    isWindowLaunchSuccess = true;
                                }
                                else
                                {
                                    isWindowLaunchSuccess = false;
                                }
                            }
                            else
                            {
                                updateCheckWin = new UpdateCheck();
                                // CheckFirmwareVersion runs on its own background thread so the
                                // window can be shown at once while the check proceeds; a
                                // background thread does not keep the process alive on exit.
                                Thread thread = new Thread(updateCheckWin.CheckFirmwareVersion);
                                thread.IsBackground = true;
                                thread.Start();
                                updateCheckWin.Show(this);

                                // Convert.ToBoolean turns a DialogResult that is not true,
                                // including null, into false; userFlag then stays false and the
                                // main window returns to list mode with the grid visible.
                                if (Convert.ToBoolean(updateCheckWin.DialogResult))
                                {
                                    userFlag = true;
                                }
                                else
                                {
                                    userFlag = false;
                                    Dtgrid.Visibility = Visibility.Visible;
                                    txtMode.Text = LISTTXT;
                                }
                            }

                            // The update flag is cleared and the main controls restored whether or
                            // not the user accepted, so a later serial information event takes the
                            // measurement path.
                            m_IsUpdateClicked = false;
                            btnGetData.IsEnabled = true;
                            EnableControls(Dtgrid.HasItems,false);
                        }
                        catch (Exception ex)
                        {
                            // Errors inside the dialog delegate are handled here on the UI thread
                            // and never reach the outer handlers; if they happen before userFlag
                            // is set to true, no download follows.
                            if (App.EnableAppLogger)
                            {
                                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, ex.Message, ex.StackTrace));
                            }

                            CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                            m_IsUpdateClicked = false;
                            this.Cursor = Cursors.Arrow;
                            btnGetData.IsEnabled = true;
                            EnableControls(Dtgrid.HasItems,false);
                            m_IsUpdateClicked = false;
                            if (updatewindow != null)
                            {
                                updatewindow.Close();
                            }
                            UpdateActionStatus(MSG_ERROR, true);
                        }
                    }));

                if (isWindowLaunchSuccess)
                {
                    if (updatewindow.SelectedOption == SelectionOptions.Web)
                    {
                        updatewindow.ClearTempPath();
                        WaitHandle[] waitHandlesDownload = { m_IsDownloadDone, m_IsClosing };
                        m_IsClosing.Reset();
                        m_IsDownloadDone.Reset();
                        ShowProgressWindow(updatewindow.SelectedFileName);

                        string bundlePath = CommunicationBridge.Instance.DownloadBundleFile(TEMPDOWNLOADBUNDLEPATH + updatewindow.SelectedFile);
                        if (WaitHandle.WaitAny(waitHandlesDownload) == 1)
                        {
                            throw new ThreadInterruptedException();
                        }
                        CommunicationBridge.Instance.UnzipBundle(bundlePath);
                    }
                    else if (updatewindow.SelectedOption == SelectionOptions.LocalDir)
                    {
                        updatewindow.ClearTempPath();
                        string bundlePath = TEMPDOWNLOADBUNDLEPATH + System.IO.Path.GetFileName(updatewindow.SelectedFile);
                        File.Copy(updatewindow.SelectedFile, bundlePath);
                        CommunicationBridge.Instance.UnzipBundle(bundlePath);
                        ShowProgressWindow(updatewindow.SelectedFileName);
                        this.Dispatcher.Invoke(new Action(() => { m_UploadProgress.DownloadProgressPercent = 100; }));
                    }
                    else if (updatewindow.SelectedOption == SelectionOptions.LocalFirmware)
                    {
                        ShowProgressWindow(updatewindow.SelectedFileName);
                        this.Dispatcher.Invoke(new Action(() => { m_UploadProgress.DownloadProgressPercent = 100; }));
                    }
                    
                    if (updatewindow.SelectedOption != SelectionOptions.FireWallFile)
                    {
                        FirmwareUploadStart();
                    }
                }
                // Automatic path: the bundle chosen in the update check window is downloaded into
                // TEMPDOWNLOADBUNDLEPATH, unzipped, and its manifest then drives UploadFirmware.
                if (userFlag)
                {
                    // ClearTempPath runs before the download and unzip into the same temporary
                    // folder.
                    updateCheckWin.ClearTempPath();
                    WaitHandle[] waitHandlesDownload = { m_IsDownloadDone, m_IsClosing };
                    // Both events are cleared before the download starts, so only this download's
                    // completion or a close during it ends the wait.
                    m_IsClosing.Reset();
                    m_IsDownloadDone.Reset();

                    ShowProgressWindow(updateCheckWin.SelectedFileName);
                    // DownloadBundleFile returns the local path later given to UnzipBundle; this
                    // thread then waits for m_IsDownloadDone, which OnDownloadPercentReceivedEvent
                    // sets when progress reaches exactly 100.
                    string bundlePath = CommunicationBridge.Instance.DownloadBundleFile(TEMPDOWNLOADBUNDLEPATH + updateCheckWin.SelectedFile);

                    if (WaitHandle.WaitAny(waitHandlesDownload) == 1)
                    {
                        throw new ThreadInterruptedException();
                    }
                    CommunicationBridge.Instance.UnzipBundle(bundlePath);

                    // FirmwareUploadStart starts UploadFirmware on another thread and returns, so
                    // this method exits while the upload continues.
                    FirmwareUploadStart();
                }
            }
            catch (ThreadInterruptedException ex)
            {
                // A close request during the info wait or the download is only logged, and the
                // progress window stays as it is.
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, ex.Message, ex.StackTrace));
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, ex.Message, ex.StackTrace));
                }

                // These handlers pass false to ResetProgressWindow, so unlike UploadFirmware's
                // handlers they leave the exit button's enabled state unchanged.
                CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                this.Dispatcher.Invoke(new Action(() => 
                    {
                        ResetProgressWindow(false);
                        UpdateActionStatus(ACTION_COMPORT_ACCESS_DENIED, true);
                        FirmwareFailureWindowStatus(false);
                        this.Cursor = Cursors.Arrow; 
                    }));
                m_IsUpdateClicked = false;
            }
            catch (IOException ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, ex.Message, ex.StackTrace));
                }

                CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ResetProgressWindow(false);
                    UpdateActionStatus(ACTION_COMPORT_DOES_NOT_EXIST, true);
                    FirmwareFailureWindowStatus(false);
                    this.Cursor = Cursors.Arrow;
                }));
                m_IsUpdateClicked = false;
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, ex.Message, ex.StackTrace));
                }

                CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                m_IsUpdateClicked = false;
                this.Dispatcher.Invoke(new Action(() => 
                {
                    ResetProgressWindow(false);
                    UpdateActionStatus(MSG_ERROR, true);
                    FirmwareFailureWindowStatus(false);
                    this.Cursor = Cursors.Arrow; 
                }));
                m_IsUpdateClicked = false;
                if (updatewindow != null)
                {
                    updatewindow.Close();
                }
            }

            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.METHODEXIT, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Resolve a manifest file name to its full path within the bundle folder
        /// </summary>
        /// <param name="fileName">file name as listed in the manifest</param>
        private string GetBundleFilePath(string fileName)
        {
            // The manifest name is appended to the bundle folder and normalised, so any ".."
            // segments are resolved before the containment check.
            string filePath = System.IO.Path.GetFullPath(TEMPDOWNLOADBUNDLEPATH + fileName);
            // Appending a dummy name and taking its directory gives the folder that names built
            // from TEMPDOWNLOADBUNDLEPATH actually land in, whether or not that constant ends with
            // a separator.
            string baseDir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(TEMPDOWNLOADBUNDLEPATH + "_"));
            // The prefix always ends in exactly one separator, so a sibling folder such as
            // C:\Temp\BundleOld does not count as inside C:\Temp\Bundle.
            string basePrefix = baseDir.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            // Example: with a bundle folder C:\Temp\Bundle, the entry fw.bin resolves to
            // C:\Temp\Bundle\fw.bin and passes, while ..\fw.bin resolves to C:\Temp\fw.bin and is
            // rejected; the comparison ignores case, as Windows paths do.
            if (!filePath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
            {
                // InvalidDataException does not derive from IOException, so in UploadFirmware it
                // reaches the general handler and is shown as an error.
                throw new InvalidDataException("Manifest file entry is outside the bundle folder.");
            }
            return filePath;
        }

        /// <summary>
        /// Reset progress window progress bars and image visibility
        /// </summary>
        /// <param name="isFailed">if true reset to failure parameters else success parameters</param>
        private void ResetProgressWindow(bool isFailed)
        {
            // Zeroes all three progress bars and shows the failure image whatever the argument;
            // isFailed only decides whether the exit button is enabled. Callers run it through the
            // dispatcher because it touches window controls.
            m_UploadProgress.FlashProgressPercent = 0;
            m_UploadProgress.UploadProgressPercent = 0;
            m_UploadProgress.DownloadProgressPercent = 0;
            m_UploadProgress.img_Failure.Visibility = Visibility.Visible;

            if (isFailed)
            {
                m_UploadProgress.btnExit.IsEnabled = true;
            }
        }

        /// <summary>
        /// reset progressbar visibility on progress window
        /// </summary>
        /// <param name="isSuccess">if true display success image and hide progress bars,else failure image and hide progress bars</param>
        private void FirmwareFailureWindowStatus(bool isSuccess)
        {
            // Hides every progress bar and label, then shows one result image; the other image is
            // left as it was, and ShowProgressWindow hides both when it reuses a hidden window.
            m_UploadProgress.pbarDownload.Visibility = Visibility.Hidden;
            m_UploadProgress.pbarFlash.Visibility = Visibility.Hidden;
            m_UploadProgress.pbarUpload.Visibility = Visibility.Hidden;
            m_UploadProgress.lblDownload.Visibility = Visibility.Hidden;
            m_UploadProgress.lblFlash.Visibility = Visibility.Hidden;
            m_UploadProgress.lblUpload.Visibility = Visibility.Hidden;

            if (isSuccess)
            {
                m_UploadProgress.img_Success.Visibility = Visibility.Visible;
            }
            else
            {
                m_UploadProgress.img_Failure.Visibility = Visibility.Visible;
            }
        }
        
        /// <summary>
        /// Start of manifest parsing and calling update of new firmware
        /// </summary>
        private void FirmwareUploadStart()
        {
            // The manifest is read from TEMPDOWNLOADBUNDLEPATH, so this must run after
            // UnzipBundle, and both callers in this method call it immediately after one.
            string manifestcontent = ReadJsonFile(TEMPDOWNLOADBUNDLEPATH + MANIFESTFILE);
            // The parsed result goes into the shared Manifest field, whose parts UploadFirmware
            // iterates.
            Manifest = CommunicationBridge.Instance.ParseManifestResult(manifestcontent);
            // The upload blocks on wait handles, so it runs on its own background thread, which
            // does not keep the process alive if the application exits.
            Thread thread = new Thread(UploadFirmware);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Show progress window if firmware is valid or failure reason window
        /// </summary>
        /// <param name="fileName">firmware version string</param>
        private void ShowProgressWindow(string fileName)
        {
            // Runs entirely on the UI thread, and the calling worker waits until it has finished.
            this.Dispatcher.Invoke(new Action(() =>
            {
                // A hidden window is being reused, so its exit button text, bars, status and both
                // images go back to the start state; in any other state the window gets this
                // window as owner, is shown, and its download label is set.
                if (m_UploadProgress.Visibility == Visibility.Hidden)
                {
                    m_UploadProgress.btnExit.Content = CANCELTXT;
                    m_UploadProgress.Visibility = Visibility.Visible;
                    m_UploadProgress.FlashProgressPercent = 0;
                    m_UploadProgress.UploadProgressPercent = 0;
                    m_UploadProgress.DownloadProgressPercent = 0;
                    UpdateActionStatus(string.Empty, false);
                    m_UploadProgress.img_Success.Visibility = Visibility.Hidden;
                    m_UploadProgress.img_Failure.Visibility = Visibility.Hidden;
                }
                else
                {
                    m_UploadProgress.Owner = this;
                    m_UploadProgress.Show();
                    m_UploadProgress.DownloadProgressLabel = MSG_DOWNLOAD;
                }
                m_UploadProgress.ProgressWindowTitle = MSG_UPDATE_FIRMWARE + " " + fileName;
                // The main window's controls and Get Data stay disabled while the progress window
                // is up.
                EnableControls(false,false);
                btnGetData.IsEnabled = false;
            }));
        }
        
        /// <summary>
        /// Download percent read from web server during file download
        /// </summary>
        private void OnDownloadPercentReceivedEvent(object sender, DownloadProgressEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.METHODENTER, string.Empty, string.Empty));
            }

            try
            {
                // Marshalled to the UI thread because it updates the progress bar. Only a report
                // of exactly 100 sets m_IsDownloadDone; if the last report is lower, the thread
                // waiting in ShowUpdateFirmwareWindow is released only by m_IsClosing.
                this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (e.ProgressPercent == 100)
                        {
                            m_IsDownloadDone.Set();
                        }
                        m_UploadProgress.DownloadProgressPercent = e.ProgressPercent;
                    }));
            }
            catch (Exception ex)
            {
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, ex.Message, ex.StackTrace));
                }

                // Errors, including a failed Invoke, are logged and shown as MSG_ERROR.
                UpdateActionStatus(MSG_ERROR, true);
            }

            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.METHODEXIT, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Updates the connection status from the device's serial information, then either starts
        /// the firmware flow, when m_IsUpdateClicked is set, or continues the measurement flow.
        /// </summary>
        private void OnSerialInformationReceived(object sender, SerialInformationDataEventArgs e)
        {
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.METHODENTER, string.Empty, string.Empty));
            }

            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            // Keeps only the last four decimal digits, zero-padded: 1234567 %
                            // 10000 = 4567 gives "4567", and 42 gives "0042".
                            strSerialNo = (string.Format("{0:0000}", (e.SerialInfoData.SerialNumber % 10000)));
                            if (m_IsUpdateClicked)
                            {
                                UpdateConnectionStatus(CONN_SUCCESS + strSerialNo, false);
                                // ShowUpdateFirmwareWindow blocks on wait handles, so it runs on a
                                // background thread instead of this dispatcher lambda; the
                                // download progress handler that releases it also marshals onto
                                // the dispatcher and would stall if this thread waited.
                                Thread thread = new Thread(ShowUpdateFirmwareWindow);
                                thread.IsBackground = true;
                                thread.Start();
                            }
                            else
                            {
                                UpdateConnectionStatus(CONN_SUCCESS + " x" + strSerialNo, false);

                                // Fetch data
                                if (m_firstTimeEntryInUSB == true)
                                {
                                    // On the first entry the flag is cleared and only the status
                                    // is blanked, so no unit settings are requested; each later
                                    // event requests them and announces the measurement list
                                    // fetch.
                                    m_firstTimeEntryInUSB = false;
                                    UpdateActionStatus(" ", false);
                                }
                                else
                                {
                                    CommunicationBridge.Instance.RequestDeviceUnitSettings();
                                    UpdateActionStatus(ACTION_MEASUREMENT_LIST_FETCH, false);
                                }
                            }
                        }
                        catch (UnauthorizedAccessException ex)
                        {
                            // These handlers run on the UI thread and restore the cursor, Get Data
                            // and the other controls directly; each one leaves m_IsUpdateClicked
                            // false, so the next serial event takes the measurement path.
                            if (App.EnableAppLogger)
                            {
                                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, ex.Message, ex.StackTrace));
                            }

                            CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                            this.Cursor = Cursors.Arrow;
                            btnGetData.IsEnabled = true;
                            EnableControls(Dtgrid.HasItems,false);
                            UpdateConnectionStatus(CONN_FAILED, true);
                            UpdateActionStatus(ACTION_COMPORT_ACCESS_DENIED, true);
                            m_IsUpdateClicked = false;
                        }
                        catch (IOException ex)
                        {
                            if (App.EnableAppLogger)
                            {
                                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, ex.Message, ex.StackTrace));
                            }

                            CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                            this.Cursor = Cursors.Arrow;
                            btnGetData.IsEnabled = true;
                            EnableControls(Dtgrid.HasItems,false);
                            UpdateConnectionStatus(CONN_FAILED, true);
                            UpdateActionStatus(ACTION_COMPORT_DOES_NOT_EXIST, true);
                            m_IsUpdateClicked = false;
                        }
                        catch (Exception ex)
                        {
                            if (App.EnableAppLogger)
                            {
                                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, ex.Message, ex.StackTrace));
                            }

                            CommunicationBridge.Instance.m_RequestCommandTimer.Stop();
                            this.Cursor = Cursors.Arrow;
                            btnGetData.IsEnabled = true;
                            EnableControls(Dtgrid.HasItems,false);
                            // The message depends on which path failed: MSG_ERROR for the update
                            // path, ACTION_GET_MEASUREMENT_FAILED for the measurement path.
                            if (m_IsUpdateClicked)
                            {
                                m_IsUpdateClicked = false;
                                UpdateActionStatus(MSG_ERROR, true);
                            }
                            else
                            {
                                UpdateActionStatus(ACTION_GET_MEASUREMENT_FAILED, true);
                            }
                        }
                    }));
            }
            catch (Exception ex)
            {
                // Reached when Invoke itself throws; the cursor reset is queued with BeginInvoke
                // instead of running synchronously.
                if (App.EnableAppLogger)
                {
                    App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.ERROR, ex.Message, ex.StackTrace));
                }

                this.Dispatcher.BeginInvoke(new Action(() => this.Cursor = Cursors.Arrow));
                UpdateActionStatus(ACTION_GET_MEASUREMENT_FAILED, true);
            }
            
            if (App.EnableAppLogger)
            {
                App.appLogger.LogAppData(new ApplicationLogger.ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, AppEventType.METHODEXIT, string.Empty, string.Empty));
            }
        }
    }
}
