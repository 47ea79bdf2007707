/*
 * Wraps a native geometry object by pointer and provides the integer anchor and flag codes used
 * with it. Anchors are bit flags made of four edge bits (1, 2, 4, 8) and two centre bits (16, 32).
 * The corner and centre combinations are precomputed as ORs of these bits. Both pointer
 * constructors borrow the native object, and the parameterless one leaves the pointer null.
 * Cleanup deletes only when isPointer is false, and it always clears the field. The class is
 * partial, so other files can add members to it.
 */
using System;

namespace NorroZo
{
    /// <summary>
    /// C# wrapper of IGeometry
    /// </summary>
    public unsafe partial class IGeometry : IDisposable
    {
        #region Fields

        internal metaio.IGeometry* m_geometry;

        /// <summary>
        /// False only for instances made by the parameterless constructor; both pointer
        /// constructors set it true.
        /// </summary>
        internal bool isPointer;
        #endregion


        #region Construction

        public IGeometry(IntPtr geometry)
        {
            isPointer = false;
            // Wraps an untyped handle without taking ownership; the caller remains responsible for
            // the native object's lifetime.
            this.m_geometry = (metaio.IGeometry*)geometry.ToPointer();
            this.isPointer = true;
        }

        /// <summary>
        /// Constructs an empty IGeometry object
        /// </summary>
        public IGeometry()
        {
            // Leaves m_geometry null, so an instance built this way has no native object behind
            // it.
            isPointer = false;
        }

        /// <summary>
        /// Constructs an IGeometry object from a native IGeometry pointer
        /// </summary>
        internal IGeometry(metaio.IGeometry* geometry)
        {
            isPointer = false;
            this.m_geometry = geometry;
            this.isPointer = true;
        }
        #endregion


        #region Properties

        static public int ANCHOR_NONE
        {
            get { return 0; }
        }

        static public int ANCHOR_LEFT
        {
            get { return 1; }
        }

        static public int ANCHOR_RIGHT
        {
            get { return 2; }
        }

        static public int ANCHOR_BOTTOM
        {
            get { return 4; }
        }

        static public int ANCHOR_TOP
        {
            get { return 8; }
        }

        static public int ANCHOR_CENTER_H
        {
            get { return 16; }
        }

        static public int ANCHOR_CENTER_V
        {
            get { return 32; }
        }

        /// <summary>
        /// Use top left corner as anchor
        /// </summary>
        static public int ANCHOR_TL
        {
            // 9 = ANCHOR_TOP (8) | ANCHOR_LEFT (1). The other combined anchors follow the same
            // rule, for example ANCHOR_TC 24 = 8 | 16 and ANCHOR_CC 48 = 16 | 32.
            get { return 9; }
        }

        static public int ANCHOR_TC
        {
            get { return 24; }
        }

        static public int ANCHOR_TR
        {
            get { return 10; }
        }

        static public int ANCHOR_CL
        {
            get { return 33; }
        }

        static public int ANCHOR_CC
        {
            get { return 48; }
        }

        static public int ANCHOR_CR
        {
            get { return 34; }
        }

        static public int ANCHOR_BL
        {
            // 5 = ANCHOR_BOTTOM (4) | ANCHOR_LEFT (1).
            get { return 5; }
        }

        static public int ANCHOR_BC
        {
            get { return 20; }
        }

        static public int ANCHOR_BR
        {
            get { return 6; }
        }

        static public int FLAG_NONE
        {
            // The flags are distinct powers of two and can be ORed together, for example
            // FLAG_IGNORE_ROTATION | FLAG_AUTOSCALE = 9.
            get { return 0; }
        }

        static public int FLAG_IGNORE_ROTATION
        {
            get { return 1; }
        }

        static public int FLAG_IGNORE_ANIMATIONS
        {
            get { return 2; }
        }

        static public int FLAG_MATCH_DISPLAY
        {
            get { return 4; }
        }

        static public int FLAG_AUTOSCALE
        {
            get { return 8; }
        }

        #endregion
  

        #region IDisposable
        private void _DefaultCleanup()
        {
            if (!isPointer)
            {
                NorroZo.Module1.delete(m_geometry);
            }
            // Cleared even for borrowed pointers, so the wrapper stops referring to memory it does
            // not own.
            m_geometry = null;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _DefaultCleanup();
            }
            else
            {
                // Cleanup unmanaged resources
                _DefaultCleanup();
            }
        }

        /// <summary>
        /// Deallocate SDK IGeometry object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~IGeometry()
        {
            // Calls cleanup directly rather than through Dispose(false); both paths end in
            // _DefaultCleanup.
            _DefaultCleanup();
        }

        #endregion

    }
}
