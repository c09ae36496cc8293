using System;
using System.Diagnostics;
using System.IO;

namespace Ixdalin.GLM100C.Tests
{
    /// <summary>Runs the simulated meter (stubs/meter/meter.py) and links its pseudo-terminal at a fixed port name.</summary>
    public sealed class Meter : IDisposable
    {
        public static readonly string Port = Path.Combine(Path.GetTempPath(), "glm100c-meter-port");

        /// <summary>The repository's stubs/ folder, found upward from the test binaries.</summary>
        public static readonly string Stubs = FindStubs();

        private readonly Process process;

        public Meter(params string[] args)
        {
            var start = new ProcessStartInfo("python3") { RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(Path.Combine(Stubs, "meter", "meter.py"));
            foreach (string arg in args) start.ArgumentList.Add(arg);
            process = Process.Start(start);
            LinkPort(process.StandardOutput.ReadLine());
        }

        private static string FindStubs()
        {
            string root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs")))
                root = Path.GetDirectoryName(root);
            return Path.Combine(root, "stubs");
        }

        /// <summary>Each meter, like a replugged meter on its COM port, answers at the same port name.</summary>
        public static void LinkPort(string device)
        {
            File.Delete(Port);
            File.CreateSymbolicLink(Port, device);
        }

        public string ReadLine() => process.StandardOutput.ReadLine();

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
