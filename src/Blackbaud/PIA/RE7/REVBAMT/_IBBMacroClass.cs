/*
 * Imports a COM interface with Authenticate, whose two strings pass as BSTRs in and out so the
 * callee's changes reach the caller, plus OnConnection and OnDisconnection.
 */
using System.Runtime.InteropServices;

namespace Blackbaud.PIA.RE7.REVBAMT
{
    [ComImport, Guid("F89DE7F5-D3CB-11D5-A70C-00B0D029A7D3")]
    public interface _IBBMacroClass
    {
        [DispId(0x60060000)]
        void Authenticate([In, Out, MarshalAs(UnmanagedType.BStr)] ref string sSerialNumber, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string sThirdPartyName);

        [DispId(0x60060001)]
        void OnConnection([In, MarshalAs(UnmanagedType.Interface)] REApplicationMT Application);

        [DispId(0x60060002)]
        void OnDisconnection();
    }

}
