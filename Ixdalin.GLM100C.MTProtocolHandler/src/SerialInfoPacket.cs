/*
 * Wraps one unsigned 32-bit serial number, from 0 to 4294967295.
 */
namespace Ixdalin.GLM100C.MTProtocolHandler
{
    public class SerialInfoPacket
    {
        public uint SerialNumber { get; set; }

        public SerialInfoPacket()
        {
        }
    }
}
