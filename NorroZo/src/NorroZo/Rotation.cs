/*
 * Wraps a native Rotation held in a 36-byte block that each constructor allocates and builds from
 * x, y, z angles, a Vector3d, a quaternion, a float rotation matrix, another native Rotation, or
 * nothing. Every method forwards this.rotation, plus any other rotation or caller-supplied float
 * buffer, to the matching Module1 call. Dispose(bool) frees the block whether or not disposing is
 * true.
 */
using System;

namespace NorroZo
{

public class Rotation : IDisposable
{
	private float[] m_data;

	internal unsafe metaio.Rotation* rotation;

	internal bool isPointer;

	public unsafe Rotation(float x, float y, float z)
	{
		this.isPointer = false;
		metaio.Rotation* native = (metaio.Rotation*)Module1.@new(36u);
		if (native != null)
		{
			try
			{
				// If the native constructor throws, the raw block is deleted before the exception
				// is rethrown; a null allocation skips construction and leaves rotation null.
				native = Module1.Rotation_ctor(native, x, y, z);
			}
			catch
			{
				Module1.delete(native);
				throw;
			}
		}
		this.rotation = native;
	}

	public unsafe Rotation(ref Vector3d eulerAngle)
	{
		this.isPointer = false;
		metaio.Rotation* native = (metaio.Rotation*)Module1.@new(36u);
		if (native != null)
		{
			try
			{
				native = Module1.Rotation_ctor(native, eulerAngle.vector3d);
			}
			catch
			{
				Module1.delete(native);
				throw;
			}
		}
		this.rotation = native;
	}

	public unsafe Rotation(ref Vector4d quaternion)
	{
		this.isPointer = false;
		metaio.Rotation* native = (metaio.Rotation*)Module1.@new(36u);
		if (native != null)
		{
			try
			{
				native = Module1.Rotation_ctor(native, quaternion.vector4d);
			}
			catch
			{
				Module1.delete(native);
				throw;
			}
		}
		this.rotation = native;
	}

	/// <summary>
	/// Native code reads the matrix through this pointer, so it must point at enough floats for the
	/// matrix it expects.
	/// </summary>
	public unsafe Rotation(float* rotationMatrix)
	{
		this.isPointer = false;
		metaio.Rotation* native = (metaio.Rotation*)Module1.@new(36u);
		if (native != null)
		{
			try
			{
				native = Module1.Rotation_ctor(native, rotationMatrix);
			}
			catch
			{
				Module1.delete(native);
				throw;
			}
		}
		this.rotation = native;
	}

	public unsafe Rotation()
	{
		this.isPointer = false;
		metaio.Rotation* native = (metaio.Rotation*)Module1.@new(36u);
		if (native != null)
		{
			try
			{
				native = Module1.Rotation_ctor(native);
			}
			catch
			{
				Module1.delete(native);
				throw;
			}
		}
		this.rotation = native;
	}

	/// <summary>
	/// Used to expose a native Rotation, as in TrackingValues.rotation; the result owns its own
	/// 36-byte block, not the one passed in.
	/// </summary>
	internal unsafe Rotation(metaio.Rotation* rotation)
	{
		this.isPointer = false;
		metaio.Rotation* native = (metaio.Rotation*)Module1.@new(36u);
		if (native != null)
		{
			try
			{
				Module1.Rotation_ctor(native, rotation);
			}
			catch
			{
				Module1.delete(native);
				throw;
			}
		}
		this.rotation = native;
	}

	private void Destroy()
	{
		this.FreeNative();
	}

	private unsafe void FreeNative()
	{
		// Every constructor sets isPointer false, so the block is always passed to delete here and
		// the field is nulled.
		if (!this.isPointer)
		{
			Module1.delete(this.rotation);
			this.rotation = null;
		}
	}

	public unsafe bool isEqual(ref Rotation rotation)
	{
		// rotation must be non-null, because its native pointer is read before the call.
		return Module1.Rotation_isEqual(this.rotation, rotation.rotation);
	}

	public unsafe void setFromRotationMatrix(float* rotationMatrix)
	{
		Module1.Rotation_setFromRotationMatrix(this.rotation, rotationMatrix);
	}

	/// <summary>
	/// Fills the caller's buffer, which must hold as many floats as the native call writes;
	/// getRotationMatrix4x4 below fills a 4x4 layout.
	/// </summary>
	public unsafe void getRotationMatrix(float* rotationMatrix)
	{
		Module1.Rotation_getRotationMatrix(this.rotation, rotationMatrix);
	}

	public unsafe void getRotationMatrix4x4(float* rotationMatrix)
	{
		Module1.Rotation_getRotationMatrix4x4(this.rotation, rotationMatrix);
	}

	public unsafe void setFromModelviewMatrix(float* modelviewMatrix)
	{
		Module1.Rotation_setFromModelviewMatrix(this.rotation, modelviewMatrix);
	}

	public unsafe void setFromQuaternion(ref Vector4d quaternion)
	{
		Module1.Rotation_setFromQuaternion(this.rotation, quaternion.vector4d);
	}

	public unsafe Vector4d getQuaternion()
	{
		// The native quaternion arrives by value, and its four components go into a new Vector4d
		// with its own native block, freed by its Dispose or finalizer.
		metaio.Vector4d quaternion = Module1.Rotation_getQuaternion(this.rotation);
		return new Vector4d(quaternion.x, quaternion.y, quaternion.z, quaternion.w);
	}

	public unsafe void setNoRotation()
	{
		Module1.Rotation_setNoRotation(this.rotation);
	}

	public unsafe float getAngleToRotation(ref Rotation rotation)
	{
		// rotation must be non-null; the angle between the two is computed natively.
		return Module1.Rotation_getAngleToRotation(this.rotation, rotation.rotation);
	}

	[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose(bool disposing)
	{
		// Both branches end in FreeNative, because Destroy only forwards to it.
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
