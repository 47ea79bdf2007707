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
	internal unsafe raltenix.IRaltenixSDKWin32* m_pRaltenixSDK;

	internal unsafe UnmanagedRaltenixSDKCallback* m_pCallback;

	public unsafe IMetaioSDKWin32(int width,int height,ESCREEN_ROTATION screenRotation,ERENDER_SYSTEM renderSystem,IntPtr windowHandle)
	{
		
raltenix.ERENDER_SYSTEM param3;
raltenix.ESCREEN_ROTATION param2;
HWND__ *param4 = (HWND__*)windowHandle.ToPointer();
switch (screenRotation) {
case ESCREEN_ROTATION.ESCREEN_ROTATION_0 : {
param2 = raltenix.ESCREEN_ROTATION.ESCREEN_ROTATION_0;
break;
}
case ESCREEN_ROTATION.ESCREEN_ROTATION_90 : {
param2 = raltenix.ESCREEN_ROTATION.ESCREEN_ROTATION_90;
break;
}
case ESCREEN_ROTATION.ESCREEN_ROTATION_180 : {
param2 = raltenix.ESCREEN_ROTATION.ESCREEN_ROTATION_180;
break;
}
case ESCREEN_ROTATION.ESCREEN_ROTATION_270 : {
param2 = raltenix.ESCREEN_ROTATION.ESCREEN_ROTATION_270;
break;
}
default : {
param2 = raltenix.ESCREEN_ROTATION.ESCREEN_ROTATION_0;
break;
}
}
switch (renderSystem) {
case ERENDER_SYSTEM.ERENDER_SYSTEM_NULL : {
param3 = raltenix.ERENDER_SYSTEM.ERENDER_SYSTEM_NULL;
break;
}
case ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL : {
param3 = raltenix.ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL;
break;
}
case ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL_EXTERNAL : {
param3 = raltenix.ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL_EXTERNAL;
break;
}
case ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL_ES_2_0 : {
param3 = raltenix.ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL_ES_2_0;
break;
}
default : {
param3 = raltenix.ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL_ES_2_0;
break;
}
}m_pRaltenixSDK = Module1.createRaltenixSDKWin32(width, height, param2, param3, param4); 
		
	}

	public unsafe IMetaioSDKWin32()
	{
		
m_pRaltenixSDK = Module1.createRaltenixSDKWin32Headless(); 
		
	}

	private void DestroyInstance()
	{
		ReleaseNativeInstance();
	}

	private unsafe void ReleaseNativeInstance()
	{
		if (m_pRaltenixSDK != null)
		{
			m_pRaltenixSDK->release();
			Module1.delete(m_pRaltenixSDK);
			m_pRaltenixSDK = null;
		}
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
		raltenix.ESCREEN_ROTATION param2 = Enum.IsDefined(typeof(ESCREEN_ROTATION), screenRotation) ? (raltenix.ESCREEN_ROTATION)screenRotation : raltenix.ESCREEN_ROTATION.ESCREEN_ROTATION_0;
		raltenix.ERENDER_SYSTEM param3 = Enum.IsDefined(typeof(ERENDER_SYSTEM), renderSystem) ? (raltenix.ERENDER_SYSTEM)renderSystem : raltenix.ERENDER_SYSTEM.ERENDER_SYSTEM_OPENGL_ES_2_0;
		m_pRaltenixSDK->initializeRenderer(width, height, param2, param3, (HWND__*)windowHandle.ToPointer());
	}

	/**Hands the SDK's events to the callback*/public unsafe void registerCallback(IMetaioSDKCallback callback)
	{
		releaseCallback();
		m_pCallback = (UnmanagedRaltenixSDKCallback*)Module1.@new((uint)sizeof(UnmanagedRaltenixSDKCallback));
		*m_pCallback = new UnmanagedRaltenixSDKCallback(callback);
		m_pRaltenixSDK->registerCallback(*m_pCallback);
	}

	public unsafe string getVersion()
	{
		return m_pRaltenixSDK->getVersion();
	}

	public unsafe List<Camera> getCameraList()
	{
		List<Camera> cameras = new List<Camera>();
		metaio.Camera[] list = m_pRaltenixSDK->getCameraList();
		fixed (metaio.Camera* param0 = list)
			for (int i = 0; i < list.Length; i++) cameras.Add(new Camera(param0 + i));
		return cameras;
	}

	public unsafe void startCamera(Camera camera)
	{
		m_pRaltenixSDK->startCamera(camera.camera);
	}

	public unsafe void stopCamera()
	{
		m_pRaltenixSDK->stopCamera();
	}

	public unsafe bool setTrackingConfiguration(string trackingConfig, bool readFromFile)
	{
		return m_pRaltenixSDK->setTrackingConfiguration(trackingConfig, readFromFile);
	}

	public unsafe bool setTrackingConfiguration(Path trackingConfigFile)
	{
		return m_pRaltenixSDK->setTrackingConfiguration(trackingConfigFile.path);
	}

	public unsafe void setImage(ImageStruct image, bool undistort)
	{
		m_pRaltenixSDK->setImage(image.imageStruct, undistort);
	}

	public unsafe void requestCameraImage()
	{
		m_pRaltenixSDK->requestCameraImage();
	}

	public unsafe void render()
	{
		m_pRaltenixSDK->render();
	}

	public unsafe List<TrackingValues> getTrackingValues(bool rotate)
	{
		List<TrackingValues> values = new List<TrackingValues>();
		metaio.TrackingValues[] list = m_pRaltenixSDK->getTrackingValues(rotate);
		fixed (metaio.TrackingValues* param0 = list)
			for (int i = 0; i < list.Length; i++) values.Add(new TrackingValues(param0 + i));
		return values;
	}

	/**Writes the 4x4 modelview matrix of a coordinate system*/public unsafe bool getTrackingValues(int coordinateSystemID, float* modelMatrix, bool preMultiply, bool rightHanded)
	{
		return m_pRaltenixSDK->getTrackingValues(coordinateSystemID, modelMatrix, preMultiply, rightHanded);
	}

	public unsafe bool getProjectionMatrix(float* matrix, bool rightHanded, ECAMERA_TYPE cameraType)
	{
		return m_pRaltenixSDK->getProjectionMatrix(matrix, rightHanded, (int)cameraType);
	}

	public unsafe void resizeRenderer(int width, int height)
	{
		m_pRaltenixSDK->resizeRenderer(width, height);
	}

	public unsafe void pause()
	{
		m_pRaltenixSDK->pause();
	}

	public unsafe void resume()
	{
		m_pRaltenixSDK->resume();
	}

	public unsafe void enableBackgroundProcessing()
	{
		m_pRaltenixSDK->enableBackgroundProcessing();
	}

	public unsafe void disableBackgroundProcessing()
	{
		m_pRaltenixSDK->disableBackgroundProcessing();
	}

	public unsafe void sensorCommand(string command, string parameter)
	{
		m_pRaltenixSDK->sensorCommand(command, parameter);
	}

	public unsafe void startInstantTracking(string trackingType, Path outFile, bool preview)
	{
		m_pRaltenixSDK->startInstantTracking(trackingType, outFile.path, preview);
	}

	public unsafe float getCameraFrameRate()
	{
		return m_pRaltenixSDK->getCameraFrameRate();
	}

	public unsafe string getCameraParameters(ECAMERA_TYPE cameraType)
	{
		return m_pRaltenixSDK->getCameraParameters((int)cameraType);
	}

	/**Sets the current log level*/public static void setLogLevel(ELOG_LEVEL level)
	{
		
raltenix.ELOG_LEVEL param0;
switch (level) {
case ELOG_LEVEL.ELL_INFO : {
param0 = raltenix.ELOG_LEVEL.ELL_INFO;
break;
}
case ELOG_LEVEL.ELL_WARNING : {
param0 = raltenix.ELOG_LEVEL.ELL_WARNING;
break;
}
default : {
param0 = raltenix.ELOG_LEVEL.ELL_INFO;
break;
}
}
Module1.setGlobalLogLevel(param0); 
		
	}

	public static void shutdownLibrary()
	{
		
Module1.shutdownLibrary(); 
		
	}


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
		GC.SuppressFinalize(this);
	}
}

}
