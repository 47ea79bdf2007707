/*
 * Carries one camera frame, wrapped as ImageStruct, to NewCameraFrame subscribers.
 */
using System;

namespace NorroZo
{

public class FrameEventArgs : EventArgs
{
	public ImageStruct cameraFrame;

	public FrameEventArgs()
	{
	}
}
}
