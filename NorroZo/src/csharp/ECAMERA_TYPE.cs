namespace NorroZo
{

/// <summary>
/// INTERNAL ENUM
/// 
/// This code is automatically generated. Do not modify.
/// </summary>
public enum ECAMERA_TYPE
{
    /// <summary>
    /// Single-bit values that can be combined; ECT_ALL sets the low eight bits.
    /// </summary>
    ECT_TRACKING = 1,
    ECT_RENDERING_MONO = 2,
    ECT_RENDERING_STEREO_LEFT = 4,
    ECT_RENDERING_STEREO_RIGHT = 8,
    ECT_ALL = 255,
};

}
