/*
 * Holds a set of device settings as plain read-write properties with no logic. Most are 32-bit
 * unsigned values, but MeasListLastUsedIndex is a signed 16-bit short.
 */
namespace Ixdalin.GLM100C.MTProtocolHandler
{
    public class DeviceSettingsPacket
    {
        public uint SpiritLevelEnable { get; set; }
        public uint DisplayRotationEnable { get; set; }
        public uint SpeakerEnable { get; set; }
        public uint LaserPointerEnableContinuousLaser { get; set; }
        public uint BacklightMode { get; set; }	
        public uint AngleUnit { get; set; }	
        public uint Unit { get; set; }	
        public uint DeviceConfiguration { get; set; }
        /// <summary>
        /// Unlike its uint neighbours, this is signed and can be negative, ranging from -32768 to
        /// 32767.
        /// </summary>
        public short MeasListLastUsedIndex { get; set; }
        public uint UnitOptions { get; set; }
        public uint Reserved { get; set; }
        public DeviceSettingsPacket()
        {
        }
    }
}
