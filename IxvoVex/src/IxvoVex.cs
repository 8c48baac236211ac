/*
 * Declares option enumerations with no behavior. Each member has an explicit integer value,
 * numbered from zero without gaps, so its number holds when it is cast to or from int, even if
 * members are reordered.
 */
namespace IxvoVex {
    public enum enAutoScaleMode {
        Auto = 0,
        Fixed = 1,
    }
    public enum enMapArrow {
        Off = 0,
        Gradient = 1,
    }
    public enum enMapColor {
        Off = 0,
        Jet = 1,
        Hot = 2,
        Cool = 3,
        Gray = 4,
        Custom = 5,
    }
    public enum enMapContour {
        Off = 0,
        Black = 1,
        Jet = 2,
        Hot = 3,
        Cool = 4,
        Gray = 5,
    }
    public enum enMapParameter {
        FieldPotential = 0,
        Latency = 1,
        Count = 2,
        Impedance = 3,
    }
    public enum enMovieCompression {
        Off = 0,
        On = 1,
    }
    /// <summary>
    /// With AVI as the only member, zero, it is also the default value of this type.
    /// </summary>
    public enum enMovieType {
        AVI = 0,
    }
    /// <summary>
    /// Off is zero, so an unset field of this type reads as Off.
    /// </summary>
    public enum enShowTimeStamp {
        Off = 0,
        Microseconds = 1,
        Milliseconds = 2,
        Seconds = 3,
        HoursMinutesSeconds = 4,
        HoursMinutesSecondsMilliseconds = 5,
        HoursMinutesSecondsMicroseconds = 6,
        DateTime = 7,
    }
    public enum enSizeMode {
        Auto = 0,
        UserDefined = 1,
    }
}
