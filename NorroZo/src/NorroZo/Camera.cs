/*
 * Wraps a native camera description: index, friendlyName, resolution, fps pair, downsample,
 * yuvPipeline, facing and flip. Each managed Camera owns its own native object, created either
 * empty or from an existing native camera. On Dispose or finalization the wrapper frees that
 * object through the native destructor followed by delete. The static properties supply the
 * integer codes used by facing and flip, plus fixed index bases. The other properties read and
 * write native fields directly, except friendlyName, which is read-only and converted to a managed
 * string on each read.
 */
using System;

namespace NorroZo
{
    /// <summary>
    /// C# wrapper of Camera
    /// </summary>
    public unsafe class Camera : IDisposable
    {
        #region Fields

        internal metaio.Camera* camera;

        /// <summary>
        /// Both constructors set this to false, so deleteObject always frees the native camera.
        /// </summary>
        internal bool isPointer;
        #endregion

        #region Construction

        /// <summary>
        /// Constructs a default Camera object
        /// </summary>
        public Camera()
        {
            isPointer = false;
            metaio.Camera* memory = (metaio.Camera*)NorroZo.Module1.@new(44u);
            try
            {
                // If the native constructor throws, the block goes back to Module1.delete and the
                // exception is rethrown; a null allocation leaves camera null.
                camera = (memory != null) ? NorroZo.Module1.Camera_ctor(memory) : null;
            }
            catch
            {
                NorroZo.Module1.delete(memory);
                throw;
            }
        }

        /// <summary>
        /// Constructs an Camera object as a copy of a native Camera
        /// </summary>
        internal Camera(metaio.Camera* camera)
        {
            isPointer = false;
            metaio.Camera* memory = (metaio.Camera*)NorroZo.Module1.@new(44u);
            try
            {
                // Unlike the pointer constructors of BoundingBox or IGeometry, this builds a new
                // native Camera from the given one instead of wrapping it. isPointer therefore
                // stays false, and this wrapper owns and later destroys the new object. The source
                // camera remains its caller's.
                this.camera = (memory != null) ? NorroZo.Module1.Camera_ctor(memory, camera) : null;
            }
            catch
            {
                NorroZo.Module1.delete(memory);
                throw;
            }
        }

        private void deleteObject()
        {
            // The native destructor runs before the memory is returned. The null check, together
            // with the reset below, lets Dispose and the finalizer both call this without freeing
            // twice.
            if (isPointer == false)
            {
                if (camera != null)
                {
                    NorroZo.Module1.Camera_dtor(camera);
                    NorroZo.Module1.delete(camera);
                }
                camera = null;
            }
        }

        /// <summary>
        /// Deallocate SDK Camera object
        /// </summary>
        ~Camera()
        {
            deleteObject();
        }
        #endregion

        #region Functions

        /// <summary>
        /// Validate camera parameters
        /// </summary>
        public bool validateParameters()
        {
            return NorroZo.Module1.Camera_validateParameters(camera);
        }

        /// <summary>
        /// Operator ==
        /// </summary>
        /// <param name="other">Other Camera object</param>
        public bool op_Equality(Camera other)
        {
            // Comparison happens in native code; other must not be null, since its pointer is read
            // directly.
            return NorroZo.Module1.Camera_op_Equality(camera, other.camera);
        }

        /// <summary>
        /// Check whether this camera object is a depth camera
        /// </summary>
        public bool isDepthCamera()
        {
            return NorroZo.Module1.Camera_isDepthCamera(camera);
        }

        #endregion

        #region Static

        static public int FACE_UNDEFINED
        {
            get { return 0; }
        }

        static public int FACE_BACK
        {
            get { return 1; }
        }

        static public int FACE_FRONT
        {
            get { return 2; }
        }

        static public int FLIP_NONE
        {
            get { return 0; }
        }

        static public int FLIP_VERTICAL
        {
            get { return 1; }
        }

        static public int FLIP_HORIZONTAL
        {
            get { return 2; }
        }

        static public int FLIP_BOTH
        {
            // Equals FLIP_VERTICAL | FLIP_HORIZONTAL (1 | 2 = 3).
            get { return 3; }
        }

        static public int BASE_INDEX_OPENNI
        {
            get { return 5000; }
        }

        static public int BASE_INDEX_TANGOPGM
        {
            get { return 6000; }
        }

        static public int BASE_INDEX_OPTRISPI
        {
            get { return 10000; }
        }

            #endregion

        #region Properties

        public int index
        {
            set { camera->index = value; }
            get { return camera->index; }
        }

        public string friendlyName
        {
            // Passes the address of the embedded native friendlyName to String_c_str and converts
            // the result on every read; there is no setter.
            get { return NorroZo.Module1.toManagedString(NorroZo.Module1.String_c_str(&camera->friendlyName)); }
        }

        public Vector2di resolution
        {
            set { camera->resolution.x = value.x; camera->resolution.y = value.y; }
            // Returns a new Vector2di copy, so edits to it are not written back; assign a whole
            // vector to change the resolution.
            get { return new Vector2di(camera->resolution.x, camera->resolution.y); }
        }


        public Vector2d fps
        {
            set { camera->fps.x = value.x; camera->fps.y = value.y; }
            // Same copy rule as resolution: the returned Vector2d is independent of the native
            // fields.
            get { return new Vector2d(camera->fps.x, camera->fps.y); }
        }

        public int downsample
        {
            set { camera->downsample = value; }
            get { return camera->downsample; }
        }

        public bool yuvPipeline
         {
             set { camera->yuvPipeline = value; }
            get { return camera->yuvPipeline; }
        }

        public int facing
        {
            // Stores any int without checking; the FACE_ constants are the defined codes.
            set { camera->facing = value; }
            get { return camera->facing; }
        }

        public int flip
        {
            set { camera->flip = value; }
            // Also unchecked; see the FLIP_ constants for the defined codes.
            get { return camera->flip; }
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
        /// Deallocate SDK Camera object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization prevents a second deleteObject from the finalizer after an
            // explicit Dispose.
            GC.SuppressFinalize(this);
        }


        #endregion

    }
}
