using System.Runtime.InteropServices;

namespace Blackbaud.PIA.RE7.BBInterfaces
{
    using System;

    /// <summary>
    /// The numeric values are fixed by the shell's type library and must not be renumbered.
    /// </summary>
    [TypeIdentifier("9c06fd0c-0d04-11d2-bc7d-00e0290e1347", "Blackbaud.PIA.RE7.BBInterfaces.REShellDocumentTypes"), Guid("659ADB52-33CA-11D3-9062-00C04F75D3B8")]
    public enum REShellDocumentTypes
    {
        redocActiveXDocument = 2,
        redocHTMLPage = 1
    }
}
