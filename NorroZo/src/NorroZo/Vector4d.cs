/*
 * Wraps four floats x, y, z, w held in a 16-byte native block. The arithmetic operators work
 * component by component and allocate a new Vector4d for each result, while dot, the norms and the
 * null test are computed natively. The block is freed by Dispose or, if that never runs, by the
 * finalizer through Dispose(false).
 */
using System;

namespace NorroZo
{

public class Vector4d : IDisposable
{
	internal unsafe metaio.Vector4d* vector4d;

	public unsafe Vector4d(float x, float y, float z, float w)
	{
		metaio.Vector4d* native = (metaio.Vector4d*)Module1.@new(16u);
		if (native != null)
		{
			try
			{
				// If the native constructor throws, the raw block is deleted before rethrowing; a
				// null allocation leaves vector4d null.
				native = Module1.Vector4d_ctor(native, x, y, z, w);
			}
			catch
			{
				Module1.delete(native);
				throw;
			}
		}
		this.vector4d = native;
	}

	public unsafe Vector4d(float n)
	{
		metaio.Vector4d* native = (metaio.Vector4d*)Module1.@new(16u);
		if (native != null)
		{
			try
			{
				// All four components get n, so Vector4d(0.5f) holds (0.5, 0.5, 0.5, 0.5).
				native = Module1.Vector4d_ctor(native, n, n, n, n);
			}
			catch
			{
				Module1.delete(native);
				throw;
			}
		}
		this.vector4d = native;
	}

	public unsafe Vector4d()
	{
		metaio.Vector4d* native = (metaio.Vector4d*)Module1.@new(16u);
		if (native != null)
		{
			try
			{
				native = Module1.Vector4d_ctor(native);
			}
			catch
			{
				Module1.delete(native);
				throw;
			}
		}
		this.vector4d = native;
	}

	private unsafe void FreeNative()
	{
		Module1.delete(this.vector4d);
		this.vector4d = null;
	}

	private void Destroy()
	{
		this.FreeNative();
	}

	/// <summary>
	/// Runs only for instances that were not disposed, because Dispose suppresses finalization.
	/// </summary>
	~Vector4d()
	{
		this.Dispose(false);
	}

	public unsafe void setZero()
	{
		Module1.Vector4d_setZero(this.vector4d);
	}

	public static unsafe Vector4d operator +(Vector4d lhs, Vector4d rhs)
	{
		// Each operator returns a new object with its own native block, so the intermediate in a +
		// b - c is freed only by the finalizer.
		return new Vector4d(lhs.vector4d->x + rhs.vector4d->x, lhs.vector4d->y + rhs.vector4d->y, lhs.vector4d->z + rhs.vector4d->z, lhs.vector4d->w + rhs.vector4d->w);
	}

	public static unsafe Vector4d operator -(Vector4d lhs, Vector4d rhs)
	{
		return new Vector4d(lhs.vector4d->x - rhs.vector4d->x, lhs.vector4d->y - rhs.vector4d->y, lhs.vector4d->z - rhs.vector4d->z, lhs.vector4d->w - rhs.vector4d->w);
	}

	public static unsafe Vector4d operator *(Vector4d lhs, Vector4d rhs)
	{
		// This is per-component multiplication, not a dot product: (1, 2, 3, 4) * (2, 2, 2, 2)
		// gives (2, 4, 6, 8); dot gives the scalar product.
		return new Vector4d(lhs.vector4d->x * rhs.vector4d->x, lhs.vector4d->y * rhs.vector4d->y, lhs.vector4d->z * rhs.vector4d->z, lhs.vector4d->w * rhs.vector4d->w);
	}

	public static unsafe Vector4d operator /(Vector4d lhs, Vector4d rhs)
	{
		// Float division by a zero component yields infinity or NaN in that slot instead of
		// throwing.
		return new Vector4d(lhs.vector4d->x / rhs.vector4d->x, lhs.vector4d->y / rhs.vector4d->y, lhs.vector4d->z / rhs.vector4d->z, lhs.vector4d->w / rhs.vector4d->w);
	}

	public unsafe float dot(ref Vector4d rhs)
	{
		return Module1.Vector4d_dot(this.vector4d, rhs.vector4d);
	}

	public unsafe float squaredNorm()
	{
		return Module1.Vector4d_squaredNorm(this.vector4d);
	}

	public unsafe float norm()
	{
		return Module1.Vector4d_norm(this.vector4d);
	}

	public unsafe bool isNull()
	{
		return Module1.Vector4d_isNull(this.vector4d);
	}

	public unsafe float x
	{
		get
		{
			// x is the first float in the block; y, z and w follow at byte offsets 4, 8 and 12.
			return *(float*)this.vector4d;
		}
		set
		{
			*(float*)this.vector4d = value;
		}
	}

	public unsafe float y
	{
		get
		{
			return *(float*)((byte*)this.vector4d + 4);
		}
		set
		{
			*(float*)((byte*)this.vector4d + 4) = value;
		}
	}

	public unsafe float z
	{
		get
		{
			return *(float*)((byte*)this.vector4d + 8);
		}
		set
		{
			*(float*)((byte*)this.vector4d + 8) = value;
		}
	}

	public unsafe float w
	{
		get
		{
			return *(float*)((byte*)this.vector4d + 12);
		}
		set
		{
			*(float*)((byte*)this.vector4d + 12) = value;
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
		// Suppressing finalization keeps the finalizer from freeing the block a second time.
		GC.SuppressFinalize(this);
	}
}
}
