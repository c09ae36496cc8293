/*
 * Builds a variable-length request, whose overridden RequestPacketByteArray getter lays the bytes
 * out as mode, command, data length, data bytes, checksum. For data {0x0A, 0x0B} the result is six
 * bytes: mode, command, 2, 0x0A, 0x0B, checksum.
 */
namespace Ixdalin.GLM100C.MTProtocolHandler
{
    /// <summary>
    /// Class contains members for Long Request packet structure and can construct Long 
    /// request packet object.
    /// </summary>
    public class LongRequestPacket : RequestPacket
    {
        /// <summary>
        /// Construct object for Long Request Packet.
        /// </summary>
        /// <param name="mode">
        /// Representing the mode byte of request packet.
        /// </param>
        /// <param name="requestCommand">
        /// Representing the Request Command of request packet.
        /// </param>
        /// <param name="data">
        /// Request data.
        /// </param>
        /// <param name="checksum">
        /// Representing the checksum byte of request packet.
        /// </param>
        public LongRequestPacket(byte mode, byte requestCommand, byte[] data, byte checksum)
            : base(mode, requestCommand, checksum)
        {
            // The array reference is kept, not copied, so later changes to the caller's array
            // appear in byte arrays built afterwards.
            Data = data;
        }

        #region Properties

        /// <summary>
        /// Get or Set the Data of request packet.
        /// </summary>
        private byte[] Data { get; set; }

        /// <summary>
        /// Get the Data as byte array of packet request.
        /// </summary>
        public override byte[] RequestPacketByteArray
        {
            get
            {
                byte[] longRequestPacketByteArray;
                if (Data != null)
                {
                    // Four fixed bytes plus the data. A new array is built on each read, so
                    // editing a returned array does not affect the next one.
                    longRequestPacketByteArray = new byte[Data.Length + 4];
                    longRequestPacketByteArray[0] = Mode;
                    longRequestPacketByteArray[1] = RequestCommand;
                    // The cast keeps only the low eight bits, so in the default unchecked context
                    // 300 bytes of data write 44 here while all 300 bytes are still copied.
                    longRequestPacketByteArray[2] = (byte)Data.Length;
                    int byteIndex = 3;

                    foreach (byte dataByte in Data)
                    {
                        longRequestPacketByteArray[byteIndex] = dataByte;
                        byteIndex++;
                    }
                    // After the loop, byteIndex equals Data.Length + 3, the last slot of the
                    // array.
                    longRequestPacketByteArray[byteIndex] = Checksum;
                }
                else
                {
                    // Null data yields the same four bytes as an empty array: mode, command, a
                    // zero length and the checksum.
                    longRequestPacketByteArray = new byte[4];
                    longRequestPacketByteArray[0] = Mode;
                    longRequestPacketByteArray[1] = RequestCommand;
                    longRequestPacketByteArray[2] = 0;
                    longRequestPacketByteArray[3] = Checksum;
                }
                return longRequestPacketByteArray;
            }
        }
        #endregion
    }
}
