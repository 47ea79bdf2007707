/*
 * Wraps a native metaio ImageStruct, allocated and freed through Module1, in a disposable managed
 * class so managed code can read and write an image descriptor. Two public constructors run the
 * native constructor on a freshly allocated block: one describes a caller's pixel buffer, the
 * other builds an empty struct. An internal constructor instead copies a camera frame, including a
 * private copy of its pixel bytes. Almost every property reads or writes a field of the native
 * struct directly, and colorFormat translates between the two ECOLOR_FORMAT enums. Dispose and
 * destruct both end in freeResources, which nulls imageStruct, so no accessor may be used after
 * that.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace NorroZo
{
	using metaio;
	using metaio.common;
	public class ImageStruct : IDisposable
	{
		/// <summary>
		/// Native descriptor owned by this wrapper; every accessor and native call dereferences or
		/// passes it, and freeResources sets it to null.
		/// </summary>
		internal unsafe global::metaio.ImageStruct * imageStruct;
		/// <summary>
		/// When true, freeResources leaves imageStruct alone; each constructor shown sets it to
		/// false, so the wrapper deletes the struct itself.
		/// </summary>
		internal Boolean isPointer;
		/// <summary>
		/// Set only by the copying constructor; otherwise it stays null, and freeResources releases
		/// it with Module1.free, not delete.
		/// </summary>
		internal unsafe Byte * copiedBuffer;
		/// <summary>
		/// Describes the caller's buffer without taking it over: copiedBuffer stays null here, so
		/// disposing this object never frees _buffer.
		/// </summary>
		public  unsafe ImageStruct( Byte *_buffer,
				Int32 _width,
                Int32 _height,           
                ECOLOR_FORMAT _colorFormat,                          
				[MarshalAs(UnmanagedType.U1)] Boolean _originIsUpperLeft,
				Double _timestamp, UInt32 _stride)
		{
			isPointer = false;
			global::metaio.common.ECOLOR_FORMAT tempcolorFormat;
			// Maps each listed member to the same-named metaio.common member; any value outside
			// the listed cases, such as a cast integer with no named member, becomes ECF_UNKNOWN.
			switch (_colorFormat)
			{
			   case ECOLOR_FORMAT.ECF_RGB8:
					tempcolorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_RGB8;
					break;

			   case ECOLOR_FORMAT.ECF_BGR8:
					tempcolorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_BGR8;
					break;

			   case ECOLOR_FORMAT.ECF_RGBA8:
					tempcolorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_RGBA8;
					break;

			   case ECOLOR_FORMAT.ECF_BGRA8:
					tempcolorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_BGRA8;
					break;

			   case ECOLOR_FORMAT.ECF_YUY2:
					tempcolorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_YUY2;
					break;

			   case ECOLOR_FORMAT.ECF_YV12:
					tempcolorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_YV12;
					break;

			   case ECOLOR_FORMAT.ECF_GRAY8:
					tempcolorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_GRAY8;
					break;

			   case ECOLOR_FORMAT.ECF_NV21:
					tempcolorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_NV21;
					break;

			   case ECOLOR_FORMAT.ECF_NV12:
					tempcolorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_NV12;
					break;

			   case ECOLOR_FORMAT.ECF_D16:
					tempcolorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_D16;
					break;

			   case ECOLOR_FORMAT.ECF_UV32:
					tempcolorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_UV32;
					break;

			   case ECOLOR_FORMAT.ECF_FLIR8:
					tempcolorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_FLIR8;
					break;

			   case ECOLOR_FORMAT.ECF_UNKNOWN:
					tempcolorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_UNKNOWN;
					break;

			   default:
					tempcolorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_UNKNOWN;
					break;
			}
	
			unsafe
			{
				global::metaio.ImageStruct* tempimageStruct;
				// Every constructor uses the same 64-byte allocation, which freeResources later
				// hands back to Module1.delete.
				tempimageStruct = (global::metaio.ImageStruct*)Module1.@new(64U);
				// If the allocation returns null or the native constructor throws, imageStruct is
				// still null and the finally block deletes the raw block; on success imageStruct
				// owns it.
				try {
				// The stride is passed on as an int, so a value above Int32.MaxValue arrives
				// negative.
				if (tempimageStruct != null)
					imageStruct = Module1.ImageStruct_ctor(tempimageStruct, _buffer, _width, _height, tempcolorFormat, _originIsUpperLeft, _timestamp, 0, (int)_stride);
				else
					imageStruct = null;
				}
				finally
				{
				if (imageStruct == null)
					Module1.delete(tempimageStruct);
				}
			}
			}

		/// <summary>
		/// Same allocate-then-construct pattern as above, using the native constructor that takes
		/// no arguments.
		/// </summary>
		public unsafe ImageStruct()
		{
			isPointer = false;
            global::metaio.ImageStruct* tempimageStruct;
            tempimageStruct = (global::metaio.ImageStruct*)Module1.@new(64U);
			try {
			if (tempimageStruct != null)
				imageStruct = Module1.ImageStruct_ctor(tempimageStruct);
			else
				imageStruct = null;
			}
			finally
			{
			if (imageStruct == null)
				Module1.delete(tempimageStruct);
			}        
		}

		/// <summary>
		/// Makes a copy that does not depend on the camera frame: a field-by-field struct copy
		/// followed by a separate copy of the pixel bytes.
		/// </summary>
		internal unsafe ImageStruct(global::metaio.ImageStruct* cameraFrame)
		{
			isPointer = false;
			// The plain struct assignment copies every field, including the frame's buffer
			// pointer, without running a native constructor.
			imageStruct = (global::metaio.ImageStruct*)Module1.@new(64U);
			*imageStruct = *cameraFrame;
			// The size is taken from the source frame, so the new block matches the bytes the
			// frame describes.
			UInt32 size = Module1.ImageStruct_getBufferSize(cameraFrame);
			copiedBuffer = (Byte*)Module1.malloc(size);
			// When the frame has no buffer, the block is still allocated and attached below, but
			// its contents are left unfilled.
			if (cameraFrame->buffer != null)
				Buffer.MemoryCopy(cameraFrame->buffer, copiedBuffer, size, size);
			// Points the copy at its own bytes, so it no longer refers to the camera frame's
			// memory.
			imageStruct->buffer = copiedBuffer;
		}

		 /// <summary>
		 /// Forwards to freeResources, the same path that Dispose takes.
		 /// </summary>
		 void destruct()
		{
			freeResources();
		}

		/// <summary>
		/// Releases the struct and the copied bytes with the functions that match their allocation,
		/// new/delete and malloc/free, and sets each pointer to null afterwards.
		/// </summary>
		void freeResources()
		{
            unsafe
            {
                if (!isPointer)
                {
                    Module1.delete(imageStruct);
                    imageStruct = null;
                }

                if (copiedBuffer != null)
                {
                    Module1.free(copiedBuffer);
                    copiedBuffer = null;
                }
            }
		}

		/// <summary>
		/// Asks the native code for the byte size of the described image; the copying constructor
		/// uses the same call to size its buffer.
		/// </summary>
		public unsafe UInt32 getBufferSize()
		{			
            return Module1.ImageStruct_getBufferSize(imageStruct);			
		}

		/// <summary>
		/// Passes quality through unchanged and wraps the native result in a ByteBuffer.
		/// </summary>
		public unsafe ByteBuffer compress(UInt32 quality)
		{			
            return new ByteBuffer(Module1.ImageStruct_compress(imageStruct, quality));			
		}

        /// <summary>
        /// Passes the struct to the native release call; copiedBuffer is not touched here, so
        /// freeResources still frees it.
        /// </summary>
        public unsafe void release()
        {
            Module1.ImageStruct_release(imageStruct);
        }

        /// <summary>
        /// Sets the region through the native call; the roi properties below read and write the
        /// same fields directly.
        /// </summary>
        public unsafe void setRegionOfInterest(Int32 x1,
                                               Int32 y1,
                                               Int32 x2,
                                               Int32 y2)
        {
            Module1.ImageStruct_setRegionOfInterest(imageStruct, x1, y1, x2, y2);
        }
		/// <summary>
		/// For a copied frame the pointer refers to copiedBuffer and stays valid until Dispose.
		/// </summary>
		public unsafe Byte* buffer
		{
			get
			{
                return imageStruct->buffer;
			}
			set
			{}
		}
				
		public Byte[] bufferArray
		{
            set
            {}
		}

		/// <summary>
		/// Writes go straight to the native field; the buffer is not resized to match.
		/// </summary>
		public unsafe Int32 width
		{
            get
            {
                return imageStruct->width;
            }
            set
            {
                imageStruct->width = value;
            }
		}

		public unsafe Int32 height
		{
			get
			{
                return imageStruct->height;
			}
			set
			{
                imageStruct->height = value;
			}
		}

		/// <summary>
		/// The getter is the inverse of the constructor's mapping, and native values outside the
		/// listed cases read back as ECF_UNKNOWN.
		/// </summary>
		public unsafe ECOLOR_FORMAT colorFormat
		{
			get
			{
				switch (imageStruct->colorFormat)
				{
					case global::metaio.common.ECOLOR_FORMAT.ECF_RGB8:
						return ECOLOR_FORMAT.ECF_RGB8;
						
					case global::metaio.common.ECOLOR_FORMAT.ECF_BGR8:
						return ECOLOR_FORMAT.ECF_BGR8;
                        
					case global::metaio.common.ECOLOR_FORMAT.ECF_RGBA8:
						return ECOLOR_FORMAT.ECF_RGBA8;
                        
					case global::metaio.common.ECOLOR_FORMAT.ECF_BGRA8:
						return ECOLOR_FORMAT.ECF_BGRA8;
                        
					case global::metaio.common.ECOLOR_FORMAT.ECF_YUY2:
						return ECOLOR_FORMAT.ECF_YUY2;
                        
					case global::metaio.common.ECOLOR_FORMAT.ECF_YV12:
						return ECOLOR_FORMAT.ECF_YV12;
                        
					case global::metaio.common.ECOLOR_FORMAT.ECF_GRAY8:
						return ECOLOR_FORMAT.ECF_GRAY8;
                        
					case global::metaio.common.ECOLOR_FORMAT.ECF_NV21:
						return ECOLOR_FORMAT.ECF_NV21;
                        
					case global::metaio.common.ECOLOR_FORMAT.ECF_NV12:
						return ECOLOR_FORMAT.ECF_NV12;
                        
					case global::metaio.common.ECOLOR_FORMAT.ECF_D16:
						return ECOLOR_FORMAT.ECF_D16;
                        
					case global::metaio.common.ECOLOR_FORMAT.ECF_UV32:
						return ECOLOR_FORMAT.ECF_UV32;
                        
					case global::metaio.common.ECOLOR_FORMAT.ECF_FLIR8:
						return ECOLOR_FORMAT.ECF_FLIR8;
                        
					case global::metaio.common.ECOLOR_FORMAT.ECF_UNKNOWN:
						return ECOLOR_FORMAT.ECF_UNKNOWN;
                        
					default:
						return ECOLOR_FORMAT.ECF_UNKNOWN;
                        
				}
				
			}

			// Mirrors the constructor's mapping, so an unnamed value is stored as ECF_UNKNOWN.
			set
			{
                switch (value)
				{
					case ECOLOR_FORMAT.ECF_RGB8:
                        imageStruct->colorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_RGB8;
						break;

					case ECOLOR_FORMAT.ECF_BGR8:
                        imageStruct->colorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_BGR8;
						break;

					case ECOLOR_FORMAT.ECF_RGBA8:
                        imageStruct->colorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_RGBA8;
						break;

					case ECOLOR_FORMAT.ECF_BGRA8:
                        imageStruct->colorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_BGRA8;
						break;

					case ECOLOR_FORMAT.ECF_YUY2:
                        imageStruct->colorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_YUY2;
						break;

					case ECOLOR_FORMAT.ECF_YV12:
                        imageStruct->colorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_YV12;
						break;

					case ECOLOR_FORMAT.ECF_GRAY8:
                        imageStruct->colorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_GRAY8;
						break;

					case ECOLOR_FORMAT.ECF_NV21:
                        imageStruct->colorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_NV21;
						break;

					case ECOLOR_FORMAT.ECF_NV12:
                        imageStruct->colorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_NV12;
						break;

					case ECOLOR_FORMAT.ECF_D16:
                        imageStruct->colorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_D16;
						break;

					case ECOLOR_FORMAT.ECF_UV32:
                        imageStruct->colorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_UV32;
						break;

					case ECOLOR_FORMAT.ECF_FLIR8:
                        imageStruct->colorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_FLIR8;
						break;

					case ECOLOR_FORMAT.ECF_UNKNOWN:
                        imageStruct->colorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_UNKNOWN;
						break;

					default:
                        imageStruct->colorFormat = global::metaio.common.ECOLOR_FORMAT.ECF_UNKNOWN;
						break;
				}
			}
		}

		/// <summary>
		/// Marshaled as a one-byte boolean in both directions.
		/// </summary>
		public unsafe Boolean originIsUpperLeft
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return imageStruct->originIsUpperLeft;
			}
			[param:  MarshalAs(UnmanagedType.U1)]
			set
			{
                imageStruct->originIsUpperLeft = value;
			}
		}

		public unsafe Double timestamp
		{
			get
			{
                return imageStruct->timestamp;
			}
			set
			{
                imageStruct->timestamp = value;
			}

		}

		/// <summary>
		/// Plain field access; nothing checks the value against width, height or the other bounds.
		/// </summary>
		public unsafe Int32 roiLeft
		{
            get
            {
                return imageStruct->roiLeft;
            }
            set
            {
                imageStruct->roiLeft = value;
            }
		}

		public unsafe Int32 roiUpper
		{
			get
			{
                return imageStruct->roiUpper;
			}
			set
			{
                imageStruct->roiUpper = value;
			}
		}

		public unsafe Int32 roiRight
		{
			get
			{
                return imageStruct->roiRight;
			}
			set
			{
                imageStruct->roiRight = value;
			}
		}

		public unsafe Int32 roiLower
		{
			get
			{
                return imageStruct->roiLower;
			}
			set
			{
                imageStruct->roiLower = value;
			}
		}

		/// <summary>
		/// Writing this flag does not change the stored bounds.
		/// </summary>
		public unsafe Boolean hasRegionOfInterest
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
                return imageStruct->hasRegionOfInterest;
			}
			[param:  MarshalAs(UnmanagedType.U1)]
			set
			{
                imageStruct->hasRegionOfInterest = value;
			}
		}

		/// <summary>
		/// Stored natively as an int, so reading a negative value wraps: -1 reads back as
		/// 4294967295.
		/// </summary>
		public unsafe UInt32 planePaddingOffset
		{
			get
			{
                return (UInt32)imageStruct->planePaddingOffset;
			}
			set
			{
                imageStruct->planePaddingOffset = (int)value;
			}
		}

		/// <summary>
		/// Built from the native field on each read.
		/// </summary>
		public unsafe IntPtr capturingContext
		{
			get
			{
                return (IntPtr)imageStruct->capturingContext;
			}
			set
			{
                imageStruct->capturingContext =(int)value;
			}
		}

		/// <summary>
		/// Same int storage as planePaddingOffset: a value written above Int32.MaxValue is stored
		/// negative and reads back as the original unsigned number.
		/// </summary>
		public unsafe UInt32 stride
		{
			get
			{
                return (UInt32)imageStruct->stride;
			}
			set
			{
                imageStruct->stride = (int)value;
			}
		}

		/// <summary>
		/// The disposing flag is ignored, so both the Dispose path and any other call free the
		/// native memory the same way.
		/// </summary>
		[HandleProcessCorruptedStateExceptions()]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
		{
			freeResources();
		}

		/// <summary>
		/// Frees the native memory, then tells the garbage collector that no finalization is needed
		/// for this object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	
}
