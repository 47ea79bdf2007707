namespace NorroZo
{

/// <summary>
/// INTERNAL ENUM
/// 
/// This code is automatically generated. Do not modify.
/// </summary>
public enum ECOLOR_MASK
{
    ECM_NONE = 0,
    ECM_ALPHA = 1,
    ECM_RED = 2,
    ECM_GREEN = 4,
    ECM_BLUE = 8,
    /// <summary>
    /// ECM_RGB is RED|GREEN|BLUE (2+4+8=14); ECM_ALL adds ALPHA (15).
    /// </summary>
    ECM_RGB = 14,
    ECM_ALL = 15,
};

}
