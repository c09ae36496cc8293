/*
 * Pairs an angle unit with a length unit; both start at 0, a value neither enum names.
 */
namespace Ixdalin.GLM100C.MTProtocolHandler
{
    public class DeviceUnitSettingsPacket
    {
        public AngleUnitType AngleUnit { get; set; }
        public MetricUnitType MetricUnit { get; set; }

        public DeviceUnitSettingsPacket() 
        { 
        }
    }
}
