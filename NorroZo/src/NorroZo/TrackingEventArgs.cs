/*
 * Carries a list of TrackingValues to Tracking subscribers; the list starts null.
 */
using System;
using System.Collections.Generic;

namespace NorroZo
{

public class TrackingEventArgs : EventArgs
{
	public List<TrackingValues> trackingValues;

	public TrackingEventArgs()
	{
		this.trackingValues = null;
	}
}
}
