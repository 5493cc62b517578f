/*
 * Gives the two document kinds fixed numeric values: HTML page is 1 and ActiveX document is 2.
 */
using System.Runtime.InteropServices;

namespace Blackbaud.PIA.RE7.BBInterfaces
{
    using System;

    [Guid("659ADB52-33CA-11D3-9062-00C04F75D3B8")]
    public enum REShellDocumentTypes
    {
        redocActiveXDocument = 2,
        redocHTMLPage = 1
    }
}
