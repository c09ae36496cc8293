namespace Ixdalin.GLM100C.MTProtocolHandler
{
    public class LongRequestPacket : RequestPacket
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LongRequestPacket" /> class.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="requestCommand">The request command.</param>
        /// <param name="data">The packet data.</param>
        /// <param name="checksum">The checksum.</param>
        public LongRequestPacket(byte mode, byte requestCommand, byte[] data, byte checksum)
            :base(mode, requestCommand, checksum)
        {
            Data = data;
        }

        /// <summary>
        /// Gets or sets the packet data.
        /// </summary>
        /// <value>
        /// The packet data.
        /// </value>
        private byte[] Data
        {
           get;set;
        }

        /// <summary>
        /// Gets the request packet in the form of byte array.
        /// </summary>
        /// <value>
        /// The request packet byte array.
        /// </value>
        public override byte[] RequestPacketByteArray
        {
            get
            {
                //Mode(1) + Request Command(1) + Message Length(1)   + Message (Length) + Checksum (1) = 4 + Message Length
                var length = 4;

                byte[] packet = null;
                if (Data != null)
                {
                    length += Data.Length;

                    packet = new byte[length];
                    packet[0] = Mode;
                    packet[1] = RequestCommand;
                    packet[2] = (byte)Data.Length;
                    int pos = 3;
                    foreach (var item in Data)
                    {
                        packet[pos] = item;
                        pos++;
                    }
                    packet[pos] = Checksum;
                }
                else
                {
                    packet = new byte[4];
                    packet[0] = Mode;
                    packet[1] = RequestCommand;
                    packet[2] = 0x00;
                    packet[3] = Checksum;
                }
                return packet;
            }
        }
    }
}
