/*
 * Declares a COM-interop plug-in contract: OnInit receives the shell host, onLoad receives a
 * dispatch object, and OnQueryUnload and OnClosedown sit beside read-only name, type, caption and
 * image members. ComImport with the Guid binds it to an existing COM interface, and each DispId
 * fixes that member's dispatch identifier.
 */
using System.Runtime.InteropServices;

namespace Blackbaud.PIA.RE7.BBInterfaces
{
    using System;

    [ComImport, Guid("DFDC6170-3564-11D3-9064-00C04F75D3B8")]
    public interface IBBPlugIn
    {
        [DispId(0x60060004)]
        void OnInit([In, Out, MarshalAs(UnmanagedType.Interface)] ref IBBShellHost oREHost);

        [DispId(0x60060007)]
        void onLoad([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object oDoc);

        /// <summary>
        /// bCancel is marshaled in and out, so a value the implementer writes is copied back to the
        /// caller.
        /// </summary>
        [DispId(0x60060005)]
        void OnQueryUnload([In, Out] ref bool bCancel, [In] bool bShellIsUnloading);

        [DispId(0x60060006)]
        void OnClosedown();

        string DocumentName
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0x68030003)]
            get;
        }

        REShellDocumentTypes DocumentType
        {
            [DispId(0x68030002)]
            get;
        }

        string HeaderCaption
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0x68030001)]
            get;
        }

        string HeaderImage
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0x68030000)]
            get;
        }

        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x60060008)]
        string PluginName();

        [DispId(0x60060009)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string PluginDescription();
    }
}
