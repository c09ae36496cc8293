/*
 * Declares an internal class with no members and an empty constructor.
 */
namespace Ixdalin.GLM100C.BTCommunicationHandler.Entities
{
    class DeviceData
    {

        public DeviceData()
        { }
    }
}
