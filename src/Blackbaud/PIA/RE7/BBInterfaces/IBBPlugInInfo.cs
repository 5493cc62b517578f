/*
 * Imports a COM interface with Init, which takes a session context by reference, plus CloseDown
 * and ValidForSystem, which returns a bool.
 */
using Blackbaud.PIA.RE7.REVBAMT;
using System.Runtime.InteropServices;

namespace Blackbaud.PIA.RE7.BBInterfaces
{
    using System;

    [ComImport, Guid("B7C3579E-F69C-11D3-BE01-00C04F20D2DD")]
    public interface IBBPlugInInfo
    {
        [DispId(0x60060000)]
        void CloseDown();

        [DispId(0x60060001)]
        void Init([In, Out, MarshalAs(UnmanagedType.Interface)] ref IBBSessionContext oSC);

        [DispId(0x60060002)]
        bool ValidForSystem();
    }
}
