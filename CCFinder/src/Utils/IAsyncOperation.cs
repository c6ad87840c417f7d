/*
 * Declares the Windows shell IAsyncOperation COM interface, so that managed code can cast a COM
 * data object to it and drive an asynchronous drag-and-drop transfer.
 */
using System;
using System.Runtime.InteropServices;
namespace CCFinder.Utils
{
    /// <summary>
    /// Methods must stay in native vtable order, or calls reach the wrong slot; the int flags are
    /// Win32 BOOL values.
    /// </summary>
    [ComImport, Guid("3D8B0590-F691-11d2-8EA9-006097DF5BD4"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAsyncOperation
    {
        void SetAsyncMode([In] int fDoOpAsync);
        void GetAsyncMode(out int pfIsOpAsync);
        void StartOperation([In] System.Runtime.InteropServices.ComTypes.IBindCtx pbcReserved);
        void InOperation(out int pfInAsyncOp);
        void EndOperation([In] int hResult, [In] System.Runtime.InteropServices.ComTypes.IBindCtx pbcReserved, [In] uint dwEffects);
    }
}
