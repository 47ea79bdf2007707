namespace NorroZo
{

/// <summary>
/// INTERNAL ENUM
/// 
/// This code is automatically generated. Do not modify.
/// </summary>
public enum EANIMATION_TYPE
{
    /// <summary>
    /// EAT_ALL is zero, so it is also the default value.
    /// </summary>
    EAT_ALL = 0,
    EAT_MODEL_ONLY = 1,
    EAT_CUSTOM_ONLY = 2,
};

}
