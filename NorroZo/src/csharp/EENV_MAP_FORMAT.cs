namespace NorroZo
{

/// <summary>
/// INTERNAL ENUM
/// 
/// This code is automatically generated. Do not modify.
/// </summary>
public enum EENV_MAP_FORMAT
{
    /// <summary>
    /// EEMF_CUBESIDES is zero, so an unset field holds it.
    /// </summary>
    EEMF_CUBESIDES = 0,
    EEMF_LATLONG = 1,
};

}
