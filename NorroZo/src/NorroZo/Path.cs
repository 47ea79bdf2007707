/*
 * Wraps a native Path allocated with Module1.@new and built by Path_ctor, either empty or from
 * another native Path. Disposing runs the native destructor, frees the memory and nulls the
 * pointer, so a second Dispose does nothing.
 */
using System;

namespace NorroZo
{

public class Path : IDisposable
{
	internal unsafe metaio.Path* path;

	internal bool isPointer;

	public unsafe Path()
	{
		this.isPointer = false;
		// If Path_ctor throws, the raw block is deleted before rethrowing; a null allocation skips
		// construction and leaves path null.
		metaio.Path* native = (metaio.Path*)Module1.@new(4u);
		if (native != null)
		{
			try
			{
				native = Module1.Path_ctor(native);
			}
			catch
			{
				Module1.delete(native);
				throw;
			}
		}
		this.path = native;
	}

	internal unsafe Path(metaio.Path* other)
	{
		this.isPointer = false;
		metaio.Path* native = (metaio.Path*)Module1.@new(4u);
		if (native != null)
		{
			try
			{
				native = Module1.Path_ctor(native, other);
			}
			catch
			{
				Module1.delete(native);
				throw;
			}
		}
		this.path = native;
	}

	private void Destroy()
	{
		this.FreeNative();
	}

	private unsafe void FreeNative()
	{
		// isPointer is false in every constructor here, so the native object is always released.
		if (!this.isPointer)
		{
			if (this.path != null)
			{
				Module1.Path_dtor(this.path);
				Module1.delete(this.path);
			}
			this.path = null;
		}
	}

	public unsafe bool empty()
	{
		return Module1.Path_empty(this.path);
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
