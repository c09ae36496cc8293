/*
 * Holds the three bytes a request carries, mode, command and checksum, in protected properties
 * that derived packets read when building their bytes. RequestPacketByteArray is a virtual
 * auto-property that the constructor does not set, so on a base instance it stays null until a
 * caller assigns it. LongRequestPacket overrides it to assemble the bytes itself.
 */
namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// Class contains members for Request packet structure and can construct request packet object.
    /// </summary>
    public class RequestPacket
    {
        /// <summary>
        /// Construct object for Request Packet.
        /// </summary>
        /// <param name="mode">
        /// Representing the mode byte of request packet.
        /// </param>
        /// <param name="requestCommand">
        /// Representing the Request Command of request packet.
        /// </param>
        /// <param name="checksum">
        /// Representing the checksum byte of request packet.
        /// </param>
        public RequestPacket(byte mode, byte requestCommand, byte checksum)
        {
            Mode = mode;
            RequestCommand = requestCommand;
            // The checksum is stored as given; nothing here computes it from mode and command or
            // checks it.
            Checksum = checksum;
        }

        #region Properties

        /// <summary>
        /// Get or Set the Mode value of request packet.
        /// </summary>
        protected byte Mode { get; set; }

        /// <summary>
        /// Get or Set the Request Command value of request packet.
        /// </summary>
        protected byte RequestCommand { get; set; }

        /// <summary>
        /// Get or Set the Checksum value of request packet.
        /// </summary>
        protected byte Checksum { get; set; }

        /// <summary>
        /// Get or Set the Packet Request value as byte array of request packet.
        /// </summary>
        public virtual byte[] RequestPacketByteArray { get; set; }

        #endregion
    }
}
