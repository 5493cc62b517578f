using System.Runtime.InteropServices;

namespace Blackbaud.PIA.RE7.REVBAMT
{
    /// <summary>
    /// The macro add-in's class interface: _IBBMacroClass and the custom front-end members.
    /// </summary>
    public interface IBBMacroClass : _IBBMacroClass
    {
        /// <summary>
        /// The application asks for the ProgId of each custom item by its number across all add-ins.
        /// </summary>
        void CustomizeFrontEnd_CustomFrontEndItem(int customItem, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pluginProgId, ref object reserved);

        /// <summary>
        /// numCustomItems comes in as the count other add-ins registered and goes back with ours added.
        /// </summary>
        void CustomizeFrontEnd_UseCustomFrontEnd(ref bool useCustomFrontEnd, ref bool replaceFrontEnd, ref int numCustomItems);
    }
}
