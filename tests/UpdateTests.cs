/*
 * These tests run CommunicationBridge's update work against Python's http.server, which serves
 * stubs/update-server on a loopback port picked by the OS. The constructor starts the server and
 * reads the port from its first output line. It then points the bridge there through TestURL,
 * prefixed with URLKEY, and sets a device info string with app version 4.5.6 for version checks.
 * The bridge is one shared instance, so the tests belong to the "bridge" collection and run one at
 * a time. Tests that change TestURL or DeviceInfoString rely on this constructor to reset them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Ixdalin.GLM100C.CommunicationHandler;
using Xunit;

namespace Ixdalin.GLM100C.Tests
{
    /// <summary>The firmware update jobs through CommunicationBridge against the local update server (stubs/update-server).</summary>
    [Collection("bridge")]
    public class UpdateTests : IDisposable
    {
        /// <summary>
        /// This is the one shared instance, so any handler or setting left on it carries into later
        /// tests.
        /// </summary>
        private readonly CommunicationBridge bridge = CommunicationBridge.Instance;
        private readonly Process server;
        private readonly string folder = Directory.CreateTempSubdirectory("glm100c-").FullName;

        public UpdateTests()
        {
            // Port 0 lets the OS pick a free port, and -u turns off output buffering so the
            // startup line reaches the redirected stdout at once.
            var start = new ProcessStartInfo("python3", "-u -m http.server 0 --bind 127.0.0.1 --directory " + Path.Combine(Meter.Stubs, "update-server"))
            { RedirectStandardOutput = true, UseShellExecute = false };
            server = Process.Start(start);
            // The digits after "port " in the server's startup line are the port it bound.
            string port = Regex.Match(server.StandardOutput.ReadLine(), @"port (\d+)").Groups[1].Value;
            bridge.TestURL = CommunicationBridge.URLKEY + "http://127.0.0.1:" + port;
            bridge.DeviceInfoString = "GLM100C BootHex 1.2.3 App 4.5.6";
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void CheckFindsTheNewestUpdate()
        {
            string list = bridge.DownloadString("updatefiles.json");
            // The list has two entries, and for a device at 4.5.6 the newest file chosen is 4.6.0.
            Assert.Equal(2, bridge.ParseUpdateResult(list).Count);
            FileInformation latest = bridge.ParseLatestUpdateFile(list);
            Assert.Equal("GLM100C_4.6.0.mtupdate.zip", latest.FileName);

            // Once the device already runs 4.6.0, the result is an entry shown as "latest" and not
            // a file to install.
            bridge.DeviceInfoString = "GLM100C BootHex 1.2.3 App 4.6.0";
            Assert.Equal("latest", bridge.ParseLatestUpdateFile(list).DisplayName);
        }

        [Fact]
        public void BundleDownloadsAndUnzips()
        {
            var done = new TaskCompletionSource<int>();
            // Progress arrives through an event, so the test waits for a report of 100.
            // TrySetResult does not throw if 100 is reported more than once.
            EventHandler<DownloadProgressEventArgs> progress = (s, e) => { if (e.ProgressPercent == 100) done.TrySetResult(100); };
            bridge.DownloadProgressEvent += progress;
            try
            {
                string bundle = bridge.DownloadBundleFile(Path.Combine(folder, "GLM100C_4.6.0.mtupdate.zip"));
                Assert.True(done.Task.Wait(10000));
                Assert.True(bridge.UnzipBundle(bundle));
            }
            finally
            {
                // The handler must be removed because the shared bridge would otherwise keep it
                // for later tests.
                bridge.DownloadProgressEvent -= progress;
            }
            // The test expects unzipping to place manifest.json in the same folder as the bundle.
            string manifest = File.ReadAllText(Path.Combine(folder, "manifest.json"));
            ManifestResult result = bridge.ParseManifestResult(manifest);
            Assert.Equal(512, File.ReadAllBytes(Path.Combine(folder, result.parts[0].file)).Length);
            Assert.Equal("GLM100C 4.6.0", Assert.Single(bridge.ParseManifestResultPattern(manifest)).DisplayName);
        }

        [Fact]
        public void UnreachableServerFails()
        {
            // Nothing is expected to listen on loopback port 9, so the download has to fail with
            // WebException.
            bridge.TestURL = "http://127.0.0.1:9/";
            Assert.Throws<WebException>(() => bridge.DownloadString("updatefiles.json"));
            // Started without -url=, the program asks its own update server, which is not reachable here.
            var started = (CommunicationBridge)Activator.CreateInstance(typeof(CommunicationBridge), true);
            Assert.Throws<WebException>(() => started.DownloadString("updatefiles.json"));
        }

        [Fact]
        public void MalformedManifestIsRefused()
        {
            const string manifest = "{\"displayname\":\"x\",\"createtime\":1,\"parts\":[{\"file\":\"app.bin\",\"precondition\":\"BootHex\",\"postcondition\":\"y\",\"timeoutInSec\":30}]}";
            // The part has no waitTime field, which gives exactly the message "Waittime missing".
            Assert.Equal("Waittime missing", Assert.Throws<Exception>(() => bridge.ParseManifestResultPattern(manifest)).Message);
            // Truncated JSON is turned into an ArgumentException whose message contains "Invalid".
            Assert.Contains("Invalid", Assert.Throws<ArgumentException>(() => bridge.ParseManifestResult("{\"parts\": [")).Message);
            bridge.DeviceInfoString = "another meter";
            // Even with waitTime added, a device info string that doesn't fit the manifest still
            // makes parsing throw.
            Assert.Throws<Exception>(() => bridge.ParseManifestResultPattern(manifest.Replace("\"timeoutInSec\"", "\"waitTime\":5,\"timeoutInSec\"")));
        }
    }
}
