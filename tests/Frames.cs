using System.Collections.Generic;

namespace Ixdalin.GLM100C.Tests
{
    /// <summary>Builds meter reply frames the way the protocol lays them out: status, length, payload, CRC8.</summary>
    public static class Frames
    {
        public static byte Crc8(IEnumerable<byte> bytes)
        {
            int crc = 0xAA;
            foreach (byte b in bytes)
                for (int bit = 7; bit >= 0; bit--)
                {
                    bool differs = ((crc >> 7) & 1) != ((b >> bit) & 1);
                    crc = ((crc << 1) & 0xFF) ^ (differs ? 0xA6 : 0);
                }
            return (byte)crc;
        }

        public static byte[] Reply(byte status, byte[] payload)
        {
            var frame = new List<byte> { status, (byte)payload.Length };
            frame.AddRange(payload);
            frame.Add(Crc8(frame));
            return frame.ToArray();
        }
    }
}
