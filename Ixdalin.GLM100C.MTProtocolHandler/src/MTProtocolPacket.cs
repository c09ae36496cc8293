/*
 * Holds six integer version parts, a Main, Sub and Bug triple and a matching ProjMain, ProjSub and
 * ProjBug triple, all 0 until set.
 */
namespace Ixdalin.GLM100C.MTProtocolHandler
{
    public class MTProtocolPacket
    {
        public int Main
        {
            get;
            set;

        }
        public int Sub
        {
            get;
            set;
        }
        public int Bug
        {
            get;
            set;
        }
        public int ProjMain
        {
            get;
            set;
        }
        public int ProjSub
        {
            get;
            set;
        }
        public int ProjBug
        {
            get;
            set;
        }
        public MTProtocolPacket()
        {
        }
    }
}
