/*
 * Groups a float reading and current angle with the measurement type, configuration, timestamp,
 * temperature and list position. Header, references, charge and errors are kept as strings.
 */
using System;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    public class SyncContainerPacket
    {
        public string ModeHeader2 { get; set; }
        public MeasurementUnitType MeasurementType { get; set; }
        public DeviceConfigType DeviceConfigType { get; set; }
        public string References { get; set; }
        public string StateOfCharge { get; set; }
        public int Temperature { get; set; }
        public float FloatMeasurement { get; set; }
        public float FloatCurrentAngle { get; set; }
        public DateTime MeasurementDateTime { get; set; }
        public string UsabilityErrors { get; set; }
        /// <summary>
        /// Nothing here ties this value to MaxIndex, so an index above MaxIndex is not rejected by
        /// this class.
        /// </summary>
        public int MeasurementListIndex { get; set; }
        public int MaxIndex { get; set; } 

        public SyncContainerPacket()
        {
        }
    }
}
