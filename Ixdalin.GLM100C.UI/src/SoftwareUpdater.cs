/*
 * Checks a remote version text against the executing assembly's version and, when a newer version
 * exists and the user agrees, downloads a setup archive to the temp folder, extracts it and can
 * start the installer it contains. Control passes through modal dialogs, whose results come back
 * through the static IsDownloadSet and IsInstallSet flags. Only CheckForUpdate creates the shared
 * WebClient. OnDownloadProgressChanged and OnDownloadCompleted react to its events, and
 * CancelDownload and DisposeDownloadClient work on it, so they need it to still exist.
 * OnDownloadCompleted disposes the client before handling the result.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Cache;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Windows;
using Ixdalin.GLM100C.Logger;
using static Ixdalin.GLM100C.Logger.ApplicationLogger;

namespace Ixdalin.GLM100C.UI
{
    public static class SoftwareUpdater
    {
        private const string LATEST_VERSION_URL = "https://downloads.example/static/specials/gtc-transfer-software/_res/media/version.txt";
        private const string PARTIAL_SOFTWARE_URL = "https://downloads.example/static/specials/gtc-transfer-software/_res/media/";

        /// <summary>
        /// Address of the setup archive that the download step fetches into tempZipFullFileName.
        /// </summary>
        private const string GLM_DownloadUrl = "https://downloads.example/static/specials/glm-transfer-software/_res/media/setup.zip?WT.mc_id=MT_Download_PC-Software_GLM100CProf ";

        private const string PARTIAL_SOFTWARE_FILENAME = "GLMTransferSoftware";

        private static string m_sZipFileFormat = ".zip";

        /// <summary>
        /// Non-null only between its creation in CheckForUpdate and DisposeDownloadClient.
        /// </summary>
        private static WebClient _DownloadClient;

        /// <summary>
        /// The progress dialog, which the download event handlers update and close through this
        /// field.
        /// </summary>
        public static DownloadingUpdateWindow _DownloadingUpdate;
        private static string latestVersion;

        private static string tempZipFullFileName;



        private static string downloadUrl;

        /// <summary>
        /// Reset before each download; when it is true on a cancelled download, the completion
        /// handler shows the retry dialog and clears it.
        /// </summary>
        public static bool noNetwork = false;

        /// <summary>
        /// Both flags are reset at the start of each check and read after UpdateAvailableWindow and
        /// InstallUpdateWindow close; this class never sets them to true.
        /// </summary>
        public static bool IsDownloadSet;

        public static bool IsInstallSet;

        /// <summary>
        /// Being async void, the method cannot be awaited and its exceptions cannot be caught by
        /// the caller, so failures are handled inside by logging or a retry dialog. An automatic
        /// check hides the checking, retry and up-to-date windows, but still shows the
        /// update-available dialog.
        /// </summary>
        public static async void CheckForUpdate(bool isAutomaticUpdate = false)
        {
            if (App.appLogger != null)
            {
                App.appLogger.LogAppData(new ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name,
                                                              AppEventType.AppStarted,
                                                              string.Empty,
                                                              string.Empty));
            }

            IsDownloadSet = false;
            IsInstallSet = false;
            latestVersion = null;
            // The token source goes to the checking window; a cancelled token ends the request
            // with OperationCanceledException, and the method returns without any further dialog.
            var cts = new CancellationTokenSource();

            CheckForSoftwareUpdate checkForUpdates = new CheckForSoftwareUpdate(cts);

            if (!isAutomaticUpdate)
                checkForUpdates.Show();

            try
            {
                using (var client = new HttpClient())
                {
                    // A process-wide setting, applied before the request so the HTTPS connection
                    // can negotiate TLS 1.0 to 1.2.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    using (var response = await client.GetAsync(LATEST_VERSION_URL, cts.Token))
                    latestVersion = await response.Content.ReadAsStringAsync();


                }
            }
            catch (OperationCanceledException)
            {
                if (!isAutomaticUpdate)
                    checkForUpdates.Close();

                return;
            }

            catch (Exception ex)
            {
                if (App.appLogger != null)
                {
                    App.appLogger.LogAppData(new ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                  MethodBase.GetCurrentMethod().Name,
                                                                  AppEventType.Error,
                                                                  ex.Message,
                                                                  ex.StackTrace));
                }
                // Any other failure is treated like a missing version, which leads to the retry
                // dialog on a manual check.
                latestVersion = null;
            }

            try
            {
                if (!isAutomaticUpdate)
                    checkForUpdates.Close();

                if (string.IsNullOrEmpty(latestVersion))
                 {
                    if (!isAutomaticUpdate)
                    {
                        RetrySoftwareUpdate retrySoftwareUpdate = new RetrySoftwareUpdate();

                        retrySoftwareUpdate.ShowDialog();
                    }

                    return;
                }

                var version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                var currentVersionNumber = new Version(version);
                // The constructor throws on text that is not a version; the outer catch only logs
                // it, and the checking window is already closed.
                var latestVersionNumber = new Version(latestVersion);


                if (version == latestVersion)
                {
                    if (!isAutomaticUpdate)
                    {
                        SoftwareUpToDateWindow softwareUpToDate = new SoftwareUpToDateWindow();

                        softwareUpToDate.ShowDialog();
                    }
                    return;
                }
                else if (currentVersionNumber > latestVersionNumber)
                {
                    if (!isAutomaticUpdate)
                    {
                        SoftwareUpToDateWindow softwareUpToDate = new SoftwareUpToDateWindow();

                        softwareUpToDate.ShowDialog();
                    }
                    return;
                }

                // A modal dialog; the user's choice arrives through IsDownloadSet.
                UpdateAvailableWindow updateAvailableWindow = new UpdateAvailableWindow(latestVersion);
                updateAvailableWindow.ShowDialog();

                try
                {
                    if (IsDownloadSet)
                    {
                        noNetwork = false;

                        // The archive lands in the user's temp folder as GLMTransferSoftware.zip
                        // and is later extracted into a GLMTransferSoftware folder next to it.
                        tempZipFullFileName = Path.Combine(Path.GetTempPath(), PARTIAL_SOFTWARE_FILENAME + m_sZipFileFormat);

                        downloadUrl = PARTIAL_SOFTWARE_URL + PARTIAL_SOFTWARE_FILENAME + m_sZipFileFormat;

                        // Leftovers from an earlier run are removed first, because
                        // ZipFile.ExtractToDirectory throws when a target file already exists.
                        DeleteTemporaryFiles();

                        _DownloadingUpdate = new DownloadingUpdateWindow(CancelDownload);

                        _DownloadClient = new WebClient();

                        _DownloadClient.DownloadProgressChanged += OnDownloadProgressChanged;
                        _DownloadClient.DownloadFileCompleted += OnDownloadCompleted;

                        // The download starts before the modal dialog opens, so it runs while
                        // ShowDialog blocks, and the event handlers update and close that dialog.
                        var task = _DownloadClient.DownloadFileTaskAsync(GLM_DownloadUrl, tempZipFullFileName);

                        _DownloadingUpdate.ShowDialog();

                        // A failed download surfaces here as an exception. A name-resolution
                        // failure shows the retry dialog even on an automatic check; other
                        // WebExceptions are only logged.
                        await task;

                        Thread.Sleep(300);


                    }


                }
                catch (WebException webEx)
                {
                    if (webEx.Status == WebExceptionStatus.NameResolutionFailure)
                    {
                        RetrySoftwareUpdate retrySoftwareUpdate = new RetrySoftwareUpdate();

                        retrySoftwareUpdate.ShowDialog();
                        return;
                    }
                    else
                    {
                        if (App.appLogger != null)
                        {
                            App.appLogger.LogAppData(new ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                          MethodBase.GetCurrentMethod().Name,
                                                                          AppEventType.Error,
                                                                          webEx.Message,
                                                                          webEx.StackTrace));
                        }
                    }
                }



            }
            catch (Exception ex)
            {
                if (App.appLogger != null)
                {
                    App.appLogger.LogAppData(new ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                                  MethodBase.GetCurrentMethod().Name,
                                                                  AppEventType.Error,
                                                                  ex.Message,
                                                                  ex.StackTrace));
                }
            }

            if (App.appLogger != null)
            {
                App.appLogger.LogAppData(new ApplicationEvent(MethodBase.GetCurrentMethod().DeclaringType.FullName,
                                                              MethodBase.GetCurrentMethod().Name,
                                                              AppEventType.AppEnded,
                                                              string.Empty,
                                                              string.Empty));
            }
        }

        private static void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Percentage from the byte counts; for example, 512 of 2048 bytes gives 25.
            _DownloadingUpdate.UpdateDownloadProgress(((double)e.BytesReceived / e.TotalBytesToReceive) * 100);
        }

        /// <summary>
        /// Deletes the archive and the extracted folder with its contents; items that do not exist
        /// are skipped.
        /// </summary>
        private static void DeleteTemporaryFiles()
        {
            if (File.Exists(tempZipFullFileName))
            {
                File.Delete(tempZipFullFileName);
            }

            if (Directory.Exists(Path.Combine(Path.GetTempPath(), PARTIAL_SOFTWARE_FILENAME)))
            {
                Directory.Delete(Path.Combine(Path.GetTempPath(), PARTIAL_SOFTWARE_FILENAME), true);
            }
        }

        /// <summary>
        /// The client is disposed first. Then a cancelled download removes its files, and a failed
        /// one closes the progress dialog and removes its files. A successful one is extracted, the
        /// install dialog is shown, and if IsInstallSet is true the installer starts and the main
        /// window closes.
        /// </summary>
        private static void OnDownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            DisposeDownloadClient();

            if (e.Cancelled)
            {
                DeleteTemporaryFiles();

                if (noNetwork)
                {
                    noNetwork = false;
                    if (_DownloadingUpdate != null && _DownloadingUpdate.IsVisible)
                        _DownloadingUpdate.Close();
                    RetrySoftwareUpdate retrySoftwareUpdate = new RetrySoftwareUpdate();
                    retrySoftwareUpdate.ShowDialog();
                }
                return;
            }

            if (e.Error != null)
            {
                if (_DownloadingUpdate != null && _DownloadingUpdate.IsVisible)
                    _DownloadingUpdate.Close();

                DeleteTemporaryFiles();

                return;
            }

            // Creates the extraction target and keeps its DirectoryInfo for the installer search
            // after extraction.
            var installFolderPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), PARTIAL_SOFTWARE_FILENAME));

            ZipFile.ExtractToDirectory(Path.Combine(Path.GetTempPath(), PARTIAL_SOFTWARE_FILENAME + m_sZipFileFormat), Path.Combine(Path.GetTempPath(), PARTIAL_SOFTWARE_FILENAME));

            _DownloadingUpdate.Close();

            InstallUpdateWindow installUpdate = new InstallUpdateWindow();
            installUpdate.ShowDialog();


            if (IsInstallSet)
            {
                // Only the top level of the extracted folder is searched, so the archive is
                // expected to hold its installer .exe there.
                System.Diagnostics.Process.Start(Directory.GetFiles(installFolderPath.FullName, "*.exe")[0]);
                Application.Current.MainWindow.Close();
            }
        }

        /// <summary>
        /// Requests cancellation; OnDownloadCompleted then sees Cancelled set.
        /// </summary>
        private static void CancelDownload()
        {
            _DownloadClient.CancelAsync();
        }

        /// <summary>
        /// Unsubscribes both handlers before disposing and clearing the field, so it needs a live
        /// client and cannot be called twice in a row.
        /// </summary>
        public static void DisposeDownloadClient()
        {
            _DownloadClient.DownloadProgressChanged -= OnDownloadProgressChanged;
            _DownloadClient.DownloadFileCompleted -= OnDownloadCompleted;
            _DownloadClient.Dispose();
            _DownloadClient = null;
        }
    }
}
