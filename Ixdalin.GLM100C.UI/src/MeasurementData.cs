/*
 * Holds one measurement row: its position and serial indexes, the value as text and as float, its
 * unit, date and time.
 */
using System;

namespace Ixdalin.GLM100C.UI
{
    public class MeasurementData
    {
        public int ColIndex { get; set; }
        public int SerialNumIndex { get; set; }
        public string ColMeasurementData { get; set; }
        public float ColFloatMeasurementData { get; set; }
        public string ColMeasurementUnitType { get; set; }
        public DateTime ColDate { get; set; }
        public DateTime ColTime { get; set; }
    }
}
