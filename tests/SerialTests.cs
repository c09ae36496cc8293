using System;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;
using Ixdalin.GLM100C.SerialCommunicationHandler;
using Microsoft.Win32.SafeHandles;
using Xunit;

namespace Ixdalin.GLM100C.Tests
{
    public class SerialTests
    {
        [DllImport("libc", SetLastError = true)]
        internal static extern int openpty(out int master, out int slave, byte[] name, IntPtr termios, IntPtr winsize);

        [Fact]
        public void BytesGoBothWaysThroughAPseudoTerminal()
        {
            byte[] name = new byte[256];
            Assert.Equal(0, openpty(out int masterFd, out int slaveFd, name, IntPtr.Zero, IntPtr.Zero));
            string port = System.Text.Encoding.ASCII.GetString(name).TrimEnd('\0');
            using var master = new FileStream(new SafeFileHandle((IntPtr)masterFd, true), FileAccess.ReadWrite, 1);

            var serial = new SerialCommunication();
            var received = new ManualResetEventSlim();
            byte[] data = null;
            serial.SerialDataReceived += (s, e) => { data = e.Data; received.Set(); };
            serial.InitializeComportSettings(port, 9600, 8, StopBits.One, Parity.None);
            // A pseudo-terminal has no modem lines to raise.
            serial.ComPortInstance.DtrEnable = serial.ComPortInstance.RtsEnable = false;
            serial.OpenSerialPort();
            try
            {
                serial.SendData(new byte[] { 0xC0, 0x06, 0x00 });
                byte[] sent = new byte[3];
                int read = 0;
                while (read < 3) read += master.Read(sent, read, 3 - read);
                Assert.Equal(new byte[] { 0xC0, 0x06, 0x00 }, sent);

                master.Write(new byte[] { 0x00, 0x01, 0x7F });
                master.Flush();
                Assert.True(received.Wait(5000));
                Assert.Equal(new byte[] { 0x00, 0x01, 0x7F }, data);
            }
            finally
            {
                serial.CloseSerialPort();
            }
        }
    }
}
