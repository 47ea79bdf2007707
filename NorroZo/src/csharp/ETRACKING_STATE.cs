/*
 * Tracking states as plain integers, from 0 for unknown through 8 for a failed initialization.
 */
namespace NorroZo
{

/// <summary>
/// INTERNAL ENUM
/// </summary>
public enum ETRACKING_STATE
{
    ETS_UNKNOWN = 0,
    ETS_NOT_TRACKING = 1,
    ETS_TRACKING = 2,
    ETS_LOST = 3,
    ETS_FOUND = 4,
    ETS_EXTRAPOLATED = 5,
    ETS_INITIALIZED = 6,
    ETS_REGISTERED = 7,
    ETS_INITIALIZATION_FAILED = 8,
};

}
