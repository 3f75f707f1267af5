/*
 * Pins an object with a pinned GCHandle, so the address exposed by Ptr stays fixed until Dispose
 * frees the handle.
 */
namespace TelriZo.Transmissor.Code {
    using System;
    using System.Runtime.InteropServices;

    public class LP_Pinner : IDisposable {
        GCHandle handle;

        bool disposed;
        IntPtr ptr;

        public LP_Pinner(Object obj) {
            handle = GCHandle.Alloc(obj, GCHandleType.Pinned);
            ptr    = handle.AddrOfPinnedObject();
        }

        ~LP_Pinner() {
            Dispose();
        }

        public void Dispose() {
            if (!disposed) {
                // Makes repeated Dispose calls, including the finalizer's, free the handle only
                // once.
                disposed = true;
                handle.Free();
                ptr = IntPtr.Zero;
            }
        }

        public IntPtr Ptr {
            get { return ptr; }
        }
    }
}
