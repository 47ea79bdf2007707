/*
 * Wraps a native TrackingValues record in a 160-byte block and exposes its fields as properties
 * that read and write the native memory directly. State is mapped member by member between the
 * managed and native ETRACKING_STATE enums. translation, rotation and cosName return new managed
 * objects built from the native fields on each read. Disposing runs the native destructor, frees
 * the block and nulls the pointer.
 */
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
				// If the native constructor throws, the raw block is deleted before rethrowing; a
				// null allocation leaves trackingValues null, which every property dereferences.
				native = Module1.TrackingValues_ctor(native);
			}
			catch
			{
				Module1.delete(native);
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
				Module1.delete(native);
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
		// isPointer is false in both constructors, so the record is always destroyed here; the
		// null check and reset make a second Dispose a no-op.
		if (!this.isPointer)
		{
			if (this.trackingValues != null)
			{
				Module1.TrackingValues_dtor(this.trackingValues);
				Module1.delete(this.trackingValues);
			}
			this.trackingValues = null;
		}
	}

	/// <summary>
	/// Only ETS_FOUND, ETS_TRACKING and ETS_EXTRAPOLATED count as tracking; ETS_LOST or
	/// ETS_INITIALIZED, for example, return false.
	/// </summary>
	public static bool isTrackingState(ETRACKING_STATE state)
	{
		switch (state)
		{
		case ETRACKING_STATE.ETS_FOUND:
		case ETRACKING_STATE.ETS_TRACKING:
		case ETRACKING_STATE.ETS_EXTRAPOLATED:
			return true;
		}
		return false;
	}

	/// <summary>
	/// Asks the native record, unlike the static overload, which looks only at the value passed in.
	/// </summary>
	public unsafe bool isTrackingState()
	{
		return Module1.TrackingValues_isTrackingState(this.trackingValues);
	}

	public unsafe ETRACKING_STATE state
	{
		get
		{
			// Each native member maps to the managed member of the same name; any other native
			// value reads as ETS_UNKNOWN instead of being cast through.
			switch (this.trackingValues->state)
			{
			case metaio.ETRACKING_STATE.ETS_UNKNOWN:
				return ETRACKING_STATE.ETS_UNKNOWN;
			case metaio.ETRACKING_STATE.ETS_NOT_TRACKING:
				return ETRACKING_STATE.ETS_NOT_TRACKING;
			case metaio.ETRACKING_STATE.ETS_TRACKING:
				return ETRACKING_STATE.ETS_TRACKING;
			case metaio.ETRACKING_STATE.ETS_LOST:
				return ETRACKING_STATE.ETS_LOST;
			case metaio.ETRACKING_STATE.ETS_FOUND:
				return ETRACKING_STATE.ETS_FOUND;
			case metaio.ETRACKING_STATE.ETS_EXTRAPOLATED:
				return ETRACKING_STATE.ETS_EXTRAPOLATED;
			case metaio.ETRACKING_STATE.ETS_INITIALIZED:
				return ETRACKING_STATE.ETS_INITIALIZED;
			case metaio.ETRACKING_STATE.ETS_REGISTERED:
				return ETRACKING_STATE.ETS_REGISTERED;
			case metaio.ETRACKING_STATE.ETS_INITIALIZATION_FAILED:
				return ETRACKING_STATE.ETS_INITIALIZATION_FAILED;
			default:
				return ETRACKING_STATE.ETS_UNKNOWN;
			}
		}
		set
		{
			metaio.ETRACKING_STATE nativeState;
			// Mirrors the getter: a managed value outside the named members, such as a cast int,
			// is written as ETS_UNKNOWN.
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
			this.trackingValues->state = nativeState;
		}
	}

	public unsafe Vector3d translation
	{
		get
		{
			// Built from the three components as read at call time; there is no setter.
			return new Vector3d(this.trackingValues->translation.x, this.trackingValues->translation.y, this.trackingValues->translation.z);
		}
	}

	public unsafe Rotation rotation
	{
		get
		{
			// Each read allocates a new Rotation with its own 36-byte block built from the
			// embedded native rotation; the caller must dispose it to free that block.
			return new Rotation(&this.trackingValues->rotation);
		}
		set
		{
			// Writes through Rotation_assign into the embedded rotation; a null value throws when
			// its rotation field is read.
			Module1.Rotation_assign(&this.trackingValues->rotation, value.rotation);
		}
	}

	public unsafe float quality
	{
		get
		{
			return this.trackingValues->quality;
		}
		set
		{
			this.trackingValues->quality = value;
		}
	}

	public unsafe double timeElapsed
	{
		get
		{
			return this.trackingValues->timeElapsed;
		}
		set
		{
			this.trackingValues->timeElapsed = value;
		}
	}

	public unsafe double trackingTimeMs
	{
		get
		{
			return this.trackingValues->trackingTimeMs;
		}
		set
		{
			this.trackingValues->trackingTimeMs = value;
		}
	}

	public unsafe double timestampInSeconds
	{
		get
		{
			return this.trackingValues->timestampInSeconds;
		}
		set
		{
			this.trackingValues->timestampInSeconds = value;
		}
	}

	public unsafe int coordinateSystemID
	{
		get
		{
			return this.trackingValues->coordinateSystemID;
		}
		set
		{
			this.trackingValues->coordinateSystemID = value;
		}
	}

	public unsafe string cosName
	{
		get
		{
			// Converts the native string to a new managed string on each read.
			return Module1.toManagedString(Module1.String_c_str(&this.trackingValues->cosName));
		}
	}

	[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose(bool disposing)
	{
		// Both branches reach FreeNative, because Destroy only forwards to it.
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
