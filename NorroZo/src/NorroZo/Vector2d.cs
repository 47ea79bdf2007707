/*
 * Defines two small vector wrappers: Vector2d with float components and Vector2di with int
 * components. Each is backed by a native struct that it allocates in its constructor and always
 * owns. Components are read and written straight through the native pointer. Arithmetic runs in
 * managed code, and every result is a new wrapper with its own native storage, while dot, norm,
 * squaredNorm and isNull forward to native functions. Equality compares components exactly after
 * handling null references, and Vector2d adds a lexicographic ordering method.
 */
using System;

namespace NorroZo
{
    /// <summary>
    /// C# wrapper of Vector2d
    /// </summary>
    public unsafe class Vector2d : IDisposable
    {
        #region Fields

        /// <summary>
        /// Owned in every case, with no borrowed mode, so deleteObject always frees it.
        /// </summary>
        internal metaio.Vector2d* vector2d;

        #endregion

        #region Construction

        public Vector2d(Single x, Single y)
        {
            metaio.Vector2d* memory = (metaio.Vector2d*)NorroZo.Module1.@new(8u);
            try
            {
                // If the native constructor throws, the raw block is returned and the exception
                // rethrown; a null allocation leaves vector2d null.
                vector2d = (memory != null) ? NorroZo.Module1.Vector2d_ctor(memory, x, y) : null;
            }
            catch
            {
                NorroZo.Module1.delete(memory);
                throw;
            }
        }

        public Vector2d(Single n)
        {
            metaio.Vector2d* memory = (metaio.Vector2d*)NorroZo.Module1.@new(8u);
            try
            {
                // Builds the native vector from the single value n; native code decides how n
                // fills the components.
                vector2d = (memory != null) ? NorroZo.Module1.Vector2d_ctor(memory, n) : null;
            }
            catch
            {
                NorroZo.Module1.delete(memory);
                throw;
            }
        }

        public Vector2d()
        {
            metaio.Vector2d* memory = (metaio.Vector2d*)NorroZo.Module1.@new(8u);
            try
            {
                vector2d = (memory != null) ? NorroZo.Module1.Vector2d_ctor(memory) : null;
            }
            catch
            {
                NorroZo.Module1.delete(memory);
                throw;
            }
        }

        private void deleteObject()
        {
            // The field is reset after the memory is returned, so later reads see null rather than
            // the freed address.
            NorroZo.Module1.delete(vector2d);
            vector2d = null;
        }

        ~Vector2d()
        {
            // Routes through Dispose(false), which reaches the same deleteObject as an explicit
            // Dispose.
            Dispose(false);
        }

        #endregion

        #region Arithmetic operators

        public static Vector2d operator+(Vector2d lhs, Vector2d rhs)
        {
            // Neither operand is changed; the sum gets new storage, for example (1, 2) + (3, 4)
            // gives a new (4, 6).
            return new Vector2d( lhs.vector2d->x + rhs.vector2d->x, lhs.vector2d->y + rhs.vector2d->y);
        }

        public static Vector2d operator-(Vector2d lhs, Vector2d rhs)
        {
            return new Vector2d( lhs.vector2d->x - rhs.vector2d->x, lhs.vector2d->y - rhs.vector2d->y );
        }

        public static Vector2d operator*(Vector2d lhs, Single rhs)
        {
            // Scales both components, for example (1.5, -2) * 2 gives (3, -4).
            return new Vector2d( lhs.vector2d->x * rhs, lhs.vector2d->y * rhs );
        }

        public static Vector2d operator/(Vector2d lhs, Single rhs)
        {
            // Plain float division, so a zero divisor gives infinities or NaN instead of an
            // exception: (1, 0) / 0 gives (+Infinity, NaN).
            return new Vector2d( lhs.vector2d->x / rhs, lhs.vector2d->y / rhs );
        }


        #endregion

        #region functions

        
        public Single dot(ref Vector2d rhs)
        {
            // rhs is passed by ref, but only its native pointer is read and the variable is never
            // reassigned.
            return NorroZo.Module1.Vector2d_dot(vector2d, rhs.vector2d);
        }

        public Single norm()
        {
            return NorroZo.Module1.Vector2d_norm( vector2d );
        }

        public Single squaredNorm()
        {
            return NorroZo.Module1.Vector2d_squaredNorm( vector2d );
        }

        public bool isNull()
        {
            return NorroZo.Module1.Vector2d_isNull( vector2d );
        }

        #endregion


        #region Equality operators

        public static bool operator==(Vector2d lhs, Vector2d rhs)
        {
            // The reference checks come first, so null operands are never dereferenced: two nulls
            // give true and exactly one null gives false. The casts to object avoid recursing into
            // this operator.
            if ((object)lhs == null || (object)rhs == null) return ((object)lhs == (object)rhs);
            // Exact float comparison, so values that differ only by rounding are unequal.
            return (lhs.vector2d->x == rhs.vector2d->x && lhs.vector2d->y == rhs.vector2d->y);
        }

        public static bool operator!=(Vector2d lhs, Vector2d rhs)
        {
            // Defined through == so that both operators share the null handling.
            return !(lhs == rhs);
        }

        /// <summary>
        /// This is a named method, not an operator overload, so the &lt; symbol is not available.
        /// It orders by x and falls back to y on a tie: (1, 5) comes before (2, 0), and (1, 2)
        /// before (1, 3). Neither argument may be null.
        /// </summary>
        public static bool op_LessThan(Vector2d lhs, Vector2d rhs)
        {
            return (lhs.vector2d->x < rhs.vector2d->x || (lhs.vector2d->x == rhs.vector2d->x && lhs.vector2d->y < rhs.vector2d->y));
        }


        #endregion


        #region Properties

        public Single x
        {
            // Reads and writes go directly to native memory and take effect immediately, with no
            // copy.
            get { return (*vector2d).x; }
            set { (*vector2d).x = value; }
        }

        public Single y
        {
            get { return (*vector2d).y; }
            set { (*vector2d).y = value; }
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

    /// <summary>
    /// C# wrapper of Vector2di
    /// </summary>
    public unsafe class Vector2di : IDisposable
    {
        #region Fields
        /// <summary>
        /// Owned and freed exactly like Vector2d's pointer.
        /// </summary>
        internal metaio.Vector2di* vector2di;
        #endregion

        #region Construction

        public Vector2di(int x, int y)
        {
            metaio.Vector2di* memory = (metaio.Vector2di*)NorroZo.Module1.@new(8u);
            try
            {
                vector2di = (memory != null) ? NorroZo.Module1.Vector2di_ctor(memory, x, y) : null;
            }
            catch
            {
                NorroZo.Module1.delete(memory);
                throw;
            }
        }

        public Vector2di(int n)
        {
            metaio.Vector2di* memory = (metaio.Vector2di*)NorroZo.Module1.@new(8u);
            try
            {
                vector2di = (memory != null) ? NorroZo.Module1.Vector2di_ctor(memory, n) : null;
            }
            catch
            {
                NorroZo.Module1.delete(memory);
                throw;
            }
        }

        public Vector2di()
        {
            metaio.Vector2di* memory = (metaio.Vector2di*)NorroZo.Module1.@new(8u);
            try
            {
                vector2di = (memory != null) ? NorroZo.Module1.Vector2di_ctor(memory) : null;
            }
            catch
            {
                NorroZo.Module1.delete(memory);
                throw;
            }
        }

        private void deleteObject()
        {
            NorroZo.Module1.delete(vector2di);
            vector2di = null;
        }

        ~Vector2di()
        {
            Dispose(false);
        }

        #endregion
        
        #region functions

        public bool isNull()
        {
            return NorroZo.Module1.Vector2di_isNull( vector2di );
        }

        #endregion
        
        #region Equality operators

        public static bool operator==(Vector2di lhs, Vector2di rhs)
        {
            if ((object)lhs == null || (object)rhs == null) return ((object)lhs == (object)rhs);
            // Same null handling as Vector2d; the component test is an exact integer comparison.
            return (lhs.vector2di->x == rhs.vector2di->x && lhs.vector2di->y == rhs.vector2di->y);
        }

        public static bool operator!=(Vector2di lhs, Vector2di rhs)
        {
            return !(lhs == rhs);
        }

        #endregion


        #region Properties

        public int x
        {
            get { return (*vector2di).x; }
            set { (*vector2di).x = value; }
        }

        public int y
        {
            get { return (*vector2di).y; }
            set { (*vector2di).y = value; }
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
