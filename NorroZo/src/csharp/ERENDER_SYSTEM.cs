namespace NorroZo
{

/// <summary>
/// INTERNAL ENUM
/// 
/// This code is automatically generated. Do not modify.
/// </summary>
public enum ERENDER_SYSTEM
{
    /// <summary>
    /// NULL is zero, so an unset field holds ERENDER_SYSTEM_NULL.
    /// </summary>
    ERENDER_SYSTEM_NULL = 0,
    ERENDER_SYSTEM_OPENGL = 1,
    ERENDER_SYSTEM_OPENGL_EXTERNAL = 2,
    ERENDER_SYSTEM_OPENGL_ES_2_0 = 3,
};

}
