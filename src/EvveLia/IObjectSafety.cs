using System;
using System.Runtime.InteropServices;

namespace EvveLia
{
    /// <summary>
    /// The standard COM interface (objsafe.h) through which a container asks whether an object is
    /// safe for scripting.
    /// </summary>
    [ComImport, Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectSafety
    {
        [PreserveSig]
        long GetInterfaceSafetyOptions(ref Guid iid, out int pdwSupportedOptions, out int pdwEnabledOptions);

        [PreserveSig]
        long SetInterfaceSafetyOptions(ref Guid iid, int dwOptionSetMask, int dwEnabledOptions);
    }

    [Flags]
    public enum ObjectSafetyOptions
    {
        INTERFACESAFE_FOR_UNTRUSTED_CALLER = 1,
        INTERFACESAFE_FOR_UNTRUSTED_DATA = 2
    }
}
