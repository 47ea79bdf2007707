namespace NorroZo
{

/// <summary>
/// INTERNAL ENUM
/// 
/// This code is automatically generated. Do not modify.
/// </summary>
public enum EINTERPOLATION_TYPE
{
    /// <summary>
    /// The only member; being zero, it is also the default.
    /// </summary>
    EIT_LINEAR = 0,
};

}
