/*
 * Imports a COM interface whose single member, OnInitWithoutIntentToLoad, receives the shell host
 * by reference, with marshaling in both directions.
 */
using System;
using System.Runtime.InteropServices;

namespace Blackbaud.PIA.RE7.BBInterfaces
{
    [ComImport, Guid("BFAA8532-A919-47BC-9F0F-FC745A6EDB17")]
    public interface IBBPluginEx
    {
        [DispId(0x60060000)]
        void OnInitWithoutIntentToLoad([In, Out, MarshalAs(UnmanagedType.Interface)] ref IBBShellHost oREHost);
    }
}
