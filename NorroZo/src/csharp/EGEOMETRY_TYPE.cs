namespace NorroZo
{

/// <summary>
/// INTERNAL ENUM
/// 
/// This code is automatically generated. Do not modify.
/// </summary>
public enum EGEOMETRY_TYPE
{
    EGEOMETRY_TYPE_3D = 0,
    EGEOMETRY_TYPE_BILLBOARD = 1,
    EGEOMETRY_TYPE_PLANE = 2,
    EGEOMETRY_TYPE_RADAR = 3,
    /// <summary>
    /// UNKNOWN comes last, so values 0 to 3 are the known types.
    /// </summary>
    EGEOMETRY_TYPE_UNKNOWN = 4,
};

}
