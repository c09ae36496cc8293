namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// Class/object to collect the Payload Size
    /// </summary>
    public class PayloadPacket
    {
        /// <summary>
        /// Receive Payload Size
        /// </summary>
        public ushort RXPayloadSize { get; set; }
        /// <summary>
        /// Transmit Payload Size
        /// </summary>
        public ushort TXPayloadSize { get; set; }

        public PayloadPacket()
        {
        }
    }
}
