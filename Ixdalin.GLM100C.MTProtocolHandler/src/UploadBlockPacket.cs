/*
 * Holds one upload block's number and its UploadErrorCode, where 0 means NoError.
 */
namespace Ixdalin.GLM100C.MTProtocolHandler
{
    public class UploadBlockPacket
    {
        public int BlockNumber { get; set; }
        public UploadErrorCode ErrorCode { get; set; }

        public UploadBlockPacket()
        {
        }
    }
}
