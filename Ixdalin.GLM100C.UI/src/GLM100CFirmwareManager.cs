/*
 * Declares a five-value selection enum with None as its default, and a struct pairing a
 * measurement's float and string forms.
 */
namespace Ixdalin.GLM100C.UI
{
    public enum SelectionOptions
    {
        None,
        Web,
        LocalDir,
        LocalFirmware,
        FireWallFile
    }

    internal struct MeasurementValue
    {
        public float FloatMeasurementValue;
        public string StringMeasurementValue;
    }
}
