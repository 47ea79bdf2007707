/*
 * Wraps a native SDK instance held as a raw pointer. The constructors create it through Module1
 * factories, either with a window or headless, and most public methods forward straight to it.
 * Managed enums are mapped to native ones, and undefined values fall back to fixed defaults.
 * Arrays returned by native code are wrapped element by element into managed lists. Dispose
 * releases the instance and the unmanaged callback wrapper and sets both pointers to null, so
 * instance methods need a live instance created beforehand and not yet disposed.
 */
namespace NorroZo
{

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// INTERNAL CLASS
/// 
/// This code is automatically generated. Do not modify.
/// </summary>
public partial class IMetaioSDKWin32 : IDisposable
{
	/// <summary>
	/// The native instance this object owns. It is set by a constructor and released and nulled in
	/// ReleaseNativeInstance.
	/// </summary>
	internal unsafe metaio.IMetaioSDKWin32* m_pMetaioSDK;

	/// <summary>
	/// The unmanaged callback wrapper, allocated in registerCallback and freed in releaseCallback.
	/// </summary>
	internal unsafe UnmanagedMetaioSDKCallback* m_pCallback;

	public unsafe IMetaioSDKWin32(int width,int height,ESCREEN_ROTATION screenRotation,ERENDER_SYSTEM renderSystem,IntPtr windowHandle)
	{
		
metaio.ERENDER_SYSTEM nativeRenderSystem;
metaio.ESCREEN_ROTATION nativeScreenRotation;
HWND__ *nativeWindow = (HWND__*)windowHandle.ToPointer();
// Undefined rotation values map to 0 degrees; for example, (ESCREEN_ROTATION)7 becomes
// ESCREEN_ROTATION_0.
switch (screenRotation) {
case ESCREEN_ROTATION.ESCREEN_ROTATION_0 : {
nativeScreenRotation = metaio.ESCREEN_ROTATION.ESCREEN_ROTATION_0;
break;
}
case ESCREEN_ROTATION.ESCREEN_ROTATION_90 : {
nativeScreenRotation = metaio.ESCREEN_ROTATION.ESCREEN_ROTATION_90;
break;
}
case ESCREEN_ROTATION.ESCREEN_ROTATION_180 : {
nativeScreenRotation = metaio.ESCREEN_ROTATION.ESCREEN_ROTATION_180;
break;
}
case ESCREEN_ROTATION.ESCREEN_ROTATION_270 : {
nativeScreenRotation = metaio.ESCREEN_ROTATION.ESCREEN_ROTATION_270;
break;
}
default : {
nativeScreenRotation = metaio.ESCREEN_ROTATION.ESCREEN_ROTATION_0;
break;
}
}
switch (renderSystem) {
case ERENDER_SYSTEM.ERENDER_SYSTEM_NULL : {
nativeRenderSystem = metaio.ERENDER_SYSTEM.ERENDER_SYSTEM_NULL;
break;
}
case ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL : {
nativeRenderSystem = metaio.ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL;
break;
}
case ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL_EXTERNAL : {
nativeRenderSystem = metaio.ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL_EXTERNAL;
break;
}
case ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL_ES_2_0 : {
nativeRenderSystem = metaio.ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL_ES_2_0;
break;
}
// Undefined render systems map to OPENGL_ES_2_0, not to NULL.
default : {
nativeRenderSystem = metaio.ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL_ES_2_0;
break;
}
}m_pMetaioSDK = Module1.createMetaioSDKWin32(width, height, nativeScreenRotation, nativeRenderSystem, nativeWindow); 
		
	}

	public unsafe IMetaioSDKWin32()
	{
		
m_pMetaioSDK = Module1.createMetaioSDKWin32Headless(); 
		
	}

	private void DestroyInstance()
	{
		ReleaseNativeInstance();
	}

	private unsafe void ReleaseNativeInstance()
	{
		// The null check and the reset afterward make repeated release calls harmless for the
		// native instance.
		if (m_pMetaioSDK != null)
		{
			m_pMetaioSDK->release();
			Module1.delete(m_pMetaioSDK);
			m_pMetaioSDK = null;
		}
		// Runs even when the instance pointer is already null, so a registered callback is still
		// freed.
		releaseCallback();
	}

	private unsafe void releaseCallback()
	{
		if (m_pCallback != null)
		{
			m_pCallback->release();
			Module1.delete(m_pCallback);
			m_pCallback = null;
		}
	}

	public unsafe void initializeRenderer(int width, int height, ESCREEN_ROTATION screenRotation, ERENDER_SYSTEM renderSystem, IntPtr windowHandle)
	{
		// Casting converts by numeric value, so the native values are assumed to match the managed
		// ones. The fallbacks are the same as in the windowed constructor.
		metaio.ESCREEN_ROTATION nativeScreenRotation = Enum.IsDefined(typeof(ESCREEN_ROTATION), screenRotation) ? (metaio.ESCREEN_ROTATION)screenRotation : metaio.ESCREEN_ROTATION.ESCREEN_ROTATION_0;
		metaio.ERENDER_SYSTEM nativeRenderSystem = Enum.IsDefined(typeof(ERENDER_SYSTEM), renderSystem) ? (metaio.ERENDER_SYSTEM)renderSystem : metaio.ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL_ES_2_0;
		m_pMetaioSDK->initializeRenderer(width, height, nativeScreenRotation, nativeRenderSystem, (HWND__*)windowHandle.ToPointer());
	}

	/**Hands the SDK's events to the callback*/public unsafe void registerCallback(IMetaioSDKCallback callback)
	{
		// Frees any earlier wrapper first, so registering again replaces the old callback instead
		// of leaking it.
		releaseCallback();
		// Allocates raw memory the size of the struct, then constructs the wrapper into it on the
		// next line.
		m_pCallback = (UnmanagedMetaioSDKCallback*)Module1.@new((uint)sizeof(UnmanagedMetaioSDKCallback));
		*m_pCallback = new UnmanagedMetaioSDKCallback(callback);
		// Hands the native instance the wrapper stored at m_pCallback, which stays allocated until
		// releaseCallback.
		m_pMetaioSDK->registerCallback(*m_pCallback);
	}

	public unsafe string getVersion()
	{
		return m_pMetaioSDK->getVersion();
	}

	public unsafe List<Camera> getCameraList()
	{
		List<Camera> cameras = new List<Camera>();
		metaio.Camera[] list = m_pMetaioSDK->getCameraList();
		// Pins the array so each element pointer passed to a Camera stays fixed while the list is
		// built.
		fixed (metaio.Camera* native = list)
			for (int i = 0; i < list.Length; i++) cameras.Add(new Camera(native + i));
		return cameras;
	}

	public unsafe void startCamera(Camera camera)
	{
		m_pMetaioSDK->startCamera(camera.camera);
	}

	public unsafe void stopCamera()
	{
		m_pMetaioSDK->stopCamera();
	}

	public unsafe bool setTrackingConfiguration(string trackingConfig, bool readFromFile)
	{
		return m_pMetaioSDK->setTrackingConfiguration(trackingConfig, readFromFile);
	}

	public unsafe bool setTrackingConfiguration(Path trackingConfigFile)
	{
		return m_pMetaioSDK->setTrackingConfiguration(trackingConfigFile.path);
	}

	public unsafe void setImage(ImageStruct image, bool undistort)
	{
		m_pMetaioSDK->setImage(image.imageStruct, undistort);
	}

	public unsafe void requestCameraImage()
	{
		m_pMetaioSDK->requestCameraImage();
	}

	public unsafe void render()
	{
		m_pMetaioSDK->render();
	}

	public unsafe List<TrackingValues> getTrackingValues(bool rotate)
	{
		List<TrackingValues> values = new List<TrackingValues>();
		metaio.TrackingValues[] list = m_pMetaioSDK->getTrackingValues(rotate);
		// Pins the array so each element pointer passed to a TrackingValues stays fixed while the
		// list is built.
		fixed (metaio.TrackingValues* native = list)
			for (int i = 0; i < list.Length; i++) values.Add(new TrackingValues(native + i));
		return values;
	}

	/**Writes the 4x4 modelview matrix of a coordinate system*/public unsafe bool getTrackingValues(int coordinateSystemID, float* modelMatrix, bool preMultiply, bool rightHanded)
	{
		return m_pMetaioSDK->getTrackingValues(coordinateSystemID, modelMatrix, preMultiply, rightHanded);
	}

	public unsafe bool getProjectionMatrix(float* matrix, bool rightHanded, ECAMERA_TYPE cameraType)
	{
		// The camera type is passed as its int value; for example, ECT_ALL becomes 255.
		return m_pMetaioSDK->getProjectionMatrix(matrix, rightHanded, (int)cameraType);
	}

	public unsafe void resizeRenderer(int width, int height)
	{
		m_pMetaioSDK->resizeRenderer(width, height);
	}

	public unsafe void pause()
	{
		m_pMetaioSDK->pause();
	}

	public unsafe void resume()
	{
		m_pMetaioSDK->resume();
	}

	public unsafe void enableBackgroundProcessing()
	{
		m_pMetaioSDK->enableBackgroundProcessing();
	}

	public unsafe void disableBackgroundProcessing()
	{
		m_pMetaioSDK->disableBackgroundProcessing();
	}

	public unsafe void sensorCommand(string command, string parameter)
	{
		m_pMetaioSDK->sensorCommand(command, parameter);
	}

	public unsafe void startInstantTracking(string trackingType, Path outFile, bool preview)
	{
		m_pMetaioSDK->startInstantTracking(trackingType, outFile.path, preview);
	}

	public unsafe float getCameraFrameRate()
	{
		return m_pMetaioSDK->getCameraFrameRate();
	}

	public unsafe string getCameraParameters(ECAMERA_TYPE cameraType)
	{
		return m_pMetaioSDK->getCameraParameters((int)cameraType);
	}

	/**Sets the current log level*/public static void setLogLevel(ELOG_LEVEL level)
	{
		
metaio.ELOG_LEVEL nativeLevel;
switch (level) {
case ELOG_LEVEL.ELL_INFO : {
nativeLevel = metaio.ELOG_LEVEL.ELL_INFO;
break;
}
case ELOG_LEVEL.ELL_WARNING : {
nativeLevel = metaio.ELOG_LEVEL.ELL_WARNING;
break;
}
// Undefined levels map to ELL_INFO.
default : {
nativeLevel = metaio.ELOG_LEVEL.ELL_INFO;
break;
}
}
// Static and global, so it needs no instance.
Module1.setGlobalLogLevel(nativeLevel); 
		
	}

	public static void shutdownLibrary()
	{
		
Module1.shutdownLibrary(); 
		
	}


	/// <summary>
	/// Both branches call DestroyInstance, so the native memory is released on either path.
	/// </summary>
	[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions] protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			DestroyInstance();
		}
		else
		{
			DestroyInstance();
		}
	}

	public void Dispose()
	{
		this.Dispose(true);
		// The native resources are already released at this point, so finalization is suppressed.
		GC.SuppressFinalize(this);
	}
}

}
