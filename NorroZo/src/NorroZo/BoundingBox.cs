/*
 * Wraps a native bounding-box struct holding a minimum and a maximum corner, and exposes each
 * corner as a managed Vector3d. An instance either allocates and owns its native struct (public
 * constructor) or refers to one supplied by other code (internal constructor). The isPointer flag
 * records which case applies, and only owned structs are freed. Dispose and the finalizer both
 * route into deleteObject, and an explicit Dispose suppresses the finalizer.
 */
using System;

namespace NorroZo
{
    /// <summary>
    /// C# wrapper of BoundingBox
    /// </summary>
    public unsafe class BoundingBox : IDisposable
    {
        #region Fields

        internal metaio.BoundingBox* boundingBox;
        /// <summary>
        /// True when the native struct belongs to someone else; deleteObject then leaves it alone.
        /// </summary>
        internal bool isPointer;

        #endregion

        #region Construction

        public BoundingBox()
        {
            isPointer = false;
            // Storage is obtained first and the native constructor then runs in it. If that
            // constructor throws, the raw block goes back to Module1.delete before the exception
            // propagates. A null allocation leaves the wrapper holding a null pointer.
            metaio.BoundingBox* memory = (metaio.BoundingBox*)NorroZo.Module1.@new(24u);
            try
            {
                this.boundingBox = (memory != null) ? NorroZo.Module1.BoundingBox_ctor(memory) : null;
            }
            catch
            {
                NorroZo.Module1.delete(memory);
                throw;
            }
        }

        internal BoundingBox(metaio.BoundingBox* boundingBox)
        {
            isPointer = false;            
            this.boundingBox = boundingBox;
            // Marks the pointer as borrowed, so neither Dispose nor the finalizer frees it.
            this.isPointer = true;
        }

        private void deleteObject()
        {
            if (!isPointer)
            {
                NorroZo.Module1.delete(boundingBox);
                boundingBox = null;
            }
        }

        ~BoundingBox()
        {
            deleteObject();
        }

        #endregion

        #region Properties


        public Vector3d min
        {
            set
            {
                // Copies the components into the native struct; the passed Vector3d keeps its own
                // storage and is not retained.
                boundingBox->mMin.x = value.x;
                boundingBox->mMin.y = value.y;
                boundingBox->mMin.z = value.z;
            }
            get
            {
                // Returns a fresh, separately owned copy, so changing it does not touch the box;
                // assign it back through the setter to change the corner.
                return new Vector3d(boundingBox->mMin.x, boundingBox->mMin.y, boundingBox->mMin.z);
            }
        }

        public Vector3d max
        {
            set
            {
                boundingBox->mMax.x = value.x;
                boundingBox->mMax.y = value.y;
                boundingBox->mMax.z = value.z;
            }

            get
            {
                return new Vector3d(boundingBox->mMax.x, boundingBox->mMax.y, boundingBox->mMax.z);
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
        /// Dispose bounding box
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization after explicit cleanup keeps the finalizer from running
            // deleteObject a second time.
            GC.SuppressFinalize(this);
        }


        #endregion

    }
}
