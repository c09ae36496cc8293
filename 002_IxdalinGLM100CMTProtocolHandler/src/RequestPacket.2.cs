namespace Ixdalin.GLM100C.MTProtocolHandler
{
    public class RequestPacket
    {
        public RequestPacket(byte mode, byte requestCommand, byte checksum)
        {
            Mode           = mode;
            RequestCommand = requestCommand;
            Checksum       = checksum;
        }
        protected byte Mode { get; set; }
        protected byte RequestCommand { get; set; }
        protected byte Checksum { get; set; }
        public virtual byte[] RequestPacketByteArray { get; set; }
    }
}
