/*
 * Carries one record made of a float result, two float components, a measurement type, a metric or
 * imperial configuration and a timestamp. Mode, status and id are kept as strings, which are null
 * until set.
 */
using System;

namespace Ixdalin.GLM100C.MTProtocolHandler
{
    public class ExchangeDataContainerPacket
    {
        public string DevModeRef { get; set; }
        public string DevStatus { get; set; }
        public string UniqueId { get; set; }
        public float Result { get; set; }
        public float Component1 { get; set; }
        public float Component2 { get; set; }
        public MeasurementUnitType MeasurementType { get; set; }
        public DeviceConfigType DeviceConfigType { get; set; }
        public DateTime MeasurementDateTime { get; set; }

        public ExchangeDataContainerPacket()
        {
        }
    }
}
