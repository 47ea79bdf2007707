namespace NorroZo
{

using System;
using System.Runtime.InteropServices;

/// <summary>
/// INTERNAL CLASS
/// 
/// This code is automatically generated. Do not modify.
/// </summary>
public partial class IRaltenixSDKWin32 : IDisposable
{
	internal unsafe raltenix.IRaltenixSDKWin32* m_pRaltenixSDK;

	internal unsafe UnmanagedRaltenixSDKCallback* m_pCallback;

	public unsafe IRaltenixSDKWin32(int width,int height,ESCREEN_ROTATION screenRotation,ERENDER_SYSTEM renderSystem,IntPtr windowHandle)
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

	public unsafe IRaltenixSDKWin32()
	{
		
m_pRaltenixSDK = Module1.createRaltenixSDKWin32Headless(); 
		
	}

	private void DestroyInstance()
	{
		ReleaseNativeInstance();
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
