/*
 * Defines two marshalling nodes, each owning one native allocation that is freed on Dispose or
 * finalization. hglobal_string_node copies a managed string into unmanaged memory as UTF-16 and
 * hands its address back through a pointer argument. native_buffer_node releases a byte pointer
 * through Module1.free. Both derive from context_node_base and implement IDisposable, so a
 * marshal_context can hold them in its cleanup list.
 */
using System;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    internal unsafe class native_buffer_node : context_node_base, IDisposable
    {
        private sbyte* _ptr;

        private void free_buffer()
        {
            NorroZo.Module1.free(_ptr);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                NorroZo.Module1.free(_ptr);
            }
            else
            {
                free_buffer();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~native_buffer_node()
        {
            // The finalizer path goes through free_buffer, which calls the same Module1.free as an
            // explicit Dispose.
            Dispose(false);
        }
    }

    internal unsafe class hglobal_string_node : context_node_base, IDisposable
    {
        private IntPtr _ip;

        public hglobal_string_node(char** _to_object, string _from_object)
        {
            // A null string yields a zero pointer, which free_string later skips. The written
            // address stays valid only until this node is disposed or finalized, so the caller
            // must keep the node alive while native code uses it.
            _ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (char*)_ip.ToPointer();
        }

        private void free_string()
        {
            if (_ip != IntPtr.Zero)
            {
                // FreeHGlobal matches the StringToHGlobalUni allocation made in the constructor.
                Marshal.FreeHGlobal(_ip);
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                free_string();
            }
            else
            {
                free_string();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization after an explicit Dispose prevents a second FreeHGlobal on
            // the same pointer.
            GC.SuppressFinalize(this);
        }

        ~hglobal_string_node()
        {
            Dispose(false);
        }
    }
}
