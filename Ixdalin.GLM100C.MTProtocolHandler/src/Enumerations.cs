/*
 * Defines the integer codes used for status, frame, unit, measurement, configuration, block,
 * upload error and command values. Many enums give several names to one value, so comparing by
 * value treats aliases as equal, and ToString on an aliased value may return any of its names.
 * Casting an integer with no matching name still succeeds and yields an unnamed value.
 */
namespace Ixdalin.GLM100C.MTProtocolHandler
{
    public enum CommStatus : int
    {
        Success              = 0,
        CommunicationTimeout = 1,
        ModeInvalid          = 2,
        ChecksumError        = 3,
        UnknownCommand       = 4,
        InvalidAccessLevel   = 5,
        InvalidDatabytes     = 6,
        Reserved             = 7,
    }

    /// <summary>
    /// Repeats the CommStatus codes 0 to 6, leaving out 7, and adds 8, 16 and 32. These three equal
    /// the DeviceStatus values 1, 2 and 4 multiplied by 8; for example HardwareError is 1 * 8 = 8.
    /// </summary>
    public enum Status :int
    {
        Success = 0,
        PacketOkNoError = Success,
        NoError = Success,
        CommunicationTimeout = 1,
        ModeInvalid = 2,
        ChecksumError = 3,
        UnknownCommand = 4,
        InvalidAccessLevel = 5,
        InvalidDatabytes = 6,
        HardwareError = 8,
        DeviceNotReady = 16,
        HandRaised = 32,
    }

    /// <summary>
    /// The values are out of declaration order: response is 0, others is 1 and request is 3, so no
    /// name has 2.
    /// </summary>
    public enum FrameType : int
    {
        response = 0,
        request = 3,
        others = 1,
    }

    public enum DeviceStatus : int
    {
        HardwareError = 1,
        DeviceNotReady = 2,
        HandRaised = 4,
    }

    /// <summary>
    /// Numbering starts at 2, so default(MetricUnitType) is 0 and matches no member; each later
    /// line only adds aliases.
    /// </summary>
    public enum MetricUnitType : int
    {
        Meter = 2,
        Centimeter = 3,
        Millimeter = 4,
        Yard = 5,
        Feet = 6,
        FeetInchFraction = 7,
        Inch = 8,
        InchFraction = 9,
        TaiFeet = 10,
        METERS = Meter, MetricUnitM = Meter, METRICTYPE_METER = Meter,
        CENTIMETERS = Centimeter, MetricUnitCM = Centimeter, METRICTYPE_CENTIMETER = Centimeter,
        MILLIMETERS = Millimeter, MetricUnitMM = Millimeter, METRICTYPE_MM = Millimeter,
        YARDS = Yard, METRICTYPE_YARD = Yard,
        FEETS = Feet, MetricUnitFt = Feet, METRICTYPE_FT = Feet,
        FEET_INCH = FeetInchFraction, METRICTYPE_FT_FRACTIONAL = FeetInchFraction,
        INCHES = Inch, MetricUnitInch = Inch, METRICTYPE_INCH = Inch,
        FEETINCH_FRACTION = InchFraction, METRICTYPE_FRACTIONAL_INCH = InchFraction,
        TAIFEET = TaiFeet, MetricUnitTaifoot = TaiFeet, METRICTYPE_TAIWAN_FT = TaiFeet,
    }

    /// <summary>
    /// Numbering starts at 16, so a default or zeroed value matches no member.
    /// </summary>
    public enum AngleUnitType : int
    {
        Degree = 16,
        Percentage = 17,
        MillimeterMeter = 18,
        InchFeet = 19,
        DEGREE = Degree, AngleUnitDeg = Degree, AngleUnit_Degree = Degree, ANGLETYPE_DEGREE = Degree,
        /// <summary>
        /// Every name on this line, ANGLETYPE_GON included, equals 17 and cannot be told apart from
        /// Percentage by value.
        /// </summary>
        PERCENT = Percentage, AngleUnit_Percent = Percentage, PercentOrMillimetersPerMeter = Percentage, ANGLETYPE_GON = Percentage,
        AngleUnit_mmoM = MillimeterMeter, ANGLETYPE_MMPERMTR = MillimeterMeter,
        AngleUnit_InchFeet = InchFeet, ANGLETYPE_INCH_PER_FOOT = InchFeet,
    }

    /// <summary>
    /// Members after SingleDistance = 1 count up by one, so Area is 2, Volume is 3 and so on up to
    /// Levelling at 12, while NULL is 0. The members starting at 0x100 run from 256 to 263, outside
    /// the 1 to 12 range.
    /// </summary>
    public enum MeasurementUnitType
    {
        SingleDistance = 1,
        Area,
        Volume,
        Angle,
        Rail,
        MinMaxDistance,
        IndirectHeight,
        IndirectLength,
        DoubleIndirectHeight,
        WallArea,
        Setup,
        Levelling,
        NULL = 0,
        /// <summary>
        /// These aliases reuse the values above, so VOLUME, CUBOID and
        /// MEASUREMENTTYPE_LENGTH_VOLUME all equal 3, and TILT equals 12.
        /// </summary>
        DISTANCE = SingleDistance, AREA = Area, VOLUME = Volume, CUBOID = Volume, ANGLE = Angle, TILT = Levelling,
        HEIGHTINDIRECT = IndirectHeight, MEASUREMENTTYPE_AREA = Area, MEASUREMENTTYPE_LENGTH_AREA = WallArea,
        MEASUREMENTTYPE_LENGTH_VOLUME = Volume,
        // Kinds of other meters; no byte the protocol reads gives them.
        DISTANCEADDTION = 0x100, DISTANCESUBTRACTION, OFFSET, AREATAI, SLOPE, PYTHAGORASAREA, INCH_16TH, FEET_INCH_SIXTH,
    }

    public enum DeviceConfigType
    {
        Metric = 0,
        Imperial = 1
    }

    /// <summary>
    /// Its four values run from 0 to 3, and HEAD, COMMAND, TAIL and EMPTY are aliases of these same
    /// four numbers.
    /// </summary>
    public enum BlockType : int
    {
        FirstBlock = 0,
        MiddleBlock = 1,
        LastBlock = 2,
        Reset = 3,
        HEAD = FirstBlock,
        COMMAND = MiddleBlock,
        TAIL = LastBlock,
        EMPTY = Reset,
    }

    /// <summary>
    /// After NoError = 0 the values are implicit, so they run from ErrorSignature at 1 up to
    /// ErrorBufferRange at 7.
    /// </summary>
    public enum UploadErrorCode : int
    {
        NoError = 0,
        ErrorSignature,
        ErrorTargetAddress,
        ErrorLength,
        ErrorFlashErase,
        ErrorFlashWrite,
        ErrorBlockSequence,
        ErrorBufferRange,
    }

    /// <summary>
    /// Each name spells its value, but the declaration order is not numeric. EightyA is 2058 and
    /// EightyB is 2059, which are 0x80A and 0x80B in hex.
    /// </summary>
    public enum CommandType
    {
        Two = 2,
        Six = 6,
        Zero = 0,
        Four = 4,
        Fifteen = 15,
        Eighty = 80,
        EightOne = 81,
        EightTwo = 82,
        EightyThree = 83,
        EightyFive = 85,
        FiftyEight = 58,
        FiftyNine = 59,
        EightyA = 2058,
        EightyB = 2059
    }
}
