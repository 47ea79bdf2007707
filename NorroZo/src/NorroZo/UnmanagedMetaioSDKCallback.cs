/*
 * Forwards each SDK event to a managed IMetaioSDKCallback, which the struct reaches only through a
 * GCHandle kept as an IntPtr, so the struct itself holds no managed reference. The constructor
 * allocates the handle. Every event method resolves it again through the callback property and
 * passes its arguments on unchanged. Once release has freed the handle, no event method may be
 * called.
 */
using System;
using System.Runtime.InteropServices;

namespace NorroZo
{
    /// <summary>
    /// The SDK's callback on the native side: holds the managed IMetaioSDKCallback and hands it the SDK's events
    /// </summary>
    internal unsafe struct UnmanagedMetaioSDKCallback : metaio.IMetaioSDKCallback
    {
        private IntPtr m_callback;

        internal UnmanagedMetaioSDKCallback(IMetaioSDKCallback callback)
        {
            m_callback = GCHandle.ToIntPtr(GCHandle.Alloc(callback));
        }

        private IMetaioSDKCallback callback
        {
            get { return (IMetaioSDKCallback)GCHandle.FromIntPtr(m_callback).Target; }
        }

        public void onSDKReady()
        {
            callback.onSDKReady();
        }

        public void onError(int errorCode, metaio.stlcompat.String* errorDescription)
        {
            callback.onError(errorCode, errorDescription);
        }

        public void onWarning(int warningCode, metaio.stlcompat.String* warningDescription)
        {
            callback.onWarning(warningCode, warningDescription);
        }

        public void onNewCameraFrame(metaio.ImageStruct* cameraFrame)
        {
            callback.onNewCameraFrame(cameraFrame);
        }

        public void onInstantTrackingEvent(bool success, metaio.Path* filePath)
        {
            callback.onInstantTrackingEvent(success, filePath);
        }

        /// <summary>
        /// Frees the handle for every copy of this struct, since each copy holds the same IntPtr,
        /// so call it once only.
        /// </summary>
        internal void release()
        {
            GCHandle.FromIntPtr(m_callback).Free();
        }
    }
}
