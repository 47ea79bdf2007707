namespace NorroZo
{

/// <summary>
/// INTERNAL ENUM
/// 
/// This code is automatically generated. Do not modify.
/// </summary>
public enum ESCREEN_ROTATION
{
    /// <summary>
    /// Each step is a quarter turn: degrees are value times 90, so 2 means 180.
    /// </summary>
    ESCREEN_ROTATION_0 = 0,
    ESCREEN_ROTATION_90 = 1,
    ESCREEN_ROTATION_180 = 2,
    ESCREEN_ROTATION_270 = 3,
};

}
