// Stand-in for the metaio SDK's native types (the SDK's native library can't be had here).
// Written from what the NorroZo wrapper calls: each struct keeps the size and the field offsets
// the wrapper was written for (a 32-bit build); where a pointer would not fit, it holds a handle.
using System;
using System.Runtime.InteropServices;

public struct HWND__ { }

namespace metaio
{
	public struct Vector2d { public float x, y; }

	public struct Vector2di { public int x, y; }

	public struct Vector3d { public float x, y, z; }

	public struct Vector4d { public float x, y, z, w; }

	/// <summary>A rotation, kept as a unit quaternion.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 36)]
	public struct Rotation { public Vector4d q; }

	public enum ETRACKING_STATE
	{
		ETS_UNKNOWN, ETS_NOT_TRACKING, ETS_TRACKING, ETS_LOST, ETS_FOUND,
		ETS_EXTRAPOLATED, ETS_INITIALIZED, ETS_REGISTERED, ETS_INITIALIZATION_FAILED
	}

	[StructLayout(LayoutKind.Explicit, Size = 160)]
	public struct TrackingValues
	{
		[FieldOffset(0)] public ETRACKING_STATE state;
		[FieldOffset(4)] public Vector3d translation;
		[FieldOffset(16)] public Rotation rotation;
		[FieldOffset(96)] public float quality;
		[FieldOffset(104)] public double timeElapsed;
		[FieldOffset(112)] public double trackingTimeMs;
		[FieldOffset(120)] public double timestampInSeconds;
		[FieldOffset(128)] public int coordinateSystemID;
		[FieldOffset(136)] public stlcompat.String cosName;
	}

	/// <summary>A file path: a handle to the path's text.</summary>
	public struct Path { internal int handle; }

	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct Camera
	{
		public int index;
		public Vector2di resolution;
		public Vector2d fps;
		public int downsample;
		public bool yuvPipeline;
		public int facing;
		public int flip;
		public stlcompat.String friendlyName;
	}

	public struct BoundingBox { public Vector3d mMin, mMax; }

	/// <summary>A byte buffer: a handle to the bytes, and their count.</summary>
	public struct ByteBuffer { internal int handle; public int nSize; }

	[StructLayout(LayoutKind.Explicit, Size = 64)]
	public unsafe struct ImageStruct
	{
		[FieldOffset(0)] public byte* buffer;
		[FieldOffset(8)] public int width;
		[FieldOffset(12)] public int height;
		[FieldOffset(16)] public common.ECOLOR_FORMAT colorFormat;
		[FieldOffset(20)] public bool originIsUpperLeft;
		[FieldOffset(24)] public double timestamp;
		[FieldOffset(32)] public int roiLeft;
		[FieldOffset(36)] public int roiUpper;
		[FieldOffset(40)] public int roiRight;
		[FieldOffset(44)] public int roiLower;
		[FieldOffset(48)] public bool hasRegionOfInterest;
		[FieldOffset(52)] public int planePaddingOffset;
		[FieldOffset(56)] public int capturingContext;
		[FieldOffset(60)] public int stride;
	}

	public struct IGeometry { }
}

namespace metaio.common
{
	public enum ECOLOR_FORMAT
	{
		ECF_RGB8 = 2, ECF_BGR8 = 3, ECF_RGBA8 = 4, ECF_BGRA8 = 5, ECF_YUY2 = 8, ECF_YV12 = 10, ECF_GRAY8 = 11,
		ECF_NV21 = 12, ECF_NV12 = 13, ECF_D16 = 100, ECF_UV32 = 101, ECF_FLIR8 = 200, ECF_UNKNOWN = 999
	}
}

namespace metaio.stlcompat
{
	/// <summary>A NUL-terminated native string.</summary>
	public unsafe struct String
	{
		internal sbyte* str;

		internal static String From(string text)
		{
			return new String { str = (sbyte*)Marshal.StringToHGlobalAnsi(text) };
		}

		internal void free()
		{
			Marshal.FreeHGlobal((IntPtr)str);
			str = null;
		}
	}
}

namespace metaio
{
	public enum ERENDER_SYSTEM { ERENDER_SYSTEM_NULL, ERENDER_SYSTEM_OPENGL, ERENDER_SYSTEM_OPENGL_EXTERNAL, ERENDER_SYSTEM_OPENGL_ES_2_0 }

	public enum ESCREEN_ROTATION { ESCREEN_ROTATION_0, ESCREEN_ROTATION_90, ESCREEN_ROTATION_180, ESCREEN_ROTATION_270 }

	public enum ELOG_LEVEL { ELL_INFO, ELL_WARNING }

	/// <summary>The SDK's callback: what the SDK hands its events to.</summary>
	public unsafe interface IMetaioSDKCallback
	{
		void onSDKReady();
		void onError(int errorCode, metaio.stlcompat.String* errorDescription);
		void onWarning(int warningCode, metaio.stlcompat.String* warningDescription);
		void onNewCameraFrame(metaio.ImageStruct* cameraFrame);
		void onInstantTrackingEvent(bool success, metaio.Path* filePath);
	}
}
