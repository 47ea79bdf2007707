/*
 * Relays native SDK callbacks to managed events. The internal on... methods turn native arguments
 * into EventArgs objects and raise the matching event: strings are read through String_c_str and
 * toManagedString, and frames and paths are wrapped in new ImageStruct and Path objects. A call
 * with no subscribers does nothing beyond building its arguments. The class holds no state besides
 * its event lists, and Dispose(bool) is empty, so disposing releases nothing.
 */
using System;

namespace NorroZo
{

public class IMetaioSDKCallback : IDisposable
{
	public event EventHandler SDKReady;

	public event EventHandler<ErrorEventArgs> Error;

	public event EventHandler<WarningEventArgs> Warning;

	public event EventHandler<FrameEventArgs> NewCameraFrame;

	public event EventHandler<TrackingEventArgs> Tracking;

	public event EventHandler<InstantTrackingEventArgs> InstantTracking;

	internal void onSDKReady()
	{
		// Copying the delegate to a local first means a handler removed between the null check and
		// the call cannot cause a NullReferenceException.
		EventHandler handler = this.SDKReady;
		EventArgs eventArgs = new EventArgs();
		if (handler != null)
		{
			handler(this, eventArgs);
		}
	}

	internal unsafe void onError(int errorCode, metaio.stlcompat.String* errorDescription)
	{
		// Subscribers get the description as a managed string converted from the native C string.
		sbyte* str = Module1.String_c_str(errorDescription);
		ErrorEventArgs errorEventArgs = new ErrorEventArgs();
		errorEventArgs.errorCode = errorCode;
		errorEventArgs.errorDescription = Module1.toManagedString(str);
		EventHandler<ErrorEventArgs> error = this.Error;
		if (error != null)
		{
			error(this, errorEventArgs);
		}
	}

	internal unsafe void onWarning(int warningCode, metaio.stlcompat.String* warningDescription)
	{
		sbyte* str = Module1.String_c_str(warningDescription);
		WarningEventArgs warningEventArgs = new WarningEventArgs();
		warningEventArgs.warningCode = warningCode;
		warningEventArgs.warningDescription = Module1.toManagedString(str);
		EventHandler<WarningEventArgs> warning = this.Warning;
		if (warning != null)
		{
			warning(this, warningEventArgs);
		}
	}

	internal unsafe void onNewCameraFrame(metaio.ImageStruct* cameraFrame)
	{
		EventHandler<FrameEventArgs> newCameraFrame = this.NewCameraFrame;
		FrameEventArgs frameEventArgs = new FrameEventArgs();
		// The frame wrapper is built even when nobody subscribes, because the handler check comes
		// afterwards.
		frameEventArgs.cameraFrame = new ImageStruct(cameraFrame);
		if (newCameraFrame != null)
		{
			newCameraFrame(this, frameEventArgs);
		}
	}

	internal unsafe void onInstantTrackingEvent(bool success, metaio.Path* filePath)
	{
		InstantTrackingEventArgs instantTrackingEventArgs = new InstantTrackingEventArgs();
		instantTrackingEventArgs.success = success;
		// Each event builds a new Path with its own native allocation from filePath.
		instantTrackingEventArgs.path = new Path(filePath);
		EventHandler<InstantTrackingEventArgs> instantTracking = this.InstantTracking;
		if (instantTracking != null)
		{
			instantTracking(this, instantTrackingEventArgs);
		}
	}

	public IMetaioSDKCallback()
	{
	}

	[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose(bool disposing)
	{
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}
}
