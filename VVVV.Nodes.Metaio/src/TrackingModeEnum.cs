/*
 * Declares two tracking mode names, INSTANT_2D and INSTANT_3D.
 */
using VVVV.PluginInterfaces.V2;

namespace VVVV.Nodes.Metaio
{	
	public enum TrackingModeEnum
	{
	    INSTANT_2D, INSTANT_3D
	}
}
