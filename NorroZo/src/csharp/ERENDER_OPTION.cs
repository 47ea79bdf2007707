namespace NorroZo
{

/// <summary>
/// INTERNAL ENUM
/// 
/// This code is automatically generated. Do not modify.
/// </summary>
public enum ERENDER_OPTION
{
    /// <summary>
    /// Sequential ids starting at one, not combinable flags; zero names no option.
    /// </summary>
    ERENDEROPTION_BACK_FACE_CULLING = 1,
    ERENDEROPTION_FRONT_FACE_CULLING = 2,
    ERENDEROPTION_ZWRITE = 3,
    ERENDEROPTION_ZTEST = 4,
    ERENDEROPTION_COLOR_MASK = 5,
    ERENDEROPTION_DEBUG_DATA = 6,
    ERENDEROPTION_TEXTURE_FILTERING = 7,
};

}
