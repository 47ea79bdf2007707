/*
 * Carries an instant tracking success flag and a file path to subscribers.
 */
using System;

namespace NorroZo
{

public class InstantTrackingEventArgs : EventArgs
{
	public bool success;

	public Path path;

	public InstantTrackingEventArgs()
	{
		this.path = null;
	}
}
}
