/*
 * Wraps a native byte buffer and exposes its size field as length. It either owns the native
 * object it allocated or borrows one handed in through the internal constructor, and isPointer
 * decides whether cleanup touches it. For an owned buffer, cleanup calls release first and only
 * then deletes the struct.
 */
using System;

namespace NorroZo
{
    /// <summary>
    /// C# wrapper of ByteBuffer
    /// </summary>
    public unsafe class ByteBuffer : IDisposable
    {
        #region Fields

        internal metaio.ByteBuffer* byteBuffer;

        /// <summary>
        /// True for borrowed buffers; cleanup then skips both release and delete.
        /// </summary>
        internal bool isPointer;

        #endregion

        #region Construction

        public ByteBuffer()
        {
            isPointer = false;
            metaio.ByteBuffer* memory = (metaio.ByteBuffer*)NorroZo.Module1.@new(8u);
            try
            {
                // A throwing native constructor sends the raw block back to Module1.delete before
                // rethrowing; a null allocation leaves byteBuffer null.
                this.byteBuffer = (memory != null) ? NorroZo.Module1.ByteBuffer_ctor(memory) : null;
            }
            catch
            {
                NorroZo.Module1.delete(memory);
                throw;
            }
        }

        internal ByteBuffer(metaio.ByteBuffer* byteBuffer)
        {
            isPointer = false;
            this.byteBuffer = byteBuffer;
            this.isPointer = true;
        }

        private void deleteObject()
        {
            if (!isPointer)
            {
                // Release must run while byteBuffer still points at live memory; after delete the
                // field is null.
                release();
                NorroZo.Module1.delete(byteBuffer);
                byteBuffer = null;
            }
        }

        ~ByteBuffer()
        {
            deleteObject();
        }
        #endregion


        /// <summary>
        /// Passes the native pointer straight to the native release call; cleanup of an owned
        /// buffer invokes it again.
        /// </summary>
        public void release()
        {
            NorroZo.Module1.ByteBuffer_release(byteBuffer);
        }

        #region Properties

        /// <summary>
        /// Gets or sets the length
        /// </summary>
        public int length
        {
            set
            {
                // Writes only the stored size field; nothing is allocated or trimmed here.
                byteBuffer->nSize = value;
            }
            get
            {
                return byteBuffer->nSize;
            }
        }

        #endregion

        #region IDisposable

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                deleteObject();
            }
            else
            {
                // Cleanup unmanaged resources
                deleteObject();
            }
        }

        /// <summary>
        /// Dispose byte buffer
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        #endregion

    }
}
