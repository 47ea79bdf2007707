/*
 * Provides managed counterparts of a marshalling context: a base class for nodes and a context
 * that keeps a list of nodes and disposes them when it is disposed. Items in _clean_up_list live
 * until the context is disposed, and only items implementing IDisposable are cleaned up.
 */
using System;
using System.Collections.Generic;

namespace msclr.interop
{
    internal class context_node_base
    {
        /// <summary>
        /// Static, so a single value is shared across all nodes; it starts out true.
        /// </summary>
        public static bool _Needs_Context = true;

        public context_node_base()
        {
        }
    }

    internal class marshal_context : IDisposable
    {
        // Nodes that know how to clean up after themselves
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        public marshal_context()
        {
        }

        private void cleanup_nodes()
        {
            // Walks the list in insertion order and silently skips entries that are not
            // IDisposable.
            foreach (object item in _clean_up_list)
            {
                IDisposable node = item as IDisposable;
                if (node != null)
                {
                    node.Dispose();
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Cleanup happens only on an explicit Dispose. The class has no finalizer, so an
            // undisposed context leaves its nodes to their own finalizers.
            if (disposing)
            {
                cleanup_nodes();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public class context_node
        {
            public context_node()
            {
            }
        }

        public class empty_node
        {
            public empty_node()
            {
            }
        }
    }
}
