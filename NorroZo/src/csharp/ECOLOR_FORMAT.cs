namespace NorroZo
{

/// <summary>
/// INTERNAL ENUM
/// 
/// This code is automatically generated. Do not modify.
/// </summary>
public enum ECOLOR_FORMAT
{
    /// <summary>
    /// Values are not contiguous; the numbers between groups are unassigned.
    /// </summary>
    ECF_RGB8 = 2,
    ECF_BGR8 = 3,
    ECF_RGBA8 = 4,
    ECF_BGRA8 = 5,
    ECF_YUY2 = 8,
    ECF_YV12 = 10,
    ECF_GRAY8 = 11,
    ECF_NV21 = 12,
    ECF_NV12 = 13,
    ECF_D16 = 100,
    ECF_UV32 = 101,
    ECF_FLIR8 = 200,
    ECF_UNKNOWN = 999,
};

}
