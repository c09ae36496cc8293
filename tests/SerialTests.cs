/*
 * These tests drive SerialCommunication through a Unix pseudo-terminal made by libc's openpty. The
 * test holds the master end and hands the slave's device path to the class as if it were a COM
 * port. Bytes sent by the class are read back from the master, and bytes written to the master
 * must come back through SerialDataReceived. The port is then closed and the same instance is
 * opened on a second pseudo-terminal.
 */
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

        private static FileStream OpenPty(out string port)
        {
            byte[] name = new byte[256];
            Assert.Equal(0, openpty(out int masterFd, out int slaveFd, name, IntPtr.Zero, IntPtr.Zero));
            // The name is NUL-terminated inside a 256-byte buffer, so the trailing zero bytes are
            // trimmed off.
            port = System.Text.Encoding.ASCII.GetString(name).TrimEnd('\0');
            // The stream owns the master descriptor and closes it on dispose, and a buffer size of
            // 1 keeps writes from being held back.
            return new FileStream(new SafeFileHandle((IntPtr)masterFd, true), FileAccess.ReadWrite, 1);
        }

        private static void Open(SerialCommunication serial, string port)
        {
            // The port is opened at 9600 baud, 8 data bits, one stop bit and no parity.
            serial.InitializeComportSettings(port, 9600, 8, StopBits.One, Parity.None);
            // A pseudo-terminal has no modem lines to raise.
            serial.ComPortInstance.DtrEnable = serial.ComPortInstance.RtsEnable = false;
            serial.OpenSerialPort();
        }

        private static byte[] Read(FileStream master, int count)
        {
            byte[] sent = new byte[count];
            // A single Read can return fewer bytes than asked, so it loops. It runs on a task so
            // that a missing send fails after 5 seconds and doesn't block forever.
            var reading = System.Threading.Tasks.Task.Run(() =>
            {
                int read = 0;
                while (read < count) read += master.Read(sent, read, count - read);
            });
            Assert.True(reading.Wait(5000), "nothing sent");
            return sent;
        }

        [Fact]
        public void BytesGoBothWaysThroughAPseudoTerminal()
        {
            using var master = OpenPty(out string port);

            var serial = new SerialCommunication();
            var received = new ManualResetEventSlim();
            byte[] data = null;
            // The handler keeps the bytes and sets the event, so the test thread can wait for
            // delivery with a timeout.
            serial.SerialDataReceived += (s, e) => { data = e.Data; received.Set(); };
            Open(serial, port);
            try
            {
                serial.SendData(new byte[] { 0xC0, 0x06, 0x00 });
                Assert.Equal(new byte[] { 0xC0, 0x06, 0x00 }, Read(master, 3));

                master.Write(new byte[] { 0x00, 0x01, 0x7F });
                master.Flush();
                Assert.True(received.Wait(5000));
                Assert.Equal(new byte[] { 0x00, 0x01, 0x7F }, data);
            }
            finally
            {
                // Closing in finally means a failed assertion still releases the port before the
                // second session.
                serial.CloseSerialPort();
            }

            // After a close, the next session opens the port it is given.
            using var second = OpenPty(out string secondPort);
            Open(serial, secondPort);
            try
            {
                serial.SendData(new byte[] { 0xC0, 0x07 });
                Assert.Equal(new byte[] { 0xC0, 0x07 }, Read(second, 2));
            }
            finally
            {
                serial.CloseSerialPort();
            }
        }
    }
}
