using System;

namespace NorroZo
{

public class TrackingValues : IDisposable
{
	internal unsafe metaio.TrackingValues* trackingValues;

	internal bool isPointer;

	public unsafe TrackingValues()
	{
		this.isPointer = false;
		metaio.TrackingValues* native = (metaio.TrackingValues*)Module1.@new(160u);
		if (native != null)
		{
			try
			{
				native = Module1.TrackingValues_ctor(native);
			}
			catch
			{
				Module1.delete((void*)native);
				throw;
			}
		}
		this.trackingValues = native;
	}

	internal unsafe TrackingValues(metaio.TrackingValues* trackingValues)
	{
		this.isPointer = false;
		metaio.TrackingValues* native = (metaio.TrackingValues*)Module1.@new(160u);
		if (native != null)
		{
			try
			{
				native = Module1.TrackingValues_ctor(native, trackingValues);
			}
			catch
			{
				Module1.delete((void*)native);
				throw;
			}
		}
		this.trackingValues = native;
	}

	private void Destroy()
	{
		this.FreeNative();
	}

	private unsafe void FreeNative()
	{
		if (!this.isPointer)
		{
			metaio.TrackingValues* native = this.trackingValues;
			if (native != null)
			{
				Module1.TrackingValues_dtor(native);
				Module1.delete((void*)native);
			}
			this.trackingValues = null;
		}
	}

	public static bool isTrackingState(ETRACKING_STATE state)
	{
		bool result;
		switch (state)
		{
		case ETRACKING_STATE.ETS_FOUND:
		case ETRACKING_STATE.ETS_TRACKING:
		case ETRACKING_STATE.ETS_EXTRAPOLATED:
			result = true;
			return result;
		}
		result = false;
		return result;
	}

	public unsafe bool isTrackingState()
	{
		return Module1.TrackingValues_isTrackingState(this.trackingValues);
	}

	public unsafe ETRACKING_STATE state
	{
		get
		{
			switch (*(int*)this.trackingValues)
			{
			case 0:
				return ETRACKING_STATE.ETS_UNKNOWN;
			case 1:
				return ETRACKING_STATE.ETS_NOT_TRACKING;
			case 2:
				return ETRACKING_STATE.ETS_TRACKING;
			case 3:
				return ETRACKING_STATE.ETS_LOST;
			case 4:
				return ETRACKING_STATE.ETS_FOUND;
			case 5:
				return ETRACKING_STATE.ETS_EXTRAPOLATED;
			case 6:
				return ETRACKING_STATE.ETS_INITIALIZED;
			case 7:
				return ETRACKING_STATE.ETS_REGISTERED;
			case 8:
				return ETRACKING_STATE.ETS_INITIALIZATION_FAILED;
			default:
				return ETRACKING_STATE.ETS_UNKNOWN;
			}
		}
		set
		{
			metaio.ETRACKING_STATE nativeState;
			switch (value)
			{
			case ETRACKING_STATE.ETS_UNKNOWN:
				nativeState = metaio.ETRACKING_STATE.ETS_UNKNOWN;
				break;
			case ETRACKING_STATE.ETS_NOT_TRACKING:
				nativeState = metaio.ETRACKING_STATE.ETS_NOT_TRACKING;
				break;
			case ETRACKING_STATE.ETS_TRACKING:
				nativeState = metaio.ETRACKING_STATE.ETS_TRACKING;
				break;
			case ETRACKING_STATE.ETS_LOST:
				nativeState = metaio.ETRACKING_STATE.ETS_LOST;
				break;
			case ETRACKING_STATE.ETS_FOUND:
				nativeState = metaio.ETRACKING_STATE.ETS_FOUND;
				break;
			case ETRACKING_STATE.ETS_EXTRAPOLATED:
				nativeState = metaio.ETRACKING_STATE.ETS_EXTRAPOLATED;
				break;
			case ETRACKING_STATE.ETS_INITIALIZED:
				nativeState = metaio.ETRACKING_STATE.ETS_INITIALIZED;
				break;
			case ETRACKING_STATE.ETS_REGISTERED:
				nativeState = metaio.ETRACKING_STATE.ETS_REGISTERED;
				break;
			case ETRACKING_STATE.ETS_INITIALIZATION_FAILED:
				nativeState = metaio.ETRACKING_STATE.ETS_INITIALIZATION_FAILED;
				break;
			default:
				nativeState = metaio.ETRACKING_STATE.ETS_UNKNOWN;
				break;
			}
			*(int*)this.trackingValues = (int)nativeState;
		}
	}

	public unsafe Vector3d translation
	{
		get
		{
			return new Vector3d(this.trackingValues->translation.x, this.trackingValues->translation.y, this.trackingValues->translation.z);
		}
	}

	public unsafe Rotation rotation
	{
		get
		{
			return new Rotation(&this.trackingValues->rotation);
		}
		set
		{
			Module1.Rotation_assign((metaio.Rotation*)((byte*)this.trackingValues + 16), value.rotation);
		}
	}

	public unsafe float quality
	{
		get
		{
			return *(float*)((byte*)this.trackingValues + 96);
		}
		set
		{
			*(float*)((byte*)this.trackingValues + 96) = value;
		}
	}

	public unsafe double timeElapsed
	{
		get
		{
			return *(double*)((byte*)this.trackingValues + 104);
		}
		set
		{
			*(double*)((byte*)this.trackingValues + 104) = value;
		}
	}

	public unsafe double trackingTimeMs
	{
		get
		{
			return *(double*)((byte*)this.trackingValues + 112);
		}
		set
		{
			*(double*)((byte*)this.trackingValues + 112) = value;
		}
	}

	public unsafe double timestampInSeconds
	{
		get
		{
			return *(double*)((byte*)this.trackingValues + 120);
		}
		set
		{
			*(double*)((byte*)this.trackingValues + 120) = value;
		}
	}

	public unsafe int coordinateSystemID
	{
		get
		{
			return *(int*)((byte*)this.trackingValues + 128);
		}
		set
		{
			*(int*)((byte*)this.trackingValues + 128) = value;
		}
	}

	public unsafe string cosName
	{
		get
		{
			return Module1.toManagedString(Module1.String_c_str(&this.trackingValues->cosName));
		}
	}

	[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			this.Destroy();
			return;
		}
		this.FreeNative();
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}
}
