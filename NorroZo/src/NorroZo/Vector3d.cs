/*
 * Wraps a native three-component float vector that each instance allocates and always owns. The
 * operators work component by component in managed code and return new wrappers with their own
 * storage. dot, the norms, normalize, setZero and isNull forward to native functions. Ordering and
 * equality are named static methods rather than operator overloads, so == and < keep their default
 * meaning for this class. Dispose and the finalizer both free the native struct through
 * deleteObject.
 */
using System;

namespace NorroZo
{
    /// <summary>
    /// C# wrapper of Vector3d
    /// </summary>
    public unsafe class Vector3d : IDisposable
    {
        #region Fields

        internal metaio.Vector3d* vector3d;

        #endregion

        #region Construction

        public Vector3d(Single x, Single y, Single z)
        {
            metaio.Vector3d* memory = (metaio.Vector3d*)NorroZo.Module1.@new(12u);
            try
            {
                // If the native constructor throws, the block is returned and the exception
                // rethrown; a null allocation leaves vector3d null.
                vector3d = (memory != null) ? NorroZo.Module1.Vector3d_ctor(memory, x, y, z) : null;
            }
            catch
            {
                NorroZo.Module1.delete(memory);
                throw;
            }
        }

        public Vector3d(Single n)
        {
            metaio.Vector3d* memory = (metaio.Vector3d*)NorroZo.Module1.@new(12u);
            try
            {
                vector3d = (memory != null) ? NorroZo.Module1.Vector3d_ctor(memory, n) : null;
            }
            catch
            {
                NorroZo.Module1.delete(memory);
                throw;
            }
        }

        public Vector3d()
        {
            metaio.Vector3d* memory = (metaio.Vector3d*)NorroZo.Module1.@new(12u);
            try
            {
                vector3d = (memory != null) ? NorroZo.Module1.Vector3d_ctor(memory) : null;
            }
            catch
            {
                NorroZo.Module1.delete(memory);
                throw;
            }
        }

        private void deleteObject()
        {
            NorroZo.Module1.delete(vector3d);
            vector3d = null;
        }

        ~Vector3d()
        {
            Dispose(false);
        }

        #endregion

        public void setZero()
        {
            // Works on this instance's own native struct; no new wrapper is created.
            NorroZo.Module1.Vector3d_setZero(vector3d);
        }

        #region Arithmetic operators


        public static Vector3d operator+(Vector3d lhs, Vector3d rhs)
        {
            return new Vector3d( lhs.vector3d->x + rhs.vector3d->x, lhs.vector3d->y + rhs.vector3d->y, lhs.vector3d->z + rhs.vector3d->z );
        }

        public static Vector3d operator-(Vector3d lhs, Vector3d rhs)
        {
            return new Vector3d( lhs.vector3d->x - rhs.vector3d->x, lhs.vector3d->y - rhs.vector3d->y, lhs.vector3d->z - rhs.vector3d->z );
        }

        public static Vector3d operator*(Vector3d lhs, Vector3d rhs)
        {
            // Component-wise, not a dot or cross product: (1, 2, 3) * (4, 5, 6) gives (4, 10, 18).
            return new Vector3d( lhs.vector3d->x * rhs.vector3d->x, lhs.vector3d->y * rhs.vector3d->y, lhs.vector3d->z * rhs.vector3d->z );
        }

        public static Vector3d operator/(Vector3d lhs, Vector3d rhs)
        {
            // Also component-wise; a zero component in rhs yields an infinity or NaN in that
            // position, not an exception.
            return new Vector3d( lhs.vector3d->x / rhs.vector3d->x, lhs.vector3d->y / rhs.vector3d->y, lhs.vector3d->z / rhs.vector3d->z );
        }


        #endregion

        public Single dot(ref Vector3d rhs)
        {
            return NorroZo.Module1.Vector3d_dot(vector3d, rhs.vector3d);
        }

        public Single squaredNorm()
        {
            return NorroZo.Module1.Vector3d_squaredNorm(vector3d);
        }

        public Single norm()
        {
            return NorroZo.Module1.Vector3d_norm(vector3d);
        }

        public Vector3d normalize()
        {
            // The native call receives this instance's own struct. The components read afterwards
            // are then copied into a new wrapper, so the receiver holds whatever the call left
            // there. The returned copy is independent and must be disposed separately.
            NorroZo.Module1.Vector3d_normalize(vector3d);
            return new Vector3d(vector3d->x, vector3d->y, vector3d->z);
        }

        public bool isNull()
        {
            return NorroZo.Module1.Vector3d_isNull(vector3d);
        }

        #region Equality operators

        public static bool op_LessThan(Vector3d lhs, Vector3d rhs)
        {
            // Lexicographic order: x decides unless the values are equal, then y, then z. For
            // example (1, 9, 9) < (2, 0, 0) and (1, 2, 3) < (1, 2, 4).
            if (lhs.vector3d->x != rhs.vector3d->x) return (lhs.vector3d->x < rhs.vector3d->x);
            if (lhs.vector3d->y != rhs.vector3d->y) return (lhs.vector3d->y < rhs.vector3d->y);
            return (lhs.vector3d->z < rhs.vector3d->z);
        }

        public static bool op_Equality(Vector3d lhs, Vector3d rhs)
        {
            // Exact float comparison of all three components; neither argument may be null, since
            // both pointers are read directly.
            return (lhs.vector3d->x == rhs.vector3d->x && lhs.vector3d->y == rhs.vector3d->y && lhs.vector3d->z == rhs.vector3d->z);
        }


        #endregion

        #region Properties

        public Single x
        {
            // Reads and writes native memory directly, with no copy.
            get { return (*vector3d).x; }
            set { (*vector3d).x = value; }
        }

        public Single y
        {
            get { return (*vector3d).y; }
            set { (*vector3d).y = value; }
        }

        public Single z
        {
            get { return (*vector3d).z; }
            set { (*vector3d).z = value; }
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
        /// Dispose vector
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        #endregion

    }
}
