namespace NorroZo
{

/// <summary>
/// INTERNAL ENUM
/// 
/// This code is automatically generated. Do not modify.
/// </summary>
public enum ELOG_LEVEL
{
    /// <summary>
    /// ELL_INFO is zero and the default; WARNING is the higher level.
    /// </summary>
    ELL_INFO = 0,
    ELL_WARNING = 1,
};

}
