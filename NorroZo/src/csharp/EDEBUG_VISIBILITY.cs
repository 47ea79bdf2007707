namespace NorroZo
{

/// <summary>
/// INTERNAL ENUM
/// 
/// This code is automatically generated. Do not modify.
/// </summary>
public enum EDEBUG_VISIBILITY
{
    EDV_OFF = 0,
    EDV_BBOX = 1,
    EDV_NORMALS = 2,
    EDV_MESH_WIRE_OVERLAY = 8,
    EDV_BBOX_BUFFERS = 32,
    /// <summary>
    /// BBOX_ALL is BBOX|BBOX_BUFFERS (1+32=33); FULL adds NORMALS and MESH_WIRE_OVERLAY (43).
    /// </summary>
    EDV_BBOX_ALL = 33,
    EDV_FULL = 43,
};

}
