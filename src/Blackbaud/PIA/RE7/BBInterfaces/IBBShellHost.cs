/*
 * Imports the shell host's COM interface, exposing only a read-only SessionContext property
 * marshaled as a COM interface pointer.
 */
using System.Runtime.InteropServices;

namespace Blackbaud.PIA.RE7.BBInterfaces
{
    [ComImport, Guid("659ADB4F-33CA-11D3-9062-00C04F75D3B8")]
    public interface IBBShellHost
    {
        IBBSessionContext SessionContext
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(0x68030003)]
            get;
        }

    }
}
