namespace NorroZo
{

/// <summary>
/// INTERNAL ENUM
/// 
/// This code is automatically generated. Do not modify.
/// </summary>
public enum EPLAYBACK_STATUS
{
    /// <summary>
    /// ERROR is zero, so an unset status reads as an error.
    /// </summary>
    EPLAYBACK_STATUS_ERROR = 0,
    EPLAYBACK_STATUS_PLAYING = 1,
    EPLAYBACK_STATUS_PAUSED = 2,
    EPLAYBACK_STATUS_STOPPED = 3,
};

}
